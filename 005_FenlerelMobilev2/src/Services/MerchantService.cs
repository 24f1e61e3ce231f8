/*
 * Provides merchant order operations over authenticated HTTP: fetching orders, updating an order's
 * status and sending a message on an order. It also keeps a print-on-accept setting stored in
 * Preferences. Every request goes through the authentication service's SendRequestAuthAsync, and
 * only the first element of its result tuple is used.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
    public class MerchantService : BaseHttpService, IMerchantService
    {
        private const string printOnAcceptKey = "merchant_print_on_accept_key";
        private readonly IAuthenticationService authenticationService;
        private readonly IMvxLog log;
        private bool printOnAccept;

        public MerchantService(IMvxLogProvider logProvider, IAuthenticationService authenticationService, IMvxMessenger messenger)
        {
            this.authenticationService = authenticationService;
            log = logProvider.GetLogFor<MerchantService>();
            // Restores the saved setting on construction and falls back to false when nothing has
            // been stored under the key.
            printOnAccept = Preferences.Get(printOnAcceptKey, false);
        }

        public bool PrintOnAccept
        {
            get => printOnAccept;
            set
            {
                printOnAccept = value;
                Preferences.Set(printOnAcceptKey, value);
            }
        }

        public async Task<List<OrderViewModel>> GetOrders()
        {
            var (orders, _) = await authenticationService.SendRequestAuthAsync<List<OrderViewModel>>(GlobalSettings.Instance.MerchantGetOrdersEndpoint, HttpMethod.Get);
            // A null result becomes an empty list, so callers never receive null from this method.
            return orders ?? new List<OrderViewModel>();
        }

        public async Task<bool> UpdateOrderStatus(OrderViewModel order)
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.MerchantUpdateOrderEndpoint, HttpMethod.Put, null, order);
            return result;
        }

        public async Task<bool> SendMessage(OrderViewModel order, string message)
        {
            try
            {
                // Round-trips the order through JSON to get a separate copy, so setting Comments
                // below leaves the caller's order object unchanged.
                var orderToUpdate = JsonConvert.DeserializeObject<OrderViewModel>(JsonConvert.SerializeObject(order));

                orderToUpdate.Comments = message;
                var (result, _) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.MerchantSendMessageEndpoint, HttpMethod.Put, null, orderToUpdate);
                return result;
            }
            catch
            {
                return false;
            }
        }
    }
}
