using System.Text.RegularExpressions;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;

namespace Fenlerel.Mobile.v2.Behaviours
{
    /// <summary>
    /// Marks an ExtEntry valid while it holds a plain email address.
    /// </summary>
    public class EmailValidationBehaviour : Behavior<ExtEntry>
    {
        /// <summary>
        /// One "@" with no spaces, and a dot in the domain: "a.b@example.co.uk" passes, "a@b" fails.
        /// </summary>
        const string validEmailRegex = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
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
    /// Null and empty text are invalid; surrounding spaces are ignored.
        /// </summary>
        public static bool CheckValid(string text)
        {
            var trimmed = text?.Trim();
            return !string.IsNullOrEmpty(trimmed) && Regex.IsMatch(trimmed, validEmailRegex);
        }
    }
}
