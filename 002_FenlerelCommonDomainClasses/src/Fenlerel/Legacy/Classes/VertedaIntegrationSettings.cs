/*
 * Integration settings: a service URL, an encrypted identity string and a password.
 */
namespace Fenlerel.Legacy.Classes
{
    public class VertedaIntegrationSettings
    {
        public string MslUrl { get; set; }
        public string EncryptedIdentity { get; set; }
        public string Password { get; set; }
    }
}
