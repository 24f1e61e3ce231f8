/*
 * Supplies a shared base for the app's page view models: bindable navigation-bar state, commands
 * for the bar's back, search, camera and help buttons, an optional repeating update timer,
 * logout-driven page closing, and popup and tab helpers. MvvmCross lifecycle calls drive the
 * shared state. ViewAppearing and ViewDisappearing switch the timer and the authentication
 * subscription on and off, ViewAppeared closes pages that need a login, and Initialize subscribes
 * to lifecycle messages. Scroll offset changes flow through ContentOffsetY into the bar's
 * background alpha, which in turn sets the button background and the back button opacity. Generic
 * subclasses add a Prepare parameter step, a result completion source, or both.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Helpers;
using System.Timers;
using System.Linq;
using Xamarin.Essentials;

namespace Fenlerel.Mobile.v2.ViewModels
{
    /// <summary>
    /// Subclasses can set ClosePageOnLogout, NavBarDrawBehind, the button visibility flags and
    /// Title, and override Update, OnBackButtonPressed, OnCameraButtonPressed or OnLifecycleMessage
    /// to change the shared behaviour.
    /// </summary>
    public abstract class ExtMvxNavigationViewModel : MvxNavigationViewModel
    {
        #region Binded Variables

        /// <summary>
        /// Vertical content offset; while NavBarDrawBehind is true, each change raised through its
        /// Changed handler recomputes the bar's background alpha.
        /// </summary>
        public INC<float> ContentOffsetY;

        private Color navBarBackgroundColor;
        public Color NavBarBackgroundColor
        {
            get { return navBarBackgroundColor; }
            set
            {
                navBarBackgroundColor = value;
                RaisePropertyChanged(() => NavBarBackgroundColor);

                // Setting the colour also derives two other bar values from its alpha. The buttons
                // background keeps its RGB and takes 1 - alpha. Example: alpha 0.25 gives a
                // buttons background alpha of 0.75, so the buttons gain a backing as the bar fades
                // out.
                NavBarButtonsBackgroundColor = Color.FromRgba(NavBarButtonsBackgroundColor.R, NavBarButtonsBackgroundColor.G,
                                                NavBarButtonsBackgroundColor.B, 1 - NavBarBackgroundColor.A);

                // With fading on, the back button opacity follows the same 1 - alpha (0.75 in the
                // example); with fading off it stays fully opaque at 1.
                if (NavBarBackButtonFadeWithNavBar)
                    NavBarBackButtonOpacity = (1 - NavBarBackgroundColor.A);
                else
                    NavBarBackButtonOpacity = 1;
            }
        }

        private Color navBarButtonsBackgroundColor;
        public Color NavBarButtonsBackgroundColor
        {
            get { return navBarButtonsBackgroundColor; }
            set
            {
                navBarButtonsBackgroundColor = value;
                RaisePropertyChanged(() => NavBarButtonsBackgroundColor);
            }
        }

        private double navBarBackButtonOpacity;
        public double NavBarBackButtonOpacity
        {
            get { return navBarBackButtonOpacity; }
            set
            {
                navBarBackButtonOpacity = value;
                RaisePropertyChanged(() => NavBarBackButtonOpacity);
            }
        }

        private bool navBarBackButtonFadeWithNavBar;
        public bool NavBarBackButtonFadeWithNavBar
        {
            get { return navBarBackButtonFadeWithNavBar; }
            set
            {
                navBarBackButtonFadeWithNavBar = value;
                RaisePropertyChanged(() => NavBarBackButtonFadeWithNavBar);
            }
        }

        private bool navBarDrawBehind;
        public bool NavBarDrawBehind
        {
            get { return navBarDrawBehind; }
            set
            {
                navBarDrawBehind = value;
                RaisePropertyChanged(() => NavBarDrawBehind);
            }
        }

        private bool navBarBackButtonVisible;
        public bool NavBarBackButtonVisible
        {
            get { return navBarBackButtonVisible; }
            set
            {
                navBarBackButtonVisible = value;
                RaisePropertyChanged(() => NavBarBackButtonVisible);
            }
        }

        private bool navBarSearchVisible;
        public bool NavBarSearchVisible
        {
            get { return navBarSearchVisible; }
            set
            {
                // The previous value is kept so that focus is requested only on a closed-to-open
                // change, not when true is assigned again.
                var old = navBarSearchVisible;
                navBarSearchVisible = value;
                RaisePropertyChanged(() => NavBarSearchVisible);

                if (navBarSearchVisible)
                {
                    SearchButtonIcon = "icon_cross";

                    if(!old)
                        NavBarSearchMakeFocus = true;
                }
                else
                    SearchButtonIcon = "icon_search";

                // With a draw-behind bar, opening search forces the bar opaque and closing it
                // returns it to the scroll-based alpha.
                if (NavBarDrawBehind)
                    UpdateNavBarBackgroundAlpha();
            }
        }

        private bool navBarSearchButtonVisible;
        public bool NavBarSearchButtonVisible
        {
            get { return navBarSearchButtonVisible; }
            set
            {
                navBarSearchButtonVisible = value;
                RaisePropertyChanged(() => NavBarSearchButtonVisible);
            }
        }

        private string navBarSearchText;
        public string NavBarSearchText
        {
            get { return navBarSearchText; }
            set
            {
                navBarSearchText = value;
                RaisePropertyChanged(() => NavBarSearchText);
            }
        }

        private string searchButtonIcon;
        public string SearchButtonIcon
        {
            get { return searchButtonIcon; }
            set
            {
                searchButtonIcon = value;
                RaisePropertyChanged(() => SearchButtonIcon);
            }
        }

        private bool navBarSearchMakeFocus;
        public bool NavBarSearchMakeFocus
        {
            get { return navBarSearchMakeFocus; }
            set
            {
                navBarSearchMakeFocus = value;
                RaisePropertyChanged(() => NavBarSearchMakeFocus);
            }
        }

        private bool navBarCameraButtonVisible;
        public bool NavBarCameraButtonVisible
        {
            get { return navBarCameraButtonVisible; }
            set
            {
                navBarCameraButtonVisible = value;
                RaisePropertyChanged(() => NavBarCameraButtonVisible);
            }
        }

        private bool navBarHelpButtonVisible;
        public bool NavBarHelpButtonVisible
        {
            get { return navBarHelpButtonVisible; }
            set
            {
                navBarHelpButtonVisible = value;
                RaisePropertyChanged(() => NavBarHelpButtonVisible);
            }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        #endregion

        #region Public Variables

        public ICommand OnBackButtonPressedCommand { get; private set; }
        public ICommand OnSearchButtonPressedCommand { get; private set; }
        public ICommand OnCameraButtonPressedCommand { get; private set; }
        public ICommand OnHelpButtonPressedCommand { get; private set; }

        /// <summary>
        /// When true, the page closes on a logout message while visible, and closes itself on
        /// appearing if no user is logged in.
        /// </summary>
        public bool ClosePageOnLogout { get; protected set; }
        /// <summary>
        /// True between ViewAppearing and ViewDisappearing; EnableUpdateTimer uses it to keep the
        /// timer off while the page is hidden.
        /// </summary>
        public bool ViewModelVisible { get; private set; }

        // Update Timer
        public double UpdateTimerInterval
        {
            // System.Timers interval in milliseconds, read and written straight through to the
            // timer.
            get => updateTimer.Interval;
            set => updateTimer.Interval = value;
        }
        /// <summary>
        /// The timer runs only while the page is shown; a running timer would keep a closed page's
        /// view model alive.
        /// </summary>
        public bool EnableUpdateTimer
        {
            get => updateTimerEnabled;
            set
            {
                updateTimerEnabled = value;
                // The requested state is stored separately, and the real timer runs only if the
                // page is also visible; ViewAppearing later re-applies the stored flag.
                updateTimer.Enabled = value && ViewModelVisible;
            }
        }


        #endregion

        #region Private Varaibles

        private readonly IMvxMessenger messenger;
        private readonly IAuthenticationService authenticationService;

        /// <summary>
        /// Held only while the page is visible and ClosePageOnLogout is true; it is null otherwise.
        /// </summary>
        private MvxSubscriptionToken authenticationMessageSubscription = null;
        /// <summary>
        /// Taken in Initialize and released only in the finalizer, so lifecycle messages keep
        /// arriving across appear and disappear cycles.
        /// </summary>
        private MvxSubscriptionToken lifecycleMessageToken = null;

        // Update Timer
        private Timer updateTimer;
        /// <summary>
        /// Requested timer state, kept apart from updateTimer.Enabled, which ViewDisappearing
        /// forces to false.
        /// </summary>
        private bool updateTimerEnabled;

        #endregion

        #region Constructors

        public ExtMvxNavigationViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
            // Resolved from the IoC container, so the base constructor needs only the log provider
            // and the navigation service.
            messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            authenticationService = Mvx.IoCProvider.Resolve<IAuthenticationService>();

            // Resources is indexed and cast directly, so the app resources must define MainBlue
            // and TransparentMainBlue as Color values, or construction throws.
            NavBarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["MainBlue"];
            // Assigned after NavBarBackgroundColor, so this resource colour replaces the buttons
            // colour that setter just derived; the alpha link applies only to later background
            // changes.
            NavBarButtonsBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["TransparentMainBlue"];
            NavBarBackButtonOpacity = 1;

            ContentOffsetY = new NC<float>();
            ContentOffsetY.Changed += ContentOffsetY_Changed;

            NavBarBackButtonVisible = true;
            // Going through the setter also sets SearchButtonIcon to the search icon;
            // NavBarDrawBehind is still false here, so no alpha update runs.
            NavBarSearchVisible = false;
            NavBarSearchButtonVisible = false;
            NavBarHelpButtonVisible = false;

            // The timer is created disabled and needs an interval before it is enabled. AutoReset
            // makes it fire repeatedly until EnableUpdateTimer is set false or the page is hidden.
            updateTimer = new Timer();
            updateTimer.Enabled = false;
            updateTimer.AutoReset = true;
            updateTimer.Elapsed += UpdateInternal;

            // Button commands forward to virtual methods, so subclasses change behaviour without
            // rebinding.
            OnBackButtonPressedCommand = new Command(async () => await OnBackButtonPressed());
            // Toggles the search bar; closing it also clears the query text, so the next opening
            // starts empty.
            OnSearchButtonPressedCommand = new Command(() =>
            {
                NavBarSearchVisible = !NavBarSearchVisible;

                if (!NavBarSearchVisible)
                    NavBarSearchText = "";
            });
            OnCameraButtonPressedCommand = new Command(() => OnCameraButtonPressed());
            // The help button opens the settings page; the command has a private setter, so
            // subclasses cannot replace it.
            OnHelpButtonPressedCommand = new Command(async () =>
            {
                await NavigationService.Navigate<SettingsViewModel>();
            });
        }

        /// <summary>
        /// The finalizer stops the timer and drops the lifecycle subscription taken in Initialize;
        /// it runs on the finalizer thread once the object is unreachable.
        /// </summary>
        ~ExtMvxNavigationViewModel()
        {
            EnableUpdateTimer = false;

            if (lifecycleMessageToken != null)
            {
                messenger.Unsubscribe<LifecycleMessage>(lifecycleMessageToken);
                lifecycleMessageToken = null;
            }
        }

        private void UpdateInternal(object sender, ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, so Update is posted to the main thread,
            // where overrides can touch bound properties. The post does not wait, so ticks keep
            // being posted even if Update runs longer than the interval.
            MainThread.BeginInvokeOnMainThread(() => Update());
        }

        // Update for overriding
        public virtual void Update()
        { }

        #endregion

        #region OnLifecycleMessage

        /// <summary>
        /// Visibility and the stored timer flag are restored before the base call; the logout
        /// subscription is taken only for pages that close on logout.
        /// </summary>
        public override void ViewAppearing()
        {
            ViewModelVisible = true;
            updateTimer.Enabled = updateTimerEnabled;

            if (ClosePageOnLogout)
                authenticationMessageSubscription = messenger.Subscribe<AuthenticationMessage>(OnAuthenticationMessage);

            base.ViewAppearing();
        }

        public override void ViewDisappearing()
        {
            // Undoes ViewAppearing. The timer stops without clearing updateTimerEnabled, so it
            // resumes on the next appearance, and the logout subscription is released.
            ViewModelVisible = false;
            updateTimer.Enabled = false;

            if (authenticationMessageSubscription != null)
            {
                messenger.Unsubscribe<AuthenticationMessage>(authenticationMessageSubscription);
                authenticationMessageSubscription = null;
            }

            base.ViewDisappearing();
        }

        public override void ViewAppeared()
        {
            // Covers a logout that happened while the page was hidden and unsubscribed: on
            // reappearing, a page that requires login closes itself.
            if (ClosePageOnLogout && !authenticationService.IsLoggedIn)
                NavigationService.Close(this);

            base.ViewAppeared();
        }

        private void OnAuthenticationMessage(AuthenticationMessage obj)
        {
            // Only the LogOut reason closes the page; other authentication messages are ignored.
            if (obj.Reason == AuthenticationMessage.ReasonCode.LogOut)
            {
                NavigationService.Close(this);
            }
        }

        #endregion

        #region Navigation

        #region Close Pages

        // Back button behaviour for all pages: closes open popups, otherwise the page.
        // Override this for custom click actions.
        public virtual async Task OnBackButtonPressed()
        {
            // Popups sit above the page, so a back press first clears every open popup at once.
            // Only a press with no popups open closes the page.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAllAsync();
            else
                await NavigationService.Close(this);
        }

        // Camera button action, override this for custom click actions.
        public virtual void OnCameraButtonPressed()
        {
        }

        #endregion

        public override Task Initialize()
        {
            // Subscribed in Initialize rather than on appearing, so OnLifecycleMessage also runs
            // while the page is hidden.
            lifecycleMessageToken = messenger.Subscribe<LifecycleMessage>(OnLifecycleMessage);
            return base.Initialize();
        }

        /// <summary>
        /// Empty hook that subclasses override to react to lifecycle messages.
        /// </summary>
        public virtual void OnLifecycleMessage(LifecycleMessage message) { }

        private void ContentOffsetY_Changed(object sender, EventArgs e)
        {
            if (NavBarDrawBehind)
                UpdateNavBarBackgroundAlpha();
        }

        private void UpdateNavBarBackgroundAlpha()
        {
            // The bar stays fully opaque while search is visible. Otherwise Mathf maps
            // ContentOffsetY through the 230 to 150 offset range, and the result is clamped to
            // 0..1. Only the alpha changes and RGB is kept; the colour setter then updates the
            // button background and back button opacity.
            var alpha = 1f;

            if (!NavBarSearchVisible)
                alpha = Mathf.Clamp(Mathf.Lerp(1f, 0f, Mathf.InverseLerp(230, 150, ContentOffsetY.Value)), 0f, 1f);

            NavBarBackgroundColor = Color.FromRgba(NavBarBackgroundColor.R, NavBarBackgroundColor.G,
                                                NavBarBackgroundColor.B, alpha);
        }

        // Wraps a task so that its exceptions are logged.
        protected MvxNotifyTask MvxTaskCreate(Task task)
        {
            // Exceptions from the wrapped task go to OnMvxNotifyTaskException instead of surfacing
            // to the awaiting code.
            return MvxNotifyTask.Create(task, OnMvxNotifyTaskException);
        }

        // Task Exception Handling
        private void OnMvxNotifyTaskException(Exception exception)
        {
            // Only the message text is logged, not the exception type or stack trace.
            Log.Error(exception.Message);
        }


        protected async Task SetTab(string name, bool popToRoot = false)
        {
            // Selects a tab by its page title; the first matching child wins. Nothing happens when
            // MainPage is not a TabbedPage or no title matches.
            var tabs = Xamarin.Forms.Application.Current.MainPage as TabbedPage;
            if (tabs != null)
            {
                var page = tabs.Children.FirstOrDefault(item => item.Title == name);
                if (page != null)
                    await SetTab(tabs.Children.IndexOf(page), popToRoot);
            }
        }

        protected async Task SetTab(int number, bool popToRoot = false)
        {
            var tabs = Xamarin.Forms.Application.Current.MainPage as TabbedPage;
            if (tabs != null)
            {
                // An index at or past the child count leaves the current tab selected, but
                // popToRoot still applies to whichever tab is current.
                if (number < tabs.Children.Count)
                    tabs.CurrentPage = tabs.Children[number];

                if (popToRoot)
                {
                    var tab = tabs.CurrentPage;
                    var navPage = tab as NavigationPage;
                    // Popping to root works only when the current tab is a NavigationPage. Popups
                    // are cleared first so the root page is not left under an open popup.
                    if (navPage != null)
                    {
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                            await PopupNavigation.Instance.PopAllAsync();

                        await navPage.PopToRootAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Shows TPage as a popup bound to a newly built TViewModel, built by the IoC container
        /// rather than the navigation service and initialized before the page is pushed. It returns
        /// null without showing anything when the topmost popup is already a TPage, so repeated
        /// taps do not stack duplicates.
        /// </summary>
        public static async Task<ExtMvxNavigationViewModel> DisplayPopup<TPage, TViewModel>(ExtMvxNavigationViewModel caller)
        where TPage : PopupPage, new()
        where TViewModel : ExtMvxNavigationViewModel
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                var currentPopup = PopupNavigation.Instance.PopupStack.Last();
                if (currentPopup.GetType() == typeof(TPage))
                    return null;
            }

            var vm = Mvx.IoCProvider.IoCConstruct<TViewModel>();
            var page = new TPage { BindingContext = vm };

            await vm.Initialize();

            await PopupNavigation.Instance.PushAsync(page);

            return vm;
        }

        public async Task ClosePopup()
        {
            await PopupNavigation.Instance.PopAsync();
        }

        #endregion

    }

    /// <summary>
    /// Adds a parameter step: subclasses implement Prepare, which MvvmCross navigation calls with
    /// the navigation parameter before Initialize.
    /// </summary>
    public abstract class ExtMvxNavigationViewModel<TParameter> : ExtMvxNavigationViewModel, IMvxViewModel<TParameter>
    {
        public ExtMvxNavigationViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public abstract void Prepare(TParameter parameter);

        /// <summary>
        /// Works like the parameterless DisplayPopup, but Prepare receives the parameter before the
        /// page is bound and Initialize runs, the same order navigation uses.
        /// </summary>
        public static async Task<ExtMvxNavigationViewModel> DisplayPopup<TPage, TViewModel>(ExtMvxNavigationViewModel caller, TParameter parameter)
            where TPage : PopupPage, new()
            where TViewModel : ExtMvxNavigationViewModel<TParameter>
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                var currentPopup = PopupNavigation.Instance.PopupStack.Last();
                if (currentPopup.GetType() == typeof(TPage))
                    return null;
            }

            var vm = Mvx.IoCProvider.IoCConstruct<TViewModel>();
            vm.Prepare(parameter);
            var page = new TPage { BindingContext = vm };

            await vm.Initialize();

            await PopupNavigation.Instance.PushAsync(page);

            return vm;
        }

    }

    /// <summary>
    /// Base for pages that hand a value back to the code that navigated to them;
    /// CloseCompletionSource holds the pending result.
    /// </summary>
    public abstract class ExtMvxNavigationViewModelResult<TResult> : ExtMvxNavigationViewModel, IMvxViewModelResult<TResult>
    {
        protected ExtMvxNavigationViewModelResult(IMvxLogProvider logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // If the view finishes while the result is still pending, the source is canceled so
            // anything awaiting its task stops waiting. A source that has already completed or
            // faulted is left as it is.
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted &&
                !CloseCompletionSource.Task.IsFaulted)
                CloseCompletionSource?.TrySetCanceled();

            base.ViewDestroy(viewFinishing);
        }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    /// <summary>
    /// Combines a navigation parameter with a returned result; subclasses implement Prepare.
    /// </summary>
    public abstract class ExtMvxNavigationViewModel<TParameter, TResult> : ExtMvxNavigationViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        protected ExtMvxNavigationViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public abstract void Prepare(TParameter parameter);
    }
}
