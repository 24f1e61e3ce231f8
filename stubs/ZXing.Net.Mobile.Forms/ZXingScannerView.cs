// Stand-in for ZXing.Net.Mobile.Forms (not served here): the camera scanner view, without a camera. A scan result
// is handed to it through RaiseScanResult (by a test or the host); it raises OnScanResult only while IsScanning and
// IsAnalyzing are both true, as a camera would only report then.
using System;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public static readonly BindableProperty IsTorchOnProperty =
            BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);

        public event ScanResultDelegate OnScanResult;

        /// <summary>True while the camera runs.</summary>
        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        /// <summary>True while camera frames are decoded (on by default).</summary>
        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        /// <summary>
        /// Hands the view a decoded barcode, as the camera would. Raises OnScanResult and returns true if the view
        /// is scanning and analyzing; otherwise the result is dropped and false is returned.
        /// </summary>
        public bool RaiseScanResult(Result result)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            if (!IsScanning || !IsAnalyzing)
            {
                Console.WriteLine($"[ZXingScannerView] Dropped \"{result.Text}\" (scanning {IsScanning}, analyzing {IsAnalyzing})");
                return false;
            }

            Console.WriteLine($"[ZXingScannerView] Scanned \"{result.Text}\" ({result.BarcodeFormat})");
            OnScanResult?.Invoke(result);
            return true;
        }

        /// <summary>Hands the view a barcode with this text and format (QR code unless told).</summary>
        public bool RaiseScanResult(string text, BarcodeFormat format = BarcodeFormat.QR_CODE)
        {
            return RaiseScanResult(new Result(text, null, null, format));
        }
    }
}
