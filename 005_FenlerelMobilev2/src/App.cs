/*
 * Configures the MvvmCross application: every creatable type whose name ends in "Service" becomes
 * a lazy singleton behind its interfaces, the first screen is chosen from a stored preference, and
 * loading plugins adds singletons for dialogs, popups, fingerprint access and a configured
 * AutoMapper mapper.
 */
using Acr.UserDialogs;
using AutoMapper;
using MvvmCross;
using MvvmCross.IoC;
using Plugin.Fingerprint;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using Fenlerel.Mobile.v2.Services;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2
{
    public class App : MvvmCross.ViewModels.MvxApplication
    {
        public override void Initialize()
        {
            CreatableTypes()
                  .EndingWith("Service")
                  .AsInterfaces()
                  .RegisterAsLazySingleton();

            // The delegate does nothing, so Xamarin.Forms internal log messages are received and
            // dropped.
            Log.Listeners.Add(new DelegateLogListener((s, e) => { }));

            // A missing key returns false, so a fresh install starts on the tutorial.
            var hasSeenIntroduction = Preferences.Get("HasSeenIntroduction", defaultValue: false);

            if (!hasSeenIntroduction)
            {
                this.RegisterAppStart<TutorialViewModel>();
            }
            else
            {
                this.RegisterAppStart<MainTabbedViewModel>();
            }
        }

        public override void LoadPlugins(MvvmCross.Plugin.IMvxPluginManager pluginManager)
        {
            base.LoadPlugins(pluginManager);
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.FieldBinding.Plugin>();
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.MethodBinding.Plugin>();

            // Each registration's service type is taken from the static type the lambda returns.
            Mvx.IoCProvider.RegisterSingleton(() => UserDialogs.Instance);
            Mvx.IoCProvider.RegisterSingleton(() => PopupNavigation.Instance);
            Mvx.IoCProvider.RegisterSingleton(() => CrossFingerprint.Current);
            Mvx.IoCProvider.RegisterSingleton(() =>
            {
                var config = new MapperConfiguration(cfg =>
                {
                    cfg.AddProfile<AutoMapperProfile>();
                    // Destination member names are matched whole rather than split into words for
                    // flattening.
                    cfg.DestinationMemberNamingConvention = new ExactMatchNamingConvention();
                });
                return config.CreateMapper();
            });
            
        }
    }
}
