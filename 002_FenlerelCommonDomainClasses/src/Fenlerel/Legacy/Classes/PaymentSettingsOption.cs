/*
 * Three payment configuration types with identical members: user ID, password, store ID, a URL and
 * two further provider settings. They share no base type, so a member added to one must be added
 * to the other two by hand to keep them aligned.
 */
namespace Fenlerel.Legacy.Classes
{
    public class PaymentSettingsOptions
    {
        public string UserID { get; set; }
        public string Password { get; set; }
        public string StoreId { get; set; }
        public string BarclayCardUrl { get; set; }
        public string CallevanValidityID { get; set; }
        public string CallevanUri { get; set; }
    }
    public class PaymentSettingsDEV
    {
        public string UserID { get; set; }
        public string Password { get; set; }
        public string StoreId { get; set; }
        public string BarclayCardUrl { get; set; }
        public string CallevanValidityID { get; set; }
        public string CallevanUri { get; set; }
    }
    public class PaymentSettingsUAT
    {
        public string UserID { get; set; }
        public string Password { get; set; }
        public string StoreId { get; set; }
        public string BarclayCardUrl { get; set; }
        public string CallevanValidityID { get; set; }
        public string CallevanUri { get; set; }
    }
}
