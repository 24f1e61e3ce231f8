/*
 * Messenger message telling subscribers that the category list or the favourite categories
 * changed, with Reason saying which.
 */
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class CategoryMessage : MvxMessage
    {
        public CategoryMessage(object sender, ReasonCode code) : base(sender)
        {
            Reason = code;
        }

        public ReasonCode Reason { get; private set; }

        public enum ReasonCode
        {
            CategoriesChanged,
            CategoryFavouritesChanged
        }
    }
}
