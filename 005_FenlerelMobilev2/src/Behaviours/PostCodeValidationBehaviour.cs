/*
 * Checks an attached entry's text against a postcode pattern on every edit. Failing text turns red
 * and sets the entry's IsValid flag to false. Passing text gets back the colours that were saved
 * when the behaviour was attached. The colour fields are overwritten on each attach, so one
 * instance only remembers the last entry it was attached to.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;

namespace Fenlerel.Mobile.v2.Behaviours
{
    public class PostCodeValidationBehaviour : Behavior<ExtEntry>
    {
        /// <summary>
        /// Pattern: one or two capitals, a digit or R, an optional digit or capital, an optional
        /// space, a digit, then two letters from a restricted set. "SW1A 1AA" matches; lowercase
        /// input never does.
        /// </summary>
        const string validPostcodeRegex = "^[A-Z]{1,2}[0-9R][0-9A-Z]? ?[0-9][ABD-HJLNP-UW-Z]{2}$";
        private Color normalColor;
        private Color normalPlaceholderColor;
        protected override void OnAttachedTo(ExtEntry bindable)
        {
            base.OnAttachedTo(bindable);
            // These are the colours a valid entry is restored to, so they must be captured before
            // any red is applied.
            normalColor = bindable.TextColor;
            normalPlaceholderColor = bindable.PlaceholderColor;
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(ExtEntry bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unsubscribing releases the handler so a detached entry no longer changes colour.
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

        public static bool CheckValid(string text)
        {
            // Null text returns false without reaching Regex.IsMatch, which would throw on null.
            return text != null && Regex.IsMatch(text, validPostcodeRegex);
        }
    }
}
