// Host program that plays the phone's part for the app: it starts Xamarin.Forms headless, registers the phone-only
// services, runs the app's Setup and start as a phone would (then OnStart and page appearing), taps each text given as
// an argument on the page shown, in order, prints the page shown and exits. The API server it talks to is set by
// FENLEREL_API_URL; the data folder by STUB_DATA_DIR.
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Xamarin.Forms;
using Fenlerel.Mobile.v2;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Host
{
    public static class Program
    {
        public static async Task<int> Main(string[] taps)
        {
            var phone = await PhoneStart.StartAsync();
            foreach (var text in taps)
            {
                await Settle();
                await phone.Platform.InvokeAsync(() => { phone.Platform.ShownPage.TapText(text); return true; });
            }
            await Settle();
            Console.WriteLine(await phone.Platform.InvokeAsync(() => Describe(phone.Platform.ShownPage)));
            return 0;
        }

        // Gives the app's start-up calls to the server time to finish, as a user waits for a page to load.
        static Task Settle() => Task.Delay(2000);

        /// <summary>
        /// The page's type and title; for a page inside tabs, the tabs' titles too.
        /// </summary>
        public static string Describe(Page page)
        {
            var text = $"Page: {page?.GetType().Name} \"{page?.Title}\"";
            var tabs = Application.Current?.MainPage as TabbedPage;
            if (tabs != null)
                text += $"\nTabs: {string.Join(" | ", tabs.Children.Select(tab => tab.Title))}";
            return text;
        }
    }

    /// <summary>
    /// One app start as a phone does it: platform, Setup, phone services, app start, OnStart.
    /// </summary>
    public class PhoneStart
    {
        public HeadlessPlatform Platform { get; private set; }
        public Setup Setup { get; private set; }

        static HeadlessPlatform platform;

        public static async Task<PhoneStart> StartAsync()
        {
            platform ??= HeadlessPlatform.Start();
            var setup = await platform.InvokeAsync(() =>
            {
                var s = new Setup();
                s.Initialize();
                Mvx.IoCProvider.RegisterSingleton<IAnalyticsService>(new AnalyticsService());
                Mvx.IoCProvider.RegisterSingleton<IAppleSignInService>(new AppleSignInService());
                return s;
            });
            await setup.StartAsync();
            await platform.InvokeAsync(() =>
            {
                platform.Attach(setup.FormsApplication);
                setup.FormsApplication.SendStart();
                return true;
            });
            return new PhoneStart { Platform = platform, Setup = setup };
        }
    }
}
