/*
 * Contract for the merchant side: fetch orders, update an order's status, and send a message about
 * an order. PrintOnAccept is a read-write setting.
 */
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses.ViewModels;
using System.Collections.Generic;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IMerchantService
    {
        Task<List<OrderViewModel>> GetOrders();

        Task<bool> UpdateOrderStatus(OrderViewModel order);

        Task<bool> SendMessage(OrderViewModel order, string message);

        bool PrintOnAccept { get; set; }
    }
}
