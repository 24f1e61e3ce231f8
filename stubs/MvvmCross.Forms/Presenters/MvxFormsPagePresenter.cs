// Stand-in for MvvmCross.Forms (not served here): MvvmCross.Forms.Presenters, the Xamarin.Forms page presenter.
// Show: the page for the view model (its generic argument, else by name), its presentation attribute (else a
// default content one; Tab for a TabbedPage) picks Show*; the page becomes MainPage, is pushed onto the current
// NavigationPage or is added as a tab. Close: the page holding that view model instance is popped or removed.
// Every call runs on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    // The platform side of the presenter: it carries the Forms application.
    public interface IMvxFormsViewPresenter
    {
        Application FormsApplication { get; set; }
    }

    public class MvxFormsViewPresenter : IMvxFormsViewPresenter
    {
        public MvxFormsViewPresenter(Application formsApplication)
        {
            FormsApplication = formsApplication;
        }

        public Application FormsApplication { get; set; }
    }

    public class MvxFormsPagePresenter : IMvxViewPresenter
    {
        private static readonly Dictionary<Type, Type> viewTypes = new Dictionary<Type, Type>();
        private static readonly HashSet<Assembly> scannedAssemblies = new HashSet<Assembly>();

        public MvxFormsPagePresenter(IMvxFormsViewPresenter platformPresenter)
        {
            FormsApplication = platformPresenter?.FormsApplication;
        }

        public Application FormsApplication { get; set; }

        public Task<bool> Show(MvxViewModelRequest request)
        {
            return MvxFormsUiThread.RunAsync(() =>
            {
                var viewModelType = request.ViewModelType ?? (request as MvxViewModelInstanceRequest)?.ViewModelInstance?.GetType();
                var view = ViewTypeFor(viewModelType);
                var attribute = AttributeFor(view, viewModelType);
                switch (attribute)
                {
                    case MvxTabbedPagePresentationAttribute tabbed:
                        return ShowTabbedPage(view, tabbed, request);
                    case MvxModalPresentationAttribute modal:
                        return ShowModal(view, modal, request);
                    case MvxNavigationPagePresentationAttribute navigation:
                        return ShowNavigationPage(view, navigation, request);
                    case MvxCarouselPagePresentationAttribute carousel:
                        return ShowCarouselPage(view, carousel, request);
                    default:
                        return ShowContentPage(view, (MvxContentPagePresentationAttribute)attribute, request);
                }
            });
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            return MvxFormsUiThread.RunAsync(() =>
            {
                var view = ViewTypeFor(viewModel.GetType());
                var attribute = AttributeFor(view, viewModel.GetType());
                if (attribute is MvxTabbedPagePresentationAttribute tabbed && tabbed.Position == TabbedPosition.Tab)
                {
                    return CloseTab(viewModel);
                }
                return FindAndCloseViewFromViewModel(viewModel, FormsApplication.MainPage, attribute);
            });
        }

        protected virtual ContentPage CreateContentPage()
        {
            return new ContentPage();
        }

        protected virtual NavigationPage CreateNavigationPage(Page root = null)
        {
            return root == null ? new NavigationPage() : new NavigationPage(root);
        }

        // A new page of the view type, given the request's view model instance.
        protected virtual Task<Page> CloseAndCreatePage(Type view, MvxViewModelRequest request, MvxPagePresentationAttribute attribute)
        {
            var page = (Page)Activator.CreateInstance(view);
            // Only an instance request gives the page its view model. A request that carries only
            // a view model type leaves the page's ViewModel unset, unlike MvvmCross, whose
            // presenter loads a view model for such a request through its view model loader.
            if (page is IMvxPage mvxPage && request is MvxViewModelInstanceRequest instanceRequest)
            {
                mvxPage.ViewModel = instanceRequest.ViewModelInstance;
            }
            if (!string.IsNullOrEmpty(attribute?.Title))
            {
                page.Title = attribute.Title;
            }
            if (!string.IsNullOrEmpty(attribute?.Icon))
            {
                page.IconImageSource = attribute.Icon;
            }
            return Task.FromResult(page);
        }

        public virtual async Task PushOrReplacePage(Page rootPage, Page page, MvxPagePresentationAttribute attribute)
        {
            if (rootPage == null)
            {
                rootPage = FormsApplication.MainPage;
            }
            if (attribute.WrapInNavigationPage)
            {
                var navigationPage = GetPageOfType<NavigationPage>(rootPage) ?? rootPage?.Parent as NavigationPage;
                if (navigationPage != null && !attribute.NoHistory)
                {
                    await navigationPage.PushAsync(page, attribute.Animated);
                    return;
                }
                ReplacePage(rootPage, CreateNavigationPage(page));
            }
            else
            {
                ReplacePage(rootPage, page);
            }
        }

        protected virtual async Task<bool> FindAndCloseViewFromViewModel(IMvxViewModel viewModel, Page rootPage,
            MvxPagePresentationAttribute attribute)
        {
            var navigationPage = TopNavigationPage(rootPage);
            var page = navigationPage?.Navigation.NavigationStack.OfType<IMvxPage>().FirstOrDefault(p => p.ViewModel == viewModel) as Page;
            if (page == null)
            {
                return false;
            }
            return await ClosePage(rootPage, page, attribute);
        }

        protected virtual async Task<bool> ClosePage(Page rootPage, Page page, MvxPagePresentationAttribute attribute)
        {
            var navigationPage = TopNavigationPage(rootPage);
            if (navigationPage == null)
            {
                return false;
            }
            if (page == null || page == navigationPage.CurrentPage)
            {
                await navigationPage.PopAsync(attribute.Animated);
            }
            else
            {
                navigationPage.Navigation.RemovePage(page);
            }
            return true;
        }

        public virtual NavigationPage TopNavigationPage(Page rootPage = null)
        {
            if (rootPage == null)
            {
                rootPage = FormsApplication.MainPage;
            }
            var navigationPage = rootPage as NavigationPage;
            while (navigationPage?.CurrentPage is NavigationPage inner)
            {
                navigationPage = inner;
            }
            return navigationPage;
        }

        public virtual TPage GetPageOfType<TPage>(Page rootPage = null) where TPage : Page
        {
            if (rootPage == null)
            {
                rootPage = FormsApplication.MainPage;
            }
            switch (rootPage)
            {
                case TPage page:
                    return page;
                case NavigationPage navigationPage:
                    return navigationPage.CurrentPage == null ? null : GetPageOfType<TPage>(navigationPage.CurrentPage);
                case TabbedPage tabbedPage:
                    return tabbedPage.Children.Select(GetPageOfType<TPage>).FirstOrDefault(p => p != null);
                default:
                    return null;
            }
        }

        public virtual async Task<bool> ShowModal(Type view, MvxModalPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute);
            var shown = attribute.WrapInNavigationPage ? CreateNavigationPage(page) : page;
            await FormsApplication.MainPage.Navigation.PushModalAsync(shown, attribute.Animated);
            return true;
        }

        public virtual async Task<bool> ShowContentPage(Type view, MvxContentPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute);
            await PushOrReplacePage(FormsApplication.MainPage, page, attribute);
            return true;
        }

        public virtual async Task<bool> ShowNavigationPage(Type view, MvxNavigationPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute);
            await PushOrReplacePage(FormsApplication.MainPage, page, attribute);
            return true;
        }

        public virtual async Task<bool> ShowCarouselPage(Type view, MvxCarouselPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute);
            await PushOrReplacePage(FormsApplication.MainPage, page, attribute);
            return true;
        }

        public virtual async Task<bool> ShowTabbedPage(Type view, MvxTabbedPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute);
            if (attribute.Position == TabbedPosition.Root)
            {
                await PushOrReplacePage(FormsApplication.MainPage, page, attribute);
                return true;
            }
            var tabHost = GetPageOfType<TabbedPage>();
            if (tabHost == null)
            {
                tabHost = new TabbedPage();
                await PushOrReplacePage(FormsApplication.MainPage, tabHost, attribute);
            }
            if (attribute.WrapInNavigationPage)
            {
                var navigationPage = CreateNavigationPage(page);
                navigationPage.Title = page.Title;
                navigationPage.IconImageSource = page.IconImageSource;
                page = navigationPage;
            }
            tabHost.Children.Add(page);
            return true;
        }

        // The tab (or the NavigationPage wrapping it) whose page holds the view model instance is removed.
        private Task<bool> CloseTab(IMvxViewModel viewModel)
        {
            var tabHost = GetPageOfType<TabbedPage>();
            var tab = tabHost?.Children.FirstOrDefault(child =>
                ((child as NavigationPage)?.RootPage ?? child) is IMvxPage page && page.ViewModel == viewModel);
            if (tab == null)
            {
                return Task.FromResult(false);
            }
            tabHost.Children.Remove(tab);
            return Task.FromResult(true);
        }

        // Puts a new page where rootPage is: as MainPage, or in place of a MultiPage's child.
        private void ReplacePage(Page rootPage, Page page)
        {
            if (rootPage != null && rootPage != FormsApplication.MainPage && rootPage.Parent is MultiPage<Page> multiPage)
            {
                var index = multiPage.Children.IndexOf(rootPage);
                var wasCurrent = multiPage.CurrentPage == rootPage;
                multiPage.Children[index] = page;
                if (wasCurrent)
                {
                    multiPage.CurrentPage = page;
                }
                return;
            }
            FormsApplication.MainPage = page;
        }

        // ---- View lookup ----

        private static MvxPagePresentationAttribute AttributeFor(Type view, Type viewModelType)
        {
            // Only the page's own presentation attribute counts here. MvvmCross also lets a view
            // model that implements IMvxOverridePresentationAttribute pick the attribute.
            var attribute = view.GetCustomAttributes(typeof(MvxBasePresentationAttribute), true).FirstOrDefault() as MvxPagePresentationAttribute;
            if (attribute == null)
            {
                attribute = typeof(TabbedPage).IsAssignableFrom(view)
                    ? new MvxTabbedPagePresentationAttribute(TabbedPosition.Tab)
                    : (MvxPagePresentationAttribute)new MvxContentPagePresentationAttribute();
            }
            attribute.ViewType = view;
            attribute.ViewModelType = viewModelType;
            return attribute;
        }

        // The page whose ViewModel property has the view model's type (its generic argument), else the page named
        // like the view model ("XViewModel" <- "XPage" or "XView"), among the view model assembly's Mvx pages.
        private static Type ViewTypeFor(Type viewModelType)
        {
            lock (viewTypes)
            {
                // Pages are found by scanning the view model's assembly the first time that view
                // model is looked up. MvvmCross instead takes the view type from its views
                // container, which is filled during setup.
                if (!viewTypes.ContainsKey(viewModelType) && scannedAssemblies.Add(viewModelType.Assembly))
                {
                    ScanViews(viewModelType.Assembly);
                }
                if (viewTypes.TryGetValue(viewModelType, out var view))
                {
                    return view;
                }
            }
            throw new Exceptions.MvxException("No view found for view model " + viewModelType.FullName);
        }

        private static void ScanViews(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            var byName = new List<Type>();
            foreach (var view in types.Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition
                && typeof(Page).IsAssignableFrom(t) && typeof(IMvxPage).IsAssignableFrom(t)))
            {
                var viewModelType = view.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.Name == "ViewModel")
                    .Select(p => p.PropertyType)
                    .FirstOrDefault(t => t.IsClass && typeof(IMvxViewModel).IsAssignableFrom(t));
                if (viewModelType != null)
                {
                    viewTypes[viewModelType] = view;
                }
                else
                {
                    byName.Add(view);
                }
            }
            foreach (var view in byName)
            {
                var name = view.Name;
                foreach (var suffix in new[] { "Page", "View" })
                {
                    if (name.EndsWith(suffix, StringComparison.Ordinal))
                    {
                        name = name.Substring(0, name.Length - suffix.Length);
                        break;
                    }
                }
                var viewModelType = types.FirstOrDefault(t => t.Name == name + "ViewModel" && typeof(IMvxViewModel).IsAssignableFrom(t));
                if (viewModelType != null && !viewTypes.ContainsKey(viewModelType))
                {
                    viewTypes[viewModelType] = view;
                }
            }
        }
    }
}
