// Stand-in for MvvmCross.Forms (not served here): MvvmCross.Forms.Presenters.Attributes, the presentation
// attributes put on pages (and one view model) to pick how the page presenter shows them.
using System;

namespace MvvmCross.Forms.Presenters.Attributes
{
    public enum TabbedPosition
    {
        Root,
        Tab
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public abstract class MvxBasePresentationAttribute : Attribute
    {
        public Type ViewModelType { get; set; }

        public Type ViewType { get; set; }
    }

    public abstract class MvxPagePresentationAttribute : MvxBasePresentationAttribute
    {
        public Type HostViewModelType { get; set; }

        public virtual bool WrapInNavigationPage { get; set; } = true;

        public virtual bool NoHistory { get; set; } = false;

        public bool Animated { get; set; } = true;

        public string Title { get; set; }

        public string Icon { get; set; }
    }

    public class MvxContentPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }

    public class MvxTabbedPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxTabbedPagePresentationAttribute(TabbedPosition position = TabbedPosition.Tab)
        {
            Position = position;
        }

        public TabbedPosition Position { get; set; }
    }

    public class MvxModalPresentationAttribute : MvxPagePresentationAttribute
    {
    }

    public class MvxNavigationPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }

    public class MvxCarouselPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }
}
