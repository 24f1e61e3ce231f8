/*
 * Declares SocialViewModel, a navigation view model that only hands its log provider and
 * navigation service to ExtMvxNavigationViewModel and adds no state or behaviour of its own.
 */
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Models;
using MvvmCross.Plugin.Messenger;
using Acr.UserDialogs;
using Fenlerel.Mobile.v2.Views;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class SocialViewModel : ExtMvxNavigationViewModel
    {
        public SocialViewModel(IMvxLogProvider logProvider, 
            IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }
    }
}
