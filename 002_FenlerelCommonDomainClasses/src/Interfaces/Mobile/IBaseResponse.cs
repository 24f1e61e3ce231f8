/*
 * Contract for the success flag and localisation fields; PAYMENT_CARD_ADD_Response_Response maps
 * these names onto BaseResponse properties.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public interface IBaseResponse
    {
        int success { get; set; }
        string language { get; set; }
        string locale { get; set; }
        string text_localisation { get; set; }
    }
}
