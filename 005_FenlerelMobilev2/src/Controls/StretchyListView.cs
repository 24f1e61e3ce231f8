using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// The app's list (ItemClick comes from MvxListView). ContentOffsetY follows the vertical
    /// scroll position, so view models can fade the navigation bar as the list scrolls.
    /// </summary>
    public class StretchyListView : MvxListView
    {
        public static readonly BindableProperty ContentOffsetYProperty =
            BindableProperty.Create(nameof(ContentOffsetY), typeof(float), typeof(StretchyListView), 0f, BindingMode.TwoWay);

        public StretchyListView()
        {
            Scrolled += OnScrolled;
        }

        public float ContentOffsetY
        {
            get { return (float)GetValue(ContentOffsetYProperty); }
            set { SetValue(ContentOffsetYProperty, value); }
        }

        private void OnScrolled(object sender, ScrolledEventArgs e)
        {
            ContentOffsetY = (float)e.ScrollY;
        }
    }
}
