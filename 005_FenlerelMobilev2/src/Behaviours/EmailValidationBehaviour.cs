using System.Text.RegularExpressions;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;

namespace Fenlerel.Mobile.v2.Behaviours
{
    /// <summary>
    /// The rule for a plain email address.
    /// </summary>
    public class EmailValidationBehaviour : Behavior<ExtEntry>
    {
        /// <summary>
        /// One "@" with no spaces, and a dot in the domain: "a.b@example.co.uk" passes, "a@b" fails.
        /// </summary>
        const string validEmailRegex = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        /// <summary>
        /// Null and empty text are invalid; surrounding spaces are ignored.
        /// </summary>
        public static bool CheckValid(string text)
        {
            var trimmed = text?.Trim();
            return !string.IsNullOrEmpty(trimmed) && Regex.IsMatch(trimmed, validEmailRegex);
        }
    }
}
