// Stand-in for ZXing.Net.Mobile.Forms (not served here): the overlay drawn over the scanner (texts and a flash
// button). It keeps its texts; PressFlashButton stands for the user tapping the flash button.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : View
    {
        public static readonly BindableProperty TopTextProperty =
            BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public static readonly BindableProperty BottomTextProperty =
            BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public static readonly BindableProperty ShowFlashButtonProperty =
            BindableProperty.Create(nameof(ShowFlashButton), typeof(bool), typeof(ZXingDefaultOverlay), false);

        public event EventHandler FlashButtonClicked;

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set => SetValue(BottomTextProperty, value);
        }

        public bool ShowFlashButton
        {
            get => (bool)GetValue(ShowFlashButtonProperty);
            set => SetValue(ShowFlashButtonProperty, value);
        }

        /// <summary>Taps the flash button: raises FlashButtonClicked if the button is shown; returns whether it was.</summary>
        public bool PressFlashButton()
        {
            if (!ShowFlashButton)
            {
                return false;
            }

            FlashButtonClicked?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
