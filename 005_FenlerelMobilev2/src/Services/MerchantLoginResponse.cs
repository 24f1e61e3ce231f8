/*
 * Carries a refresh token and an access token as public string fields.
 */
namespace Fenlerel.Mobile.v2.Services
{
    public class MerchantLoginResponse
    {
        public string refreshToken;
        public string accessToken;
    }
}
