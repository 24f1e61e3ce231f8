/*
 * Plain settings model holding the Polaris API URL plus username and password strings.
 */
namespace Fenlerel.Legacy.Common.AppSettings
{
    public class PolarisConfigSettingsModel
    {
        public string PolarisApiUrl { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }
}
