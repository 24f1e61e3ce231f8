/*
 * Hosts the terminal list screen for TerminalViewModel: it hides the navigation bar, uses a
 * different group header template on Android, and binds the view model's scroll interaction one
 * way into ScrollInteraction. Each Requested event from that interaction scrolls listView, with
 * animation, to the given item and group.
 */
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class TerminalPage : MvxContentPage<TerminalViewModel>
    {
        private IMvxInteraction<ListViewScrollInteraction> _scrollInteraction;
        public IMvxInteraction<ListViewScrollInteraction> ScrollInteraction
        {
            get => _scrollInteraction;
            // Unhooks the previous interaction before storing the new one, so a replaced
            // interaction no longer scrolls this list; null clears the subscription.
            set
            {
                if (_scrollInteraction != null)
                {
                    _scrollInteraction.Requested -= OnScrollInteractionRequested;
                }
                _scrollInteraction = value;
                if (_scrollInteraction != null)
                {
                    _scrollInteraction.Requested += OnScrollInteractionRequested;
                }
            }
        }

        public TerminalPage()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.Android)
            {
                // The lookup throws if the page resources lack the androidImageTemplate key.
                listView.GroupHeaderTemplate = (DataTemplate)Resources["androidImageTemplate"];
            }
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void OnScrollInteractionRequested(object sender, MvxValueEventArgs<ListViewScrollInteraction> e)
        {
            // Start is the fallback for any ScrollType not matched below.
            var position = ScrollToPosition.Start;
            switch (e.Value.Scroll)
            {
                case ListViewScrollInteraction.ScrollType.Start:
                    position = ScrollToPosition.Start;
                    break;
                case ListViewScrollInteraction.ScrollType.End:
                    position = ScrollToPosition.End;
                    break;
                case ListViewScrollInteraction.ScrollType.Center:
                    position = ScrollToPosition.Center;
                    break;
            }
            // Item and Group are passed through unchanged.
            listView.ScrollTo(e.Value.Item, e.Value.Group, position, animated: true);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Binding waits until the view model exists, and a new binding set is applied on each
            // binding context change.
            if (ViewModel != null)
            {
                var set = this.CreateBindingSet<TerminalPage, TerminalViewModel>();
                set.Bind(this)
                   .For(view => view.ScrollInteraction)
                   .To(viewModel => viewModel.ScrollInteraction)
                   .OneWay();
                set.Apply();
            }
        }
    }
}
