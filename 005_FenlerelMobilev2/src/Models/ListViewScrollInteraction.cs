/*
 * Describes a list scroll request: which Item and Group to show, aligned at the start, end or
 * center.
 */
namespace Fenlerel.Mobile.v2.Models
{
    public class ListViewScrollInteraction
    {
        public enum ScrollType
        {
            Start,
            End,
            Center
        }

        public ScrollType Scroll { get; set; }
        public object Item { get; set; }
        public object Group { get; set; }
    }
}
