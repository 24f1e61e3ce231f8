// Stand-in for MvvmCross (not served here): MvvmCross.ViewModels (notifying base, view model lifecycle,
// application and app start, MvxNotifyTask, MvxObservableCollection, interactions, bundles, requests).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void Start();
        void Prepare();
        Task Initialize();
        MvxNotifyTask InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    // PropertyChanged is raised on the UI thread (inline when already there); a handler's exception is logged.
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected MvxNotifyPropertyChanged()
        {
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            return RaisePropertyChanged(MemberName(property));
        }

        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            return RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
        }

        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            // This stub sends every raise to the UI thread. In MvvmCross that depends on
            // ShouldAlwaysRaiseInpcOnUserInterfaceThread, which can be turned off per instance.
            return MvxMainThread.Run(
                () => MvxMainThread.InvokeEach(PropertyChanged, this, changedArgs,
                    "PropertyChanged handler for " + GetType().Name + "." + changedArgs.PropertyName + " failed"),
                "PropertyChanged");
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private static string MemberName<T>(Expression<Func<T>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }
            var body = property.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }
            throw new ArgumentException("The expression must name a property, as in () => Name", nameof(property));
        }
    }

    /// <summary>
    /// This stub has no MvxViewModel&lt;TParameter, TResult&gt; base class. A view model that
    /// returns a result must therefore cancel its own CloseCompletionSource in ViewDestroy, which
    /// MvvmCross's base class does when the view is finishing.
    /// </summary>
    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        protected MvxViewModel()
        {
        }

        public MvxNotifyTask InitializeTask { get; set; }

        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }

        public virtual void Start()
        {
        }

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize()
        {
            return Task.CompletedTask;
        }
    }

    public abstract class MvxNavigationViewModel : MvxViewModel
    {
        private IMvxLog log;

        protected MvxNavigationViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService)
        {
            LogProvider = logProvider;
            NavigationService = navigationService;
        }

        protected virtual IMvxNavigationService NavigationService { get; }

        protected virtual IMvxLogProvider LogProvider { get; }

        // Built once, for the concrete view model type.
        protected virtual IMvxLog Log
        {
            get
            {
                if (log == null)
                {
                    Interlocked.CompareExchange(ref log, LogProvider.GetLogFor(GetType()), null);
                }
                return log;
            }
        }
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
    }

    // Navigates to TViewModel on the first StartAsync; later calls return the same task.
    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        private readonly object gate = new object();
        private Task started;

        /// <summary>
        /// This stub ignores hint. MvvmCross's app start passes it to the application's startup
        /// before the first navigation.
        /// </summary>
        public Task StartAsync(object hint = null)
        {
            lock (gate)
            {
                if (started == null)
                {
                    started = Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
                }
                return started;
            }
        }
    }

    public class MvxApplication
    {
        public virtual void Initialize()
        {
        }

        public virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
        }

        // The application assembly's concrete classes with a public constructor.
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.CreatableTypes();
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }
    }

    // Fire and forget: the work starts at once; a fault goes to onException (else is dropped) and never
    // escapes. Task is the work itself, so an awaiter of Task still sees its outcome.
    public sealed class MvxNotifyTask
    {
        private MvxNotifyTask(Task task)
        {
            Task = task;
        }

        /// <summary>
        /// Task is the only member of this stub's type. MvvmCross's MvxNotifyTask also implements
        /// INotifyPropertyChanged, with status properties such as IsCompleted, IsFaulted and
        /// ErrorMessage that change when the task ends.
        /// </summary>
        public Task Task { get; private set; }

        public static MvxNotifyTask Create(Task task, Action<Exception> onException = null)
        {
            var notifyTask = new MvxNotifyTask(task ?? Task.CompletedTask);
            notifyTask.Watch(onException);
            return notifyTask;
        }

        public static MvxNotifyTask Create(Func<Task> asyncAction, Action<Exception> onException = null)
        {
            if (asyncAction == null)
            {
                throw new ArgumentNullException(nameof(asyncAction));
            }
            Task task;
            try
            {
                task = asyncAction();
            }
            catch (Exception e)
            {
                task = Task.FromException(e);
            }
            return Create(task, onException);
        }

        private async void Watch(Action<Exception> onException)
        {
            try
            {
                await Task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                if (onException == null)
                {
                    return;
                }
                try
                {
                    onException(e);
                }
                catch (Exception handlerException)
                {
                    MvxInternalLog.Error("MvxNotifyTask exception handler failed", handlerException);
                }
            }
        }
    }

    // Events on the UI thread (inline when already there). AddRange raises one Add; ReplaceWith and
    // ReplaceRange raise one Reset.
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>
        /// MvvmCross's collection also offers RemoveRange and SuppressEvents, which this stub
        /// lacks.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }
            var added = items.ToList();
            if (added.Count == 0)
            {
                return;
            }
            CheckReentrancy();
            var startIndex = Count;
            foreach (var item in added)
            {
                Items.Add(item);
            }
            RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex));
        }

        public void ReplaceWith(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }
            var replacement = items.ToList();
            CheckReentrancy();
            Items.Clear();
            foreach (var item in replacement)
            {
                Items.Add(item);
            }
            RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ReplaceRange(IEnumerable<T> items, int firstIndex, int oldSize)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }
            if (firstIndex < 0 || oldSize < 0 || firstIndex + oldSize > Count)
            {
                throw new ArgumentOutOfRangeException(nameof(oldSize));
            }
            var replacement = items.ToList();
            CheckReentrancy();
            for (var i = 0; i < oldSize; i++)
            {
                Items.RemoveAt(firstIndex);
            }
            for (var i = 0; i < replacement.Count; i++)
            {
                Items.Insert(firstIndex + i, replacement[i]);
            }
            RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var dispatcher = MvxMainThread.Dispatcher;
            if (dispatcher.IsOnMainThread)
            {
                base.OnCollectionChanged(e);
            }
            else
            {
                MvxMainThread.Run(() => base.OnCollectionChanged(e), "CollectionChanged");
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var dispatcher = MvxMainThread.Dispatcher;
            if (dispatcher.IsOnMainThread)
            {
                base.OnPropertyChanged(e);
            }
            else
            {
                MvxMainThread.Run(() => base.OnPropertyChanged(e), "PropertyChanged");
            }
        }

        private void RaiseChanged(NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(e);
        }
    }

    public interface IMvxInteraction<T>
    {
        event EventHandler<MvxValueEventArgs<T>> Requested;
    }

    public class MvxInteraction<T> : IMvxInteraction<T>
    {
        public event EventHandler<MvxValueEventArgs<T>> Requested;

        public void Raise(T request)
        {
            Requested?.Invoke(this, new MvxValueEventArgs<T>(request));
        }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; private set; }
    }

    /// <summary>
    /// In this stub a request carries only the view model type. In MvvmCross it also carries
    /// parameter values and presentation values.
    /// </summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; set; }
    }

    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base(viewModelInstance?.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }
}
