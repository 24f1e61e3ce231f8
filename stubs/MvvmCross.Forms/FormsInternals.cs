// Stand-in for MvvmCross.Forms (not served here): the stand-in's own logging and UI-thread helpers.
using System;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Logging;

namespace MvvmCross.Forms
{
    internal static class MvxFormsLog
    {
        private static IMvxLog Log
        {
            get
            {
                try
                {
                    var ioc = Mvx.IoCProvider;
                    if (ioc != null && ioc.CanResolve<IMvxLogProvider>())
                    {
                        return ioc.Resolve<IMvxLogProvider>().GetLogFor("MvvmCross.Forms");
                    }
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        public static void Warn(string message)
        {
            var log = Log;
            if (log != null)
            {
                log.Warn(message);
            }
            else
            {
                Console.WriteLine("[Warn] MvvmCross.Forms: " + message);
            }
        }

        public static void Error(string what, Exception exception)
        {
            var log = Log;
            var message = what + ": " + exception;
            if (log != null)
            {
                log.Error(message);
            }
            else
            {
                Console.WriteLine("[Error] MvvmCross.Forms: " + message);
            }
        }
    }

    // The registered UI dispatcher; without one (no setup yet) work runs inline.
    internal static class MvxFormsUiThread
    {
        private static IMvxMainThreadAsyncDispatcher Dispatcher
        {
            get
            {
                var ioc = Mvx.IoCProvider;
                return ioc != null && ioc.CanResolve<IMvxMainThreadAsyncDispatcher>()
                    ? ioc.Resolve<IMvxMainThreadAsyncDispatcher>()
                    : null;
            }
        }

        // Inline when on the UI thread, else posted; a fault is logged, not thrown.
        public static void Run(Action action, string what)
        {
            var dispatcher = Dispatcher;
            if (dispatcher == null || dispatcher.IsOnMainThread)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    MvxFormsLog.Error(what, e);
                }
                return;
            }
            dispatcher.ExecuteOnMainThreadAsync(action).ContinueWith(
                t => MvxFormsLog.Error(what, t.Exception.GetBaseException()),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        // Runs an async function on the UI thread (inline when already there) and returns its task.
        public static Task<T> RunAsync<T>(Func<Task<T>> function)
        {
            var dispatcher = Dispatcher;
            if (dispatcher == null || dispatcher.IsOnMainThread)
            {
                try
                {
                    return function();
                }
                catch (Exception e)
                {
                    return Task.FromException<T>(e);
                }
            }
            var completion = new TaskCompletionSource<T>();
            dispatcher.ExecuteOnMainThreadAsync(() =>
            {
                function().ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        completion.TrySetException(t.Exception.InnerExceptions);
                    }
                    else if (t.IsCanceled)
                    {
                        completion.TrySetCanceled();
                    }
                    else
                    {
                        completion.TrySetResult(t.Result);
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
            }).ContinueWith(t => completion.TrySetException(t.Exception.InnerExceptions), TaskContinuationOptions.OnlyOnFaulted);
            return completion.Task;
        }
    }
}
