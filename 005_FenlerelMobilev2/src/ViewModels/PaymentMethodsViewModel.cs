using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.ViewModels
{
    /// <summary>
    /// Lists the customer's saved payment cards and refreshes them every time the page appears. The
    /// customer detail passed in is only forwarded to the add-card page.
    /// </summary>
    public class PaymentMethodsViewModel : ExtMvxNavigationViewModel<CUSTOMER_DETAIL>
    {
        private readonly IUserService userService;

        private CUSTOMER_DETAIL profile;

        public MvvmCross.ViewModels.MvxObservableCollection<PaymentCardsViewModel> PaymentMethodList { get; private set; }

        public PaymentMethodsViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, IUserService userService) : base(logProvider, navigationService)
        {
            this.userService = userService;

            ClosePageOnLogout = true;

            PaymentMethodList = new MvvmCross.ViewModels.MvxObservableCollection<PaymentCardsViewModel>();

            PaymentMethodList.CollectionChanged += PaymentMethodListCollectionChanged;

            Title = "Payment Methods";
        }

        public override void Prepare(CUSTOMER_DETAIL parameter)
        {
            profile = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await GetPaymentCards();
        }

        private void PaymentMethodListCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => PaymentMethodList);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Appearing also happens on the first show, so this can overlap the call made by
            // Initialize. The retrievingCards flag turns the second call into a no-op.
            MvvmCross.ViewModels.MvxNotifyTask.Create(GetPaymentCards(), OnMvxNotifyTaskException);
        }
         
        public void OnAddPaymentMethod()
        {
            NavigationService.Navigate<AddPaymentMethodViewModel, CUSTOMER_DETAIL>(profile);
        }

        public void OnPaymentMethodSelected(PaymentCardsViewModel paymentCardsViewModel)
        {
            NavigationService.Navigate<ViewPaymentMethodViewModel, PaymentCardsViewModel>(paymentCardsViewModel);
        }

        public async Task GetPaymentCards()
        {
            // The flag is set before the await and cleared after it, also when the service throws,
            // so only one fetch runs at a time.
            if (retrievingCards)
            {
                //We are still waiting for other info to process code restricts users from multiple clicks.
                return;
            }
            retrievingCards = true;
            try
            {
                List<PaymentCardsViewModel> paymentCards = await userService.GetPaymentCards();
            
                // A null result keeps the cards already shown instead of clearing the list.
                if (paymentCards != null)
                {
                    // Replaces the whole list in one call, so an empty result empties the list.
                    this.PaymentMethodList.ReplaceRange(paymentCards, 0, PaymentMethodList.Count);
                }
            }
            finally
            {
                retrievingCards = false;
            }
        }

        private void OnMvxNotifyTaskException(Exception exception)
        {
            Log.Error(exception.Message);
        }

        private bool retrievingCards;
    }
}
