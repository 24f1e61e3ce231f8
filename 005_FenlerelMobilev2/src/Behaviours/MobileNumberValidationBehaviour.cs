using System.Text.RegularExpressions;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;

namespace Fenlerel.Mobile.v2.Behaviours
{
    /// <summary>
    /// Marks an ExtEntry valid while it holds a (UK) mobile number.
    /// </summary>
    public class MobileNumberValidationBehaviour : Behavior<ExtEntry>
    {
        /// <summary>
        /// 10 to 13 digits with an optional leading "+": "07700 900123" and "+447700900123" pass.
        /// </summary>
        const string validMobileNumberRegex = @"^\+?[0-9]{10,13}$";
        private Color normalColor;
        private Color normalPlaceholderColor;

        protected override void OnAttachedTo(ExtEntry bindable)
        {
            base.OnAttachedTo(bindable);
            normalColor = bindable.TextColor;
            normalPlaceholderColor = bindable.PlaceholderColor;
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(ExtEntry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnTextChanged;
        }

        void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            var text = args.NewTextValue;
            var entryElement = sender as ExtEntry;

            if (CheckValid(text))
            {
                entryElement.TextColor = normalColor;
                entryElement.PlaceholderColor = normalPlaceholderColor;
                entryElement.IsValid = true;
            }
            else
            {
                entryElement.TextColor = Color.Red;
                entryElement.PlaceholderColor = Color.Red;
                entryElement.IsValid = false;
            }
        }

        /// <summary>
    /// Spaces anywhere are ignored; null and empty text are invalid.
        /// </summary>
        public static bool CheckValid(string text)
        {
            return text != null && Regex.IsMatch(text.Replace(" ", ""), validMobileNumberRegex);
        }
    }
}
