using System.Text.RegularExpressions;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;

namespace Fenlerel.Mobile.v2.Behaviours
{
    /// <summary>
    /// The rule for a (UK) mobile number.
    /// </summary>
    public class MobileNumberValidationBehaviour : Behavior<ExtEntry>
    {
        /// <summary>
        /// 10 to 13 digits with an optional leading "+": "07700 900123" and "+447700900123" pass.
        /// </summary>
        const string validMobileNumberRegex = @"^\+?[0-9]{10,13}$";

        /// <summary>
        /// Spaces anywhere are ignored; null and empty text are invalid.
        /// </summary>
        public static bool CheckValid(string text)
        {
            return text != null && Regex.IsMatch(text.Replace(" ", ""), validMobileNumberRegex);
        }
    }
}
