/*
 * Shows a venue terminal as a two-line stack: the name read through the Terminal property, and a
 * red "Closed" flag driven by the cell's own IsClosed.
 */
using Xamarin.Forms;
using Fenlerel.Common.DomainClasses;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A collection point of a venue: the terminal's name, marked "Closed" while IsClosed.
    /// </summary>
    public class TerminalViewCell : ViewCell
    {
        public static readonly BindableProperty TerminalProperty =
            BindableProperty.Create(nameof(Terminal), typeof(Terminal), typeof(TerminalViewCell), null);

        /// <summary>
        /// IsClosed belongs to the cell, not to Terminal, so whatever binding fills it decides the
        /// flag, apart from the Terminal object.
        /// </summary>
        public static readonly BindableProperty IsClosedProperty =
            BindableProperty.Create(nameof(IsClosed), typeof(bool), typeof(TerminalViewCell), false);

        public TerminalViewCell()
        {
            View = CellViews.Stack(
                CellViews.Label(this, "Terminal.Name"),
                CellViews.Flag(this, nameof(IsClosed), "Closed", Color.Red));
        }

        public Terminal Terminal
        {
            get { return (Terminal)GetValue(TerminalProperty); }
            set { SetValue(TerminalProperty, value); }
        }

        public bool IsClosed
        {
            get { return (bool)GetValue(IsClosedProperty); }
            set { SetValue(IsClosedProperty, value); }
        }
    }
}
