/*
 * Rebroadcasts the Xamarin.Forms app's lifecycle events and nav bar search text changes as
 * MvvmCross messenger messages that other components can subscribe to. The logger and messenger
 * are fetched from the IoC container on first use rather than in the constructor, so every handler
 * resolves them before touching them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Logging;

using Fenlerel.Mobile.v2.Models;

namespace Fenlerel.Mobile.v2
{
    public partial class FormsApp : Application
    {
        IMvxLog log;
        IMvxMessenger messenger;

        public FormsApp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each field is resolved only while it is still null, so calls after the first cost just
        /// the null checks.
        /// </summary>
        void ResolveInterfaces()
        {
            if (log == null)
            {
                log = Mvx.IoCProvider.Resolve<IMvxLogProvider>()?.GetLogFor<FormsApp>();
            }

            if (messenger == null)
            {
                messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            }
        }




        /*Actions*/



        private void NavBarSearchChanged(object sender, TextChangedEventArgs e)
        {
            ResolveInterfaces();

            // Subscribers receive the new search text along with the TextChanged reason.
            messenger.Publish(new NavBarSearchMessage(this, NavBarSearchMessage.ReasonCode.TextChanged, e.NewTextValue));
        }






        /// <summary>
        /// Start, Sleep and Resume follow the same order: resolve the services, trace, call the
        /// base method, then publish the matching reason code.
        /// </summary>
        protected override void OnStart()
        {
            ResolveInterfaces();

            log.Trace("Lifecycle OnStart");
            base.OnStart();

            messenger.Publish(new LifecycleMessage(this, LifecycleMessage.ReasonCode.Start));
        }

        protected override void OnSleep()
        {
            ResolveInterfaces();

            log.Trace("Lifecycle OnSleep");
            base.OnSleep();

            messenger.Publish(new LifecycleMessage(this, LifecycleMessage.ReasonCode.Sleep));
        }

        protected override void OnResume()
        {
            ResolveInterfaces();

            log.Trace("Lifecycle OnResume");
            base.OnResume();

            messenger.Publish(new LifecycleMessage(this, LifecycleMessage.ReasonCode.Resume));
        }
    }
}
