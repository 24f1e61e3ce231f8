using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// Common part of the cells holding one ExtEntry: placeholder, keyboard, capitalisation and
    /// validation. When Validation is set, IsValid follows its rule (ValidationRules) on the
    /// entered text: on every change of the text, of Validation, and once more after a new
    /// binding context has applied its bindings, so the flag a view model reads matches the text
    /// it shows.
    /// </summary>
    public abstract class EntryViewCell : ViewCell
    {
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(EntryViewCell), null);

        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(EntryViewCell), false, BindingMode.TwoWay);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(EntryViewCell), Keyboard.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((EntryViewCell)bindable).entry.Keyboard = (Keyboard)newValue);

        public static readonly BindableProperty ValidationProperty =
            BindableProperty.Create(nameof(Validation), typeof(ValidationType), typeof(EntryViewCell), ValidationType.Name,
                propertyChanged: (bindable, oldValue, newValue) => ((EntryViewCell)bindable).Validate());

        public static readonly BindableProperty AutoCapitalizationProperty =
            BindableProperty.Create(nameof(AutoCapitalization), typeof(AutoCapitalizationType), typeof(EntryViewCell),
                AutoCapitalizationType.None);

        protected readonly ExtEntry entry;

        /// <summary>
        /// The entry's Text is kept two-way in the derived cell's text property (textPropertyName).
        /// Keyboard is copied, not bound: ExtEntry replaces a default keyboard by its
        /// capitalisation keyboard, and a local set would drop a one-way binding.
        /// </summary>
        protected EntryViewCell(string textPropertyName)
        {
            entry = new ExtEntry { VerticalOptions = LayoutOptions.Center };
            entry.SetBinding(Entry.TextProperty, new Binding(textPropertyName, BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            entry.SetBinding(ExtEntry.AutoCapitalizationProperty, new Binding(nameof(AutoCapitalization), source: this));
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public ValidationType Validation
        {
            get { return (ValidationType)GetValue(ValidationProperty); }
            set { SetValue(ValidationProperty, value); }
        }

        public AutoCapitalizationType AutoCapitalization
        {
            get { return (AutoCapitalizationType)GetValue(AutoCapitalizationProperty); }
            set { SetValue(AutoCapitalizationProperty, value); }
        }

        /// <summary>
        /// The text the cell holds (its Text or Detail).
        /// </summary>
        protected abstract string EnteredText { get; }

        internal void FocusEntry()
        {
            entry.Focus();
        }

        /// <summary>
        /// Sets IsValid from the entered text; a cell without `Validation=` leaves IsValid alone.
        /// </summary>
        protected void Validate()
        {
            if (IsSet(ValidationProperty))
            {
                IsValid = ValidationRules.Check(Validation, EnteredText);
            }
        }

        /// <summary>
        /// The new context's bindings have put its text and its (possibly stale) flag into the
        /// cell by now; the flag is derived from the text again and written back.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Validate();
        }
    }
}
