// Stand-in for MvvmCross (not served here): the static Mvx entry point, MvvmCross.Base (UI-thread dispatcher,
// MvxValueEventArgs) and MvvmCross.Exceptions. Written from the app's callers only.
using System;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Logging;
using Xamarin.Forms;

// The Forms side of the stand-in uses the internal helpers (UI-thread dispatch, value conversion, internal log).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MvvmCross.Forms")]

namespace MvvmCross
{
    public static class Mvx
    {
        private static IMvxIoCProvider ioCProvider = new MvxIoCContainer();

        // A container exists from the start (models and services resolve in their constructors);
        // a setup may replace it.
        public static IMvxIoCProvider IoCProvider
        {
            get { return ioCProvider; }
            set { ioCProvider = value; }
        }
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message)
            : base(message)
        {
        }

        public MvxException(string format, params object[] args)
            : base(args == null || args.Length == 0 ? format : string.Format(format, args))
        {
        }
    }
}

namespace MvvmCross.Base
{
    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    public interface IMvxMainThreadAsyncDispatcher
    {
        bool IsOnMainThread { get; }
        Task ExecuteOnMainThreadAsync(Action action);
    }

    // Over Xamarin.Forms Device: inline when already on the UI thread (or when no platform services are set,
    // i.e. there is no UI thread at all), else posted with BeginInvokeOnMainThread; the task completes
    // (or faults) when the action has run.
    public class MvxMainThreadAsyncDispatcher : IMvxMainThreadAsyncDispatcher
    {
        public bool IsOnMainThread
        {
            get
            {
                try
                {
                    return !Device.IsInvokeRequired;
                }
                catch (InvalidOperationException)
                {
                    // No platform services set (Forms.Init not called): there is no UI thread to go to.
                    return true;
                }
            }
        }

        public Task ExecuteOnMainThreadAsync(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (IsOnMainThread)
            {
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }

            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    completion.TrySetResult(null);
                }
                catch (Exception e)
                {
                    completion.TrySetException(e);
                }
            });
            return completion.Task;
        }
    }

    // The dispatcher the stand-in uses: the one registered in the container, else one over Device.
    internal static class MvxMainThread
    {
        private static readonly IMvxMainThreadAsyncDispatcher fallback = new MvxMainThreadAsyncDispatcher();

        public static IMvxMainThreadAsyncDispatcher Dispatcher
        {
            get
            {
                var ioc = Mvx.IoCProvider;
                if (ioc != null && ioc.CanResolve<IMvxMainThreadAsyncDispatcher>())
                {
                    return ioc.Resolve<IMvxMainThreadAsyncDispatcher>();
                }
                return fallback;
            }
        }

        // Runs the action on the UI thread; a fault is logged, never thrown at the caller.
        public static Task Run(Action action, string what)
        {
            Task task;
            try
            {
                task = Dispatcher.ExecuteOnMainThreadAsync(action);
            }
            catch (Exception e)
            {
                task = Task.FromException(e);
            }
            if (task.IsCompleted)
            {
                if (task.IsFaulted)
                {
                    MvxInternalLog.Error(what, task.Exception.GetBaseException());
                }
                return Task.CompletedTask;
            }
            return task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    MvxInternalLog.Error(what, t.Exception.GetBaseException());
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        // Runs an async function on the UI thread and returns its result.
        public static async Task<T> RunAsync<T>(Func<Task<T>> function)
        {
            Task<T> inner = null;
            await Dispatcher.ExecuteOnMainThreadAsync(() => inner = function()).ConfigureAwait(false);
            return inner == null ? default(T) : await inner.ConfigureAwait(false);
        }

        // Invokes each handler of a multicast delegate, logging (not throwing) a handler's exception.
        public static void InvokeEach(Delegate handlers, object sender, object args, string what)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (var handler in handlers.GetInvocationList())
            {
                try
                {
                    handler.DynamicInvoke(sender, args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    MvxInternalLog.Error(what, e.InnerException ?? e);
                }
            }
        }
    }
}
