using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Fenlerel.Api;
using Fenlerel.Host;
using Fenlerel.Legacy.Common;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Fenlerel.Tests.App
{
    /// <summary>
    /// The app started as the host program starts it, against its own API stand-in on a free loopback port and with a
    /// fresh data folder; the test then works the pages shown, on the UI thread.
    /// </summary>
    public sealed class Phone : IAsyncDisposable
    {
        public WebApplication Api { get; private set; }
        public Store Store { get; private set; }
        public string DataFolder { get; private set; }
        public PhoneStart Start { get; private set; }

        public static async Task<Phone> StartAsync()
        {
            var api = Fenlerel.Api.Program.BuildApp(new[] { "--urls", "http://127.0.0.1:0" }, Path.Combine(AppContext.BaseDirectory, "seed.json"));
            await api.StartAsync();
            var phone = new Phone { Api = api, Store = api.Services.GetRequiredService<Store>() };
            phone.DataFolder = Path.Combine(Path.GetTempPath(), "fenlerel-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("STUB_DATA_DIR", phone.DataFolder);
            Environment.SetEnvironmentVariable("FENLEREL_API_URL", api.Urls.First());
            await phone.RestartAsync();
            return phone;
        }

        /// <summary>
        /// Starts the app again over the same data folder, as a phone does after the app was closed.
        /// </summary>
        public async Task RestartAsync()
        {
            UserDialogs.Reset();
            ((Plugin.FirebasePushNotification.FirebasePushNotificationImplementation)Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current).Reset();
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync();
            Start = await PhoneStart.StartAsync();
        }

        public Task<T> Ui<T>(Func<T> function) => Start.Platform.InvokeAsync(function);

        public Task<T> UiAsync<T>(Func<Task<T>> function) => Start.Platform.InvokeAsync(function);

        public Task Ui(Action action) => Start.Platform.InvokeAsync(() => { action(); return true; });

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>
        /// Waits until the probe, run on the UI thread, gives a value (not null, not false).
        /// </summary>
        public async Task<T> WaitFor<T>(Func<T> probe, string what, int seconds = 15)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                var value = await Ui(() => { try { return probe(); } catch (Exception) { return default; } });
                if (value != null && !Equals(value, false))
                    return value;
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("Waited for " + what + "; " + await Ui(Describe));
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// What the phone shows now, for a wait that timed out: the page, the popups and the last dialogs.
        /// </summary>
        string Describe() =>
            ("shown " + Start.Platform.ShownPage?.GetType().Name
            + ", popups [" + string.Join(", ", PopupNavigation.Instance.PopupStack.Select(p => p.GetType().Name + " " + string.Join("/", p.Elements().OfType<Label>().Where(Screen.Visible).Select(l => l.Text)))) + "]"
            + ", dialogs [" + string.Join(", ", UserDialogs.Shown.TakeLast(3).Select(d => d.Kind + " " + d.Title + ": " + d.Message)) + "]").Replace('\n', ' ');

        /// <summary>
        /// Waits until the page shown is of type TPage.
        /// </summary>
        public Task<TPage> Shown<TPage>() where TPage : Page =>
            WaitFor(() => Start.Platform.ShownPage as TPage, typeof(TPage).Name + " shown");

        /// <summary>
        /// A start past the tutorial: the customer tabs, Home shown.
        /// </summary>
        public async Task<MainTabbedPage> ShowTabsAsync()
        {
            Xamarin.Essentials.Preferences.Set("HasSeenIntroduction", true);
            await RestartAsync();
            await Shown<HomePage>();
            return await WaitFor(() => Application.Current.MainPage is MainTabbedPage t && t.Children.Count == 4 ? t : null, "the tabs");
        }

        /// <summary>
        /// Taps the tab with this title, as a user does on the tab bar.
        /// </summary>
        public Task SelectTab(string title) => Ui(() =>
        {
            var tabs = (TabbedPage)Application.Current.MainPage;
            tabs.CurrentPage = tabs.Children.First(tab => tab.Title == title);
        });

        /// <summary>
        /// Registers a customer through the app's own sign-up call, which also logs them in.
        /// </summary>
        public async Task SignUpAsync(string email = "ann@example.com", string password = "secret1")
        {
            // The start restores the session first, and the service takes one call at a time.
            await WaitFor(() => !((Fenlerel.Mobile.v2.Services.AuthenticationService)Resolve<IAuthenticationService>()).IsBusy, "the session restored");
            var signedUp = await UiAsync(() => Resolve<IAuthenticationService>().SignupAsync(new MobileRequestModels.RegisterRequest
            {
                firstname = "Ann", email = email, password = password, phone = "07700900123", terms = true
            }));
            if (!signedUp)
                throw new InvalidOperationException("Sign-up failed for " + email);
        }

        /// <summary>
        /// Until disposed, the app's requests fail: with no connection, as when the network is down, or, with network
        /// false, with this server's 404 for an unknown path.
        /// </summary>
        public IDisposable ApiFails(bool network = true)
        {
            var url = Api.Urls.First();
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Environment.SetEnvironmentVariable("FENLEREL_API_URL", network ? "http://127.0.0.1:" + port : url + "/missing/");
            return new Restore(() => Environment.SetEnvironmentVariable("FENLEREL_API_URL", url));
        }

        /// <summary>
        /// A private field of one of the app's objects, for what its page does not show (a guard flag, a timer).
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            for (var type = target.GetType(); ; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return (T)field.GetValue(target);
            }
        }

        sealed class Restore : IDisposable
        {
            readonly Action undo;
            public Restore(Action undo) => this.undo = undo;
            public void Dispose() => undo();
        }

        public async ValueTask DisposeAsync()
        {
            // The app is closed before its server stops, so none of its timers runs on into the next test's server.
            await Ui(() => Start.Platform.Detach());
            await Api.StopAsync();
            await Api.DisposeAsync();
        }
    }
}
