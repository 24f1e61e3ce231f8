// Stand-in for MvvmCross.Forms (not served here): MvvmCross.Forms.Core, the Forms setup base (STUBS.md §2.12).
// Initialize(): the container as Mvx.IoCProvider; log provider, UI dispatcher, messenger, plugin manager and
// navigation service; the Forms application (before any view model); the page presenter (CreateFormsPagePresenter)
// registered as IMvxViewPresenter; then the MvxApplication's LoadPlugins and Initialize.
// StartAsync(): the registered IMvxAppStart, started on the UI thread.
// The host sets up the headless Xamarin.Forms platform (Device.PlatformServices) before Initialize().
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Forms.Core
{
    public class MvxFormsSetup<TApplication, TFormsApplication>
        where TApplication : MvxApplication, new()
        where TFormsApplication : Xamarin.Forms.Application, new()
    {
        public TFormsApplication FormsApplication { get; private set; }

        public virtual void Initialize()
        {
            var ioc = new MvxIoCContainer();
            Mvx.IoCProvider = ioc;

            var logProvider = new MvxConsoleLogProvider();
            ioc.RegisterSingleton<IMvxLogProvider>(logProvider);
            ioc.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxMainThreadAsyncDispatcher());
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            var pluginManager = new MvxPluginManager();
            ioc.RegisterSingleton<IMvxPluginManager>(pluginManager);
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(logProvider));

            FormsApplication = new TFormsApplication();

            var presenter = CreateFormsPagePresenter(new MvxFormsViewPresenter(FormsApplication));
            presenter.FormsApplication = FormsApplication;
            ioc.RegisterSingleton<IMvxViewPresenter>(presenter);

            var application = new TApplication();
            application.LoadPlugins(pluginManager);
            application.Initialize();
        }

        // Starts the registered IMvxAppStart on the UI thread; the task ends when its first navigation has.
        public Task StartAsync(object hint = null)
        {
            var appStart = Mvx.IoCProvider.Resolve<IMvxAppStart>();
            return MvxFormsUiThread.RunAsync(async () =>
            {
                await appStart.StartAsync(hint);
                return true;
            });
        }

        protected virtual MvxFormsPagePresenter CreateFormsPagePresenter(IMvxFormsViewPresenter viewPresenter)
        {
            return new MvxFormsPagePresenter(viewPresenter);
        }
    }
}
