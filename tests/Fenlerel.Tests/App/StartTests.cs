/*
 * Checks what the app shows at launch and how it handles restarts and lifecycle events, with each
 * test starting a fresh Phone. The HasSeenIntroduction preference decides between the tutorial and
 * the tabbed shell. Tests set it and call RestartAsync to relaunch with it, and Job3 checks that
 * Skip sets it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Fenlerel.Host;
using Fenlerel.Mobile.v2;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.ViewModels;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Tests.App
{
    // Jobs 1-6: the start, the tutorial, the tabs, the restored session and the lifecycle.
    public class StartTests
    {
        [Fact]
        public async Task Job1_FreshStartShowsTutorial()
        {
            await using var phone = await Phone.StartAsync();

            var page = await phone.Shown<TutorialPage>();

            // The tutorial must be the application's MainPage itself, not a page pushed inside
            // another.
            Assert.Same(page, await phone.Ui(() => Application.Current.MainPage));
        }

        [Fact]
        public async Task Job2_ChooseFavouritesThatCannotLoadHidesTheLoading()
        {
            await using var phone = await Phone.StartAsync();
            var tutorial = await phone.Shown<TutorialPage>();

            // The last slide's "Choose Favourites" button runs this command (the host's screen does not lay out carousel items).
            using (phone.ApiFails())
                await phone.Ui(() => ((TutorialViewModel)tutorial.BindingContext).OnChooseFavouritesCommand.Execute(null));

            // Even with the API failing, the command must end with the loading indicator hidden.
            await phone.WaitFor(() => !UserDialogs.IsLoading, "the loading hidden");
        }

        [Fact]
        public async Task Job3_SkipStoresIntroductionAndShowsCustomerTabs()
        {
            await using var phone = await Phone.StartAsync();
            var tutorial = await phone.Shown<TutorialPage>();

            await phone.Ui(() => tutorial.TapText("Skip"));

            await phone.Shown<HomePage>();
            // Returns null until MainPage is a MainTabbedPage with four children, so WaitFor keeps
            // polling until then.
            var tabs = await phone.WaitFor(() => Application.Current.MainPage is MainTabbedPage t && t.Children.Count == 4 ? t : null, "four tabs");
            Assert.True(Preferences.Get("HasSeenIntroduction", false));
            Assert.Equal(new[] { "Home", "My Orders", "Benefits", "Account" }, await phone.Ui(() => tabs.Children.Select(tab => tab.Title).ToArray()));
            // Each tab is wrapped in its own NavigationPage.
            Assert.All(tabs.Children, tab => Assert.IsType<NavigationPage>(tab));
        }

        [Fact]
        public async Task Job4_StartAfterIntroductionOpensTabs()
        {
            await using var phone = await Phone.StartAsync();
            Preferences.Set("HasSeenIntroduction", true);

            // The preference is written on the running phone, and the restart makes the app start
            // again and read it.
            await phone.RestartAsync();

            await phone.Shown<HomePage>();
            Assert.IsType<MainTabbedPage>(await phone.Ui(() => Application.Current.MainPage));
        }

        [Fact]
        public async Task Job5_StoredSessionIsRestored()
        {
            await using var phone = await Phone.StartAsync();
            Preferences.Set("HasSeenIntroduction", true);
            // Signing up leaves a stored session that must survive the restart.
            await phone.SignUpAsync();

            await phone.RestartAsync();

            await phone.Shown<HomePage>();
            await phone.WaitFor(() => phone.Resolve<IAuthenticationService>().IsLoggedIn, "logged in again");
        }

        [Fact]
        public async Task Job5_SleepAndResumePublishLifecycleMessages()
        {
            await using var phone = await Phone.StartAsync();
            await phone.Shown<TutorialPage>();
            var reasons = new System.Collections.Generic.List<LifecycleMessage.ReasonCode>();
            // Each message's reason is recorded in arrival order.
            var token = phone.Resolve<IMvxMessenger>().Subscribe<LifecycleMessage>(m => reasons.Add(m.Reason));

            // Both events are sent in one Ui call, so Sleep must be published before Resume.
            await phone.Ui(() => { Application.Current.SendSleep(); Application.Current.SendResume(); });

            Assert.Equal(new[] { LifecycleMessage.ReasonCode.Sleep, LifecycleMessage.ReasonCode.Resume }, reasons);
            // MvvmCross messenger subscriptions last only as long as their token, so the token is
            // kept reachable until the assertion is done.
            GC.KeepAlive(token);
        }
    }
}
