using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// An Entry with a validity flag (set by the validation behaviours and the entry cells), a
    /// keyboard capitalisation mode and two renderer hints (a Done button on the keyboard, no
    /// border).
    /// </summary>
    public class ExtEntry : Entry
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ExtEntry), false, BindingMode.TwoWay);

        public static readonly BindableProperty AddDoneButtonProperty =
            BindableProperty.Create(nameof(AddDoneButton), typeof(bool), typeof(ExtEntry), false);

        public static readonly BindableProperty BorderProperty =
            BindableProperty.Create(nameof(Border), typeof(bool), typeof(ExtEntry), true);

        public static readonly BindableProperty AutoCapitalizationProperty =
            BindableProperty.Create(nameof(AutoCapitalization), typeof(AutoCapitalizationType), typeof(ExtEntry),
                AutoCapitalizationType.None, propertyChanged: OnAutoCapitalizationChanged);

        /// <summary>
        /// The keyboard this entry made for its AutoCapitalization, so a later change replaces it.
        /// </summary>
        private Keyboard capitalizationKeyboard;

        public ExtEntry()
        {
            ApplyCapitalization();
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public bool AddDoneButton
        {
            get { return (bool)GetValue(AddDoneButtonProperty); }
            set { SetValue(AddDoneButtonProperty, value); }
        }

        public bool Border
        {
            get { return (bool)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }

        public AutoCapitalizationType AutoCapitalization
        {
            get { return (AutoCapitalizationType)GetValue(AutoCapitalizationProperty); }
            set { SetValue(AutoCapitalizationProperty, value); }
        }

        /// <summary>
        /// The default text keyboard takes the capitalisation (also when it is set again); an
        /// explicit one (Email, Numeric, ...) is kept as it is.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == KeyboardProperty.PropertyName && Keyboard == Keyboard.Default)
            {
                ApplyCapitalization();
            }
        }

        private static void OnAutoCapitalizationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var entry = (ExtEntry)bindable;
            if (entry.Keyboard == Keyboard.Default || entry.Keyboard == entry.capitalizationKeyboard)
            {
                entry.ApplyCapitalization();
            }
        }

        private void ApplyCapitalization()
        {
            KeyboardFlags flags;
            switch (AutoCapitalization)
            {
                case AutoCapitalizationType.Words:
                    flags = KeyboardFlags.CapitalizeWord;
                    break;
                case AutoCapitalizationType.AllCharacters:
                    flags = KeyboardFlags.CapitalizeCharacter;
                    break;
                default:
                    flags = KeyboardFlags.CapitalizeNone;
                    break;
            }
            capitalizationKeyboard = Keyboard.Create(flags);
            Keyboard = capitalizationKeyboard;
        }
    }
}
