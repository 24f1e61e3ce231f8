// Stand-in for Xamarin.KeyboardHelper (not served here): the soft keyboard visibility source KeyboardService.cs
// listens to. There is no keyboard here; the host or a test reports a change with RaiseVisibilityChanged.
using System;

namespace Xamarin.KeyboardHelper
{
    public class SoftKeyboard
    {
        public static SoftKeyboard Current { get; } = new SoftKeyboard();

        SoftKeyboard()
        {
        }

        public event Action<SoftKeyboardEventArgs> VisibilityChanged;

        /// <summary>
        /// Reports that the keyboard was shown (true) or hidden (false).
        /// </summary>
        public void RaiseVisibilityChanged(bool isVisible)
        {
            VisibilityChanged?.Invoke(new SoftKeyboardEventArgs(isVisible));
        }
    }

    public class SoftKeyboardEventArgs : EventArgs
    {
        public SoftKeyboardEventArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }

        public bool IsVisible { get; }
    }
}
