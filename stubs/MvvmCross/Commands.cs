// Stand-in for MvvmCross (not served here): MvvmCross.Commands (typed command with parameter conversion,
// async commands that do not re-enter while running).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;
using MvvmCross.Logging;

namespace MvvmCross.Commands
{
    public interface IMvxCommand<T> : ICommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    public class MvxCommand<T> : IMvxCommand<T>
    {
        private readonly Action<T> execute;

        public MvxCommand(Action<T> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Always true, as is the typed CanExecute below, because this stub's constructor takes no
        /// canExecute function; MvvmCross's MvxCommand&lt;T&gt; also accepts one and asks it here.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public bool CanExecute(T parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(MvxParameterConverter.Convert<T>(parameter));
        }

        public void Execute(T parameter)
        {
            execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            MvxMainThread.Run(() => MvxMainThread.InvokeEach(CanExecuteChanged, this, EventArgs.Empty, "CanExecuteChanged handler failed"),
                "CanExecuteChanged");
        }
    }

    // While the work runs, CanExecute is false and another Execute is ignored; CanExecuteChanged is raised (on
    // the UI thread) when it starts and when it ends. ICommand.Execute does not wait; its fault is logged.
    public abstract class MvxAsyncCommandBase : ICommand
    {
        private int running;

        public event EventHandler CanExecuteChanged;

        public bool IsRunning => Volatile.Read(ref running) != 0;

        public bool CanExecute(object parameter)
        {
            return !IsRunning;
        }

        public void Execute(object parameter)
        {
            var task = RunAsync(parameter);
            task.ContinueWith(t => MvxInternalLog.Error(GetType().Name + " failed", t.Exception.GetBaseException()),
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        public void RaiseCanExecuteChanged()
        {
            MvxMainThread.Run(() => MvxMainThread.InvokeEach(CanExecuteChanged, this, EventArgs.Empty, "CanExecuteChanged handler failed"),
                "CanExecuteChanged");
        }

        protected abstract Task ExecuteCore(object parameter);

        protected async Task RunAsync(object parameter)
        {
            if (Interlocked.CompareExchange(ref running, 1, 0) != 0)
            {
                return;
            }
            try
            {
                RaiseCanExecuteChanged();
                var work = ExecuteCore(parameter);
                if (work != null)
                {
                    await work;
                }
            }
            finally
            {
                Volatile.Write(ref running, 0);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> execute;

        /// <summary>
        /// Only the work function is taken here, so CanExecute depends only on whether the work is
        /// running and two runs never overlap; MvvmCross's MvxAsyncCommand also accepts a
        /// canExecute function and an allowConcurrentExecutions flag.
        /// </summary>
        public MvxAsyncCommand(Func<Task> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Task ExecuteAsync(object parameter = null)
        {
            return RunAsync(parameter);
        }

        protected override Task ExecuteCore(object parameter)
        {
            return execute();
        }
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> execute;

        public MvxAsyncCommand(Func<T, Task> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(T parameter)
        {
            return !IsRunning;
        }

        public void Execute(T parameter)
        {
            Execute((object)parameter);
        }

        public Task ExecuteAsync(T parameter)
        {
            return RunAsync(parameter);
        }

        protected override Task ExecuteCore(object parameter)
        {
            return execute(parameter is T typed ? typed : MvxParameterConverter.Convert<T>(parameter));
        }
    }
}

namespace MvvmCross.Base
{
    // Converts a bound value or command parameter to T: null -> default(T); already T -> as is; enums from
    // names or numbers; strings through the type's TypeConverter; numbers (long -> int, ...) by ChangeType.
    internal static class MvxParameterConverter
    {
        public static T Convert<T>(object value)
        {
            return (T)Convert(value, typeof(T));
        }

        public static object Convert(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
            {
                return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (target.IsEnum)
            {
                if (value is string name)
                {
                    return Enum.Parse(target, name, true);
                }
                return Enum.ToObject(target, System.Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            }
            if (value is string text)
            {
                var converter = TypeDescriptor.GetConverter(target);
                if (converter != null && converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFromInvariantString(text);
                }
            }
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
