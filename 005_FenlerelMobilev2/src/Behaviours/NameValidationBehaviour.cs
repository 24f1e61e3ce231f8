using System.Text.RegularExpressions;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;

namespace Fenlerel.Mobile.v2.Behaviours
{
    /// <summary>
    /// The rule for a name: letters, spaces, hyphens and apostrophes.
    /// </summary>
    public class NameValidationBehaviour : Behavior<ExtEntry>
    {
        /// <summary>
        /// Starts with a letter; "Mary-Jane O'Neil" passes, "J0hn" and "-" fail.
        /// </summary>
        const string validNameRegex = @"^\p{L}[\p{L} '’-]*$";

        /// <summary>
        /// Null, empty and blank text are invalid; surrounding spaces are ignored.
        /// </summary>
        public static bool CheckValid(string text)
        {
            var trimmed = text?.Trim();
            return !string.IsNullOrEmpty(trimmed) && Regex.IsMatch(trimmed, validNameRegex);
        }
    }
}
