/*
 * Lists the customer's addresses and opens the add/edit form, either empty or with a chosen
 * address. The list loads in Initialize and again on every ViewAppearing, so changes made in the
 * form appear on return. A flag stops a second load from overlapping one that is running. A null
 * result from the service leaves the current items in place.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class AddressesViewModel : ExtMvxNavigationViewModel<CUSTOMER_DETAIL>
    {
        private readonly IUserService userService;
        private CUSTOMER_DETAIL profile;

        public MvxObservableCollection<Address> AddressList { get; private set; }

        public AddressesViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, IUserService userService)
            : base(logProvider, navigationService)
        {
            this.userService = userService;

            ClosePageOnLogout = true;

            AddressList = new MvxObservableCollection<Address>();
            // Every change to the collection also raises a change for the AddressList property
            // itself.
            AddressList.CollectionChanged += AddressListCollectionChanged;

            Title = "My Addresses";
        }

        public override void Prepare(CUSTOMER_DETAIL parameter)
        {
            this.profile = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            await GetAddresses();
        }

        private void AddressListCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("AddressList");
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Runs without awaiting; MvxNotifyTask passes any exception to
            // OnMvxNotifyTaskException, which logs only its message.
            MvxNotifyTask.Create(GetAddresses(), OnMvxNotifyTaskException);
        }

        /// <summary>
        /// A call that arrives while a load is running returns without loading, so it is dropped
        /// rather than queued.
        /// </summary>
        private bool retrievingAddresses = false;
        public async Task GetAddresses()
        {
            if (retrievingAddresses)
            {
                return;
            }
            retrievingAddresses = true;

            try
            {
                var addresses = await userService.GetAddresses();
                if (addresses != null)
                {
                    // Replaces all current items in one range operation, starting at index 0 and
                    // covering the old count.
                    AddressList.ReplaceRange(addresses, 0, AddressList.Count);
                }
            }
            finally
            {
                retrievingAddresses = false;
            }
        }

        public void OnAddAddress()
        {
            // A null parameter makes AddAddressViewModel open in add mode.
            NavigationService.Navigate<AddAddressViewModel, Address>(null);
        }

        public void OnAddressSelected(Address address)
        {
            NavigationService.Navigate<AddAddressViewModel, Address>(address);
        }

        private void OnMvxNotifyTaskException(Exception exception)
        {
            Log.Error(exception.Message);
        }
    }
}
