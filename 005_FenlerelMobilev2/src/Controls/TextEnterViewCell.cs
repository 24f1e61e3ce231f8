/*
 * Extends EntryViewCell into a one-entry form row whose text is the two-way Text property. The
 * constructor names that property to the base, and EnteredText hands Text back to it. Each change
 * of Text calls Validate, and Password and ReturnType are bound onto the inherited entry. When the
 * user presses return, OnCompleted either moves focus to the next cell in the chain or, at the end
 * of the chain, runs the command of the button in CompletedPress if that command may run.
 */
using System;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A form row with one text entry. On the keyboard's return key it focuses
    /// NextTextEntryViewCell, or else presses CompletedPress (runs its Command when enabled).
    /// </summary>
    public class TextEnterViewCell : EntryViewCell
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(TextEnterViewCell), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((TextEnterViewCell)bindable).Validate());

        public static readonly BindableProperty PasswordProperty =
            BindableProperty.Create(nameof(Password), typeof(bool), typeof(TextEnterViewCell), false);

        public static readonly BindableProperty ReturnTypeProperty =
            BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(TextEnterViewCell), ReturnType.Default);

        /// <summary>
        /// Cells are chained by reference, each pointing to the next. The last cell leaves this
        /// null and falls back to CompletedPress.
        /// </summary>
        public static readonly BindableProperty NextTextEntryViewCellProperty =
            BindableProperty.Create(nameof(NextTextEntryViewCell), typeof(TextEnterViewCell), typeof(TextEnterViewCell), null);

        public static readonly BindableProperty CompletedPressProperty =
            BindableProperty.Create(nameof(CompletedPress), typeof(Button), typeof(TextEnterViewCell), null);

        public TextEnterViewCell()
            : base(nameof(Text))
        {
            // The entry is inherited, and the base constructor has already run by the time this
            // body runs.
            entry.Margin = new Thickness(15, 0);
            entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(Password), source: this));
            entry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(ReturnType), source: this));
            entry.Completed += OnCompleted;
            View = entry;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool Password
        {
            get { return (bool)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        public TextEnterViewCell NextTextEntryViewCell
        {
            get { return (TextEnterViewCell)GetValue(NextTextEntryViewCellProperty); }
            set { SetValue(NextTextEntryViewCellProperty, value); }
        }

        public Button CompletedPress
        {
            get { return (Button)GetValue(CompletedPressProperty); }
            set { SetValue(CompletedPressProperty, value); }
        }

        protected override string EnteredText => Text;

        private void OnCompleted(object sender, EventArgs e)
        {
            // Focusing the next cell takes priority, so a cell with both NextTextEntryViewCell and
            // CompletedPress set never presses the button.
            if (NextTextEntryViewCell != null)
            {
                NextTextEntryViewCell.FocusEntry();
                return;
            }

            var button = CompletedPress;
            // A missing button, a disabled button, a null Command or CanExecute returning false
            // all leave return doing nothing. The button's CommandParameter is passed to both
            // calls.
            if (button != null && button.IsEnabled && button.Command != null && button.Command.CanExecute(button.CommandParameter))
            {
                button.Command.Execute(button.CommandParameter);
            }
        }
    }
}
