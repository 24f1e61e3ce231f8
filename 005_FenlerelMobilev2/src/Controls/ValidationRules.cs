using System.Globalization;
using Fenlerel.Mobile.v2.Behaviours;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// The rules behind the entry cells' `Validation=`. Name, Email, MobileNumber and PostCode are
    /// the validation behaviours' rules; Password and Cash exist only for the cells.
    /// </summary>
    internal static class ValidationRules
    {
        /// <summary>
        /// At least this many characters make a valid password.
        /// </summary>
        private const int MinPasswordLength = 6;

        public static bool Check(ValidationType type, string text)
        {
            switch (type)
            {
                case ValidationType.Name:
                    return NameValidationBehaviour.CheckValid(text);
                case ValidationType.Email:
                    return EmailValidationBehaviour.CheckValid(text);
                case ValidationType.MobileNumber:
                    return MobileNumberValidationBehaviour.CheckValid(text);
                case ValidationType.PostCode:
                    return PostCodeValidationBehaviour.CheckValid(text);
                case ValidationType.Password:
                    return text != null && text.Length >= MinPasswordLength;
                case ValidationType.Cash:
                    return IsCash(text);
                default:
                    return false;
            }
        }

        /// <summary>
        /// A positive amount with at most 2 decimals, read in the current culture as
        /// InstantPayViewModel's Convert.ToDecimal reads it, so a valid amount always gives its
        /// total: "12.50" passes (en-GB), "0", "-3", "12.505" and "abc" fail.
        /// </summary>
        private static bool IsCash(string text)
        {
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var amount))
            {
                return false;
            }
            // The scale byte of a parsed decimal is the number of decimals typed ("1.500" has 3).
            var decimals = (decimal.GetBits(amount)[3] >> 16) & 0xFF;
            return amount > 0 && decimals <= 2;
        }
    }
}
