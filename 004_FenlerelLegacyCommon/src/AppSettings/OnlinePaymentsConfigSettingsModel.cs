/*
 * Plain settings model holding string values: one integration API URL and four entries sharing the
 * Callevan prefix.
 */
namespace Fenlerel.Legacy.Common.AppSettings
{
    public class OnlinePaymentsConfigSettingsModel
    {
        public string FenlerelIntegrationApiUrl { get; set; }
        public string CallevanApiUrl { get; set; }
        public string CallevanId { get; set; }
        public string CallevanValidityID { get; set; }
        public string CallevanUri { get; set; }

    }
}
