/*
 * Customises MvvmCross Forms page presentation for an app whose main page may be a TabbedPage
 * whose tabs hold NavigationPages. GetCurrentPage and GetNavigationRootPage unwrap the selected
 * tab, and GetCurrentPage also unwraps the navigation page inside it. PushOrReplacePage uses that
 * unwrapping so wrapped pages go into the selected tab. FindAndCloseViewFromViewModel locates the
 * tab whose stack holds the view model's view before ClosePage pops or removes it. ShowTabbedPage
 * either installs a root TabbedPage or adds tabs to an existing or newly created host, while the
 * remaining overrides defer to the base class unchanged.
 */
using System;
using System.Linq;

using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Mobile.v2.Presenters
{
    public class CustomFormsPagePresenter : MvxFormsPagePresenter
    {
        public CustomFormsPagePresenter(IMvxFormsViewPresenter platformPresenter) : base(platformPresenter) { }


        protected override ContentPage CreateContentPage()
        {
            return base.CreateContentPage();
        }

        /// <summary>
        /// Unwraps at most one TabbedPage, then at most one NavigationPage. For example, if the
        /// main page is a TabbedPage whose selected tab is a NavigationPage showing page X, X is
        /// returned. A NavigationPage nested deeper, or a selected tab that is a plain page, is
        /// returned as found.
        /// </summary>
        public Page GetCurrentPage()
        {
            Page currentPage = FormsApplication.MainPage;
            
            switch (currentPage)
            {
                // grab the current tab info
                case TabbedPage tab:
                    currentPage = tab.CurrentPage;
                    break;
            }
                
            switch (currentPage)
            {
                // grab the current navigation page - this will be created/updated when showing
                case NavigationPage nav:
                    currentPage = nav.CurrentPage;
                    break;
            }
            
            return currentPage;
        }
        
        /// <summary>
        /// Resolves only the selected tab, not any NavigationPage inside it, so the caller gets the
        /// tab's own page. A page that is not tabbed is returned unchanged.
        /// </summary>
        public Page GetNavigationRootPage(Page rootPage)
        {
            switch (rootPage)
            {
                // grab the current tab info
                case TabbedPage tab:
                    rootPage = tab.CurrentPage;
                    break;
            }
            
            return rootPage;
        }

        /// <summary>
        /// A null root falls back to the application main page. A tabbed root is swapped for its
        /// selected tab only when the attribute wraps in a navigation page, so the new page targets
        /// that tab.
        /// </summary>
        public async override System.Threading.Tasks.Task PushOrReplacePage(Page rootPage, Page page, MvxPagePresentationAttribute attribute)
        {
            // Non-modal Stack View
            if (rootPage == null)
                rootPage = FormsApplication.MainPage;

            if (attribute.WrapInNavigationPage)
            {
                rootPage = GetNavigationRootPage(rootPage);
            }

            await base.PushOrReplacePage(rootPage, page, attribute);
        }

        /// <summary>
        /// For wrapped presentations on a tabbed root, every NavigationPage child is searched for
        /// the view model's view. If several match, the last one becomes the root. The view is then
        /// looked up only in the stack of TopNavigationPage(rootPage). With no match, this writes
        /// to the console and returns false without closing anything.
        /// </summary>
        protected override System.Threading.Tasks.Task<bool> FindAndCloseViewFromViewModel(IMvxViewModel mvxViewModel, Page rootPage, MvxPagePresentationAttribute attribute)
        {
            if (attribute.WrapInNavigationPage)
            {
                //determine if the root page is a tab
                if (rootPage is TabbedPage tp)
                {
                    // Search each subview
                    foreach (var child in tp.Children)
                    {
                        // NavigationPage => typeof(NavigationPage)
                        if (child is NavigationPage np)
                        {
                            var page = np?.Navigation?.NavigationStack?.OfType<IMvxPage>().FirstOrDefault(x => x.ViewModel == mvxViewModel);
                            // If the child is the subview - set the root only
                            if (page is Page)
                                rootPage = np;
                        }
                    }
                }
            }                

            var childNavigationPage = TopNavigationPage(rootPage);
            var nav = childNavigationPage?.Navigation?.NavigationStack?.OfType<IMvxPage>().FirstOrDefault(x => x.ViewModel == mvxViewModel) as Page;
            if (nav is null)
            {
                Console.WriteLine("Ignoring close for ViewModel - Matching View for ViewModel instance failed");

                return System.Threading.Tasks.Task.FromResult(false);
            }

            return ClosePage(rootPage, nav, attribute);
        }
        /// <summary>
        /// A page at the top of the stack is popped, and any other page is removed from the middle
        /// of the stack. A null page pops the top using the attribute's Animated flag. Every branch
        /// returns true, even when no navigation page was found.
        /// </summary>
        protected async override System.Threading.Tasks.Task<bool> ClosePage(Page rootPage, Page page, MvxPagePresentationAttribute attribute)
        {
            var childNavigationPage = TopNavigationPage(rootPage);

            if (page != null)
            {
                if (page == childNavigationPage?.CurrentPage)
                {
					await childNavigationPage?.Navigation?.PopAsync();
                }
                else
                {
					childNavigationPage?.Navigation?.RemovePage(page);
                }
            }
            else if (childNavigationPage?.Navigation != null)
            {
                await childNavigationPage.Navigation.PopAsync(attribute.Animated);
            }

            return true;
        }

        public override System.Threading.Tasks.Task<bool> ShowModal(Type view, MvxModalPresentationAttribute attribute, MvxViewModelRequest request)
        {
            return base.ShowModal(view, attribute, request);
        }

        public override System.Threading.Tasks.Task<bool> ShowContentPage(Type view, MvxContentPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            return base.ShowContentPage(view, attribute, request);
        }

        public override System.Threading.Tasks.Task<bool> ShowNavigationPage(Type view, MvxNavigationPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            return base.ShowNavigationPage(view, attribute, request);
        }

        public override System.Threading.Tasks.Task<bool> ShowCarouselPage(Type view, MvxCarouselPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            return base.ShowCarouselPage(view, attribute, request);
        }
        
        /// <summary>
        /// In the Root position the created page must be a TabbedPage, which is pushed onto the
        /// main page, and any other type throws MvxException. For other positions the page becomes
        /// a new tab of the TabbedPage found by GetPageOfType. If none exists, an empty host is
        /// created and pushed first.
        /// </summary>
        public async override System.Threading.Tasks.Task<bool> ShowTabbedPage(Type view, MvxTabbedPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            Page page = await CloseAndCreatePage(view, request, attribute);

            if (attribute.Position == TabbedPosition.Root)
            {
                if (page is TabbedPage)
                    await PushOrReplacePage(FormsApplication.MainPage, page, attribute);
                else
                    throw new MvxException("A root page should be of type TabbedPage");
            }
            else
            {
                var tabHost = GetPageOfType<TabbedPage>();

                if (tabHost == null)
                {
                    tabHost = new TabbedPage();
                    
                    await PushOrReplacePage(FormsApplication.MainPage, tabHost, attribute);
                }


                // Wrapped tabs get a NavigationPage that copies the page's Title and
                // IconImageSource, so the tab bar still shows them.
                if (attribute.WrapInNavigationPage)
                {
                    page = CreateNavigationPage(page).Build(tp =>
                    {
                        tp.Title = page.Title;
                        tp.IconImageSource = page.IconImageSource;
                    });
                }

                tabHost.Children.Add(page);
            }
            return true;
        }
    }
}
