using System.Text.RegularExpressions;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;

namespace Fenlerel.Mobile.v2.Behaviours
{
    /// <summary>
    /// Marks an ExtEntry valid while it holds a name: letters, spaces, hyphens and apostrophes.
    /// </summary>
    public class NameValidationBehaviour : Behavior<ExtEntry>
    {
        /// <summary>
        /// Starts with a letter; "Mary-Jane O'Neil" passes, "J0hn" and "-" fail.
        /// </summary>
        const string validNameRegex = @"^\p{L}[\p{L} '’-]*$";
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
    /// Null, empty and blank text are invalid; surrounding spaces are ignored.
        /// </summary>
        public static bool CheckValid(string text)
        {
            var trimmed = text?.Trim();
            return !string.IsNullOrEmpty(trimmed) && Regex.IsMatch(trimmed, validNameRegex);
        }
    }
}
