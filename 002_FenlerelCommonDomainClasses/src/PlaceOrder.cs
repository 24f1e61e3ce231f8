/*
 * Keeps the PlaceOrderRequest passed to its constructor in a private field and declares nothing
 * else.
 */
using Fenlerel.Common.DomainClasses.Interfaces;
using Fenlerel.Common.Models.Requests;

namespace Fenlerel.Common.DomainClasses
{
    public class PlaceOrder : IPlaceOrder
    {

        private PlaceOrderRequest request;

        public PlaceOrder(PlaceOrderRequest request)
        {
            this.request = request;
        }


    }
}
