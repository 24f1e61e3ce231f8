/*
 * Builds a labelled form row: a grid with the Title label in an auto-width column and the
 * inherited entry filling the rest. The entry's text is the two-way Detail property, whose name is
 * passed to the base constructor, and EnteredText hands Detail back to the base. Each change of
 * Detail calls Validate. Pressing return moves focus to NextTextEntryViewCell, and does nothing
 * when none is set.
 */
using System;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A form row with a title on the left and an entry for its Detail; the keyboard's return key
    /// focuses NextTextEntryViewCell.
    /// </summary>
    public class TitleDetailEditableViewCell : EntryViewCell
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(TitleDetailEditableViewCell), null);

        public static readonly BindableProperty DetailProperty =
            BindableProperty.Create(nameof(Detail), typeof(string), typeof(TitleDetailEditableViewCell), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((TitleDetailEditableViewCell)bindable).Validate());

        /// <summary>
        /// The property's type is this class, so only another TitleDetailEditableViewCell can
        /// follow in the chain. A TextEnterViewCell cannot.
        /// </summary>
        public static readonly BindableProperty NextTextEntryViewCellProperty =
            BindableProperty.Create(nameof(NextTextEntryViewCell), typeof(TitleDetailEditableViewCell), typeof(TitleDetailEditableViewCell), null);

        public TitleDetailEditableViewCell()
            : base(nameof(Detail))
        {
            var titleLabel = new Label
            {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            // The handler is subscribed once here and stays attached for the cell's lifetime.
            entry.Completed += OnCompleted;

            var grid = new Grid { Padding = new Thickness(15, 0), ColumnSpacing = 10 };
            // The auto column sizes to the title, so rows whose titles differ in length start
            // their entries at different positions.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Children.Add(titleLabel, 0, 0);
            grid.Children.Add(entry, 1, 0);
            View = grid;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Detail
        {
            get { return (string)GetValue(DetailProperty); }
            set { SetValue(DetailProperty, value); }
        }

        public TitleDetailEditableViewCell NextTextEntryViewCell
        {
            get { return (TitleDetailEditableViewCell)GetValue(NextTextEntryViewCellProperty); }
            set { SetValue(NextTextEntryViewCellProperty, value); }
        }

        protected override string EnteredText => Detail;

        private void OnCompleted(object sender, EventArgs e)
        {
            // At the last cell of a chain the property is null and return does nothing. No button
            // is pressed here, unlike in TextEnterViewCell.
            NextTextEntryViewCell?.FocusEntry();
        }
    }
}
