/*
 * Bearer token settings: key, issuer, audience, and access and refresh token lifetimes as whole
 * minutes.
 */
namespace Fenlerel.Legacy.Classes
{
    public class BearerTokensOptions
    {
        public string Key { get; set; }
        public string Issuer { get; set; }
        public string Audience { get; set; }
        public int AccessTokenExpirationMinutes { get; set; }
        public int RefreshTokenExpirationMinutes { get; set; }

    }
}
