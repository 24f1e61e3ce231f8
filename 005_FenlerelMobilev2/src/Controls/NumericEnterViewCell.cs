using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A TextEnterViewCell for amounts: the numeric keyboard unless another one is set.
    /// </summary>
    public class NumericEnterViewCell : TextEnterViewCell
    {
        public NumericEnterViewCell()
        {
            Keyboard = Keyboard.Numeric;
        }
    }
}
