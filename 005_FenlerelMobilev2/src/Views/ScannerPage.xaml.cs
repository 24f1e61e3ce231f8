/*
 * Hosts a ZXing camera scanner with a text-and-flash-button overlay inside the XAML grid, and
 * stores each decoded code in ScanResult. Once a view model is present, ScanResult is bound two
 * ways to the view model's ScanResult. The camera starts when the page appears and stops, with the
 * torch switched off, when it disappears.
 */
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXingCustomOverlay = ZXing.Net.Mobile.Forms.ZXingDefaultOverlay;

namespace Fenlerel.Mobile.v2.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScannerPage : MvxContentPage<ScannerViewModel>
	{
		private ZXing.Net.Mobile.Forms.ZXingScannerView zxing;
		private ZXingCustomOverlay overlay;

		/// <summary>
		/// ScanResult is a bindable property so the MvvmCross binding set can carry its value to
		/// and from the view model.
		/// </summary>
		public static readonly BindableProperty ScanResultProperty = BindableProperty.Create(
			nameof(ScanResult),
			typeof(string),
			typeof(ScannerPage),
			null,
			BindingMode.TwoWay);

		public string ScanResult
		{
			get => (string)GetValue(ScanResultProperty);
			set => SetValue(ScanResultProperty, value);
		}

		public ScannerPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);

			zxing = new ZXing.Net.Mobile.Forms.ZXingScannerView
			{
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingScannerView"
			};

            // The result is applied on the main thread. Analysis is switched off first, so frames
            // after the first decoded code are not processed.
            zxing.OnScanResult += (result) => Device.BeginInvokeOnMainThread(() =>
            {
                zxing.IsAnalyzing = false;
                ScanResult = result.Text;
            });

            overlay = new ZXingCustomOverlay
            {
                TopText = "Hold your phone up to the bar or QR code",
                BottomText = "Scanning will happen automatically, if no image appears please check you have enabled camera permissions in your phone settings.",
                ShowFlashButton = true,
                AutomationId = "zxingDefaultOverlay"
            };

            // Each flash button press flips the torch between on and off.
            overlay.FlashButtonClicked += (sender, e) => zxing.IsTorchOn = !zxing.IsTorchOn;

            // The overlay is added after the scanner so it is drawn on top of the camera view.
            grid.Children.Add(zxing);
            grid.Children.Add(overlay);
        }

		protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

			// The binding is only built once a view model exists; with a null ViewModel no binding
			// is made.
			if (ViewModel != null)
			{
				var set = this.CreateBindingSet<ScannerPage, ScannerViewModel>();

                set.Bind(this)
                    .For(view => view.ScanResult)
                    .To(viewModel => viewModel.ScanResult)
                    .TwoWay();

				set.Apply();
			}
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
			// The torch is turned off before scanning stops so the light does not stay on after
			// leaving the page.
			if (zxing.IsTorchOn)
			{
				zxing.IsTorchOn = false;
			}

            zxing.IsScanning = false;
            base.OnDisappearing();
        }
    }
}
