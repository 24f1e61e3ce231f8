// Stand-in for Xamarin.Essentials (the served 1.8.1 throws on this platform): MainThread over Xamarin.Forms'
// Device (the host's IPlatformServices). Callers: ExtMvxNavigationViewModel.cs, HomeViewModel.cs,
// TerminalViewModel.cs.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => !Device.IsInvokeRequired;

        /// <summary>
        /// Runs the action now when on the main thread, else queues it there.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Device.BeginInvokeOnMainThread(action);
            }
        }

        /// <summary>
        /// Runs the action on the main thread; the task ends when it has run, faulted if it threw.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (IsMainThread)
            {
                action();
                return Task.CompletedTask;
            }

            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    completion.SetResult(true);
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
            });
            return completion.Task;
        }
    }
}
