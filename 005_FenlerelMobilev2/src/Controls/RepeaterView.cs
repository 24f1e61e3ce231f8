/*
 * Lays out a bindable list without a ListView. Each change of ItemsSource, ItemTemplate or a
 * separator setting calls Rebuild, which clears every child and creates one view per item in
 * source order, adding a BoxView separator before every item but the first when ShowSeparator is
 * on. When a source raises CollectionChanged, the repeater subscribes to it on assignment,
 * unsubscribes from the previous source, and rebuilds fully on each event. CreateChild picks a
 * template per item, sets the item as binding context and attaches a tap recognizer that runs
 * SelectedItemCommand.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A StackLayout with one child per item of ItemsSource, made from ItemTemplate (a template
    /// giving a ViewCell contributes the cell's View), optionally with separators between them.
    /// Tapping a child executes SelectedItemCommand with its item. The children are rebuilt when
    /// the source (or a collection-changed source's content) changes.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null,
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null,
                propertyChanged: OnLayoutPropertyChanged);

        /// <summary>
        /// There is no change callback. Tap handlers read the command at tap time, so changing it
        /// needs no rebuild.
        /// </summary>
        public static readonly BindableProperty SelectedItemCommandProperty =
            BindableProperty.Create(nameof(SelectedItemCommand), typeof(ICommand), typeof(RepeaterView), null);

        public static readonly BindableProperty SeparatorColorProperty =
            BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(RepeaterView), Color.Default,
                propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty SeparatorHeightProperty =
            BindableProperty.Create(nameof(SeparatorHeight), typeof(double), typeof(RepeaterView), 1d,
                propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty ShowSeparatorProperty =
            BindableProperty.Create(nameof(ShowSeparator), typeof(bool), typeof(RepeaterView), false,
                propertyChanged: OnLayoutPropertyChanged);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public ICommand SelectedItemCommand
        {
            get { return (ICommand)GetValue(SelectedItemCommandProperty); }
            set { SetValue(SelectedItemCommandProperty, value); }
        }

        public Color SeparatorColor
        {
            get { return (Color)GetValue(SeparatorColorProperty); }
            set { SetValue(SeparatorColorProperty, value); }
        }

        public double SeparatorHeight
        {
            get { return (double)GetValue(SeparatorHeightProperty); }
            set { SetValue(SeparatorHeightProperty, value); }
        }

        public bool ShowSeparator
        {
            get { return (bool)GetValue(ShowSeparatorProperty); }
            set { SetValue(ShowSeparatorProperty, value); }
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (RepeaterView)bindable;
            // The handler is detached from the old collection first, so a replaced source no
            // longer triggers rebuilds of this view.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= repeater.OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += repeater.OnCollectionChanged;
            }
            // This also runs when the new source is a plain list, which is read here and not
            // watched afterwards.
            repeater.Rebuild();
        }

        private static void OnLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RepeaterView)bindable).Rebuild();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every action (add, remove, move or reset) rebuilds all children instead of patching
            // only the affected ones.
            Rebuild();
        }

        private void Rebuild()
        {
            // Children are cleared first, so with a null source or template the view ends up empty
            // instead of showing stale items.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                // Children.Count > 0 skips the separator before the first item. Three items give
                // item, bar, item, bar, item: five children.
                if (ShowSeparator && Children.Count > 0)
                {
                    Children.Add(new BoxView { Color = SeparatorColor, HeightRequest = SeparatorHeight });
                }
                Children.Add(CreateChild(item));
            }
        }

        private View CreateChild(object item)
        {
            // A selector chooses a template for each item. A plain DataTemplate is used unchanged
            // for every item.
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var content = template.CreateContent();
            View view;
            if (content is ViewCell cell)
            {
                // The cell's own bindings (e.g. "Product .") read its BindingContext.
                cell.BindingContext = item;
                // Only the cell's View is added to the stack, since the ViewCell itself is not a
                // View.
                view = cell.View;
            }
            else
            {
                // Any other content is cast to View. Content that is neither a ViewCell nor a View
                // throws here.
                view = (View)content;
            }
            // The view gets the item as its context too, so templates that produce a plain View
            // bind to the item directly.
            view.BindingContext = item;

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                // The command is read at tap time, so whichever command is set then is used. A
                // null command, or CanExecute returning false, ignores the tap.
                var command = SelectedItemCommand;
                if (command != null && command.CanExecute(item))
                {
                    command.Execute(item);
                }
            };
            view.GestureRecognizers.Add(tap);
            return view;
        }
    }
}
