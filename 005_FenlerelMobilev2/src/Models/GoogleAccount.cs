/*
 * Holds a Google account's email, name, token and user id.
 */
namespace Fenlerel.Mobile.v2.Models
{
    public class GoogleAccount
    {
        public string Email { get; set; }

        public string Name { get; set; }

        public string Token { get; set; }

        public string UserId { get; set; }
    }
}
