/*
 * A two-slot stack that shows either its Summary view or its Details view and swaps between them
 * on a tap. One shared TapGestureRecognizer is attached to whichever views fill the slots, and its
 * handler flips the expanded flag and reapplies visibility. Replacing a slot detaches the
 * recognizer from the old view and removes it before adding the new one.
 */
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// Shows Summary until it is tapped, then Details in its place; a tap on Details shows the
    /// Summary again.
    /// </summary>
    public class ExpandableStack : StackLayout
    {
        public static readonly BindableProperty SummaryProperty =
            BindableProperty.Create(nameof(Summary), typeof(View), typeof(ExpandableStack), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ExpandableStack)bindable).Replace((View)oldValue, (View)newValue, 0));

        public static readonly BindableProperty DetailsProperty =
            BindableProperty.Create(nameof(Details), typeof(View), typeof(ExpandableStack), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ExpandableStack)bindable).Replace((View)oldValue, (View)newValue, 1));

        private readonly TapGestureRecognizer toggle = new TapGestureRecognizer();
        /// <summary>
        /// Starts false, so Summary shows first, and it is not reset when a slot's view is
        /// replaced.
        /// </summary>
        private bool expanded;

        public ExpandableStack()
        {
            Spacing = 0;
            toggle.Tapped += (sender, e) =>
            {
                expanded = !expanded;
                UpdateVisibility();
            };
        }

        public View Summary
        {
            get { return (View)GetValue(SummaryProperty); }
            set { SetValue(SummaryProperty, value); }
        }

        public View Details
        {
            get { return (View)GetValue(DetailsProperty); }
            set { SetValue(DetailsProperty, value); }
        }

        private void Replace(View oldView, View newView, int position)
        {
            if (oldView != null)
            {
                oldView.GestureRecognizers.Remove(toggle);
                Children.Remove(oldView);
            }
            if (newView != null)
            {
                newView.GestureRecognizers.Add(toggle);
                // Summary goes to the front and Details to the end, so Summary stays above Details
                // whichever is set first: with Details set first, Children is [D], then Summary
                // inserted at 0 gives [S, D].
                Children.Insert(position == 0 ? 0 : Children.Count, newView);
            }
            // Applies the current expanded state to the new view, so a view added while expanded
            // appears with the right visibility.
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            if (Summary != null)
            {
                Summary.IsVisible = !expanded;
            }
            if (Details != null)
            {
                Details.IsVisible = expanded;
            }
        }
    }
}
