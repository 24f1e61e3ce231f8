/*
 * Empty response type with no members; PlaceOrderRequest.GetOrderResponse returns a new one.
 */
namespace Fenlerel.Common.Models.Responses
{
    public class PlaceOrderResponse
    {
    }
}
