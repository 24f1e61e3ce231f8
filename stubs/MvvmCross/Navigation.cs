// Stand-in for MvvmCross (not served here): MvvmCross.Navigation (view-model-first navigation through the
// presenter), MvvmCross.Presenters and MvvmCross.Views.
using System;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Views
{
    public interface IMvxView
    {
        object DataContext { get; set; }
        IMvxViewModel ViewModel { get; set; }
    }
}

namespace MvvmCross.Navigation
{
    /// <summary>
    /// This stub's interface lacks the navigation events (BeforeNavigate, AfterNavigate,
    /// BeforeClose, AfterClose) and the Navigate overloads that take a view model Type, both of
    /// which MvvmCross's navigation service offers.
    /// </summary>
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task<bool> Close(IMvxViewModel viewModel);

        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);
    }

    // Navigate: construct the view model (IoC), Start, Prepare, Prepare(param), start Initialize as
    // InitializeTask, give a result view model a new CloseCompletionSource, show it through the presenter on
    // the UI thread, then await InitializeTask.Task (its fault faults Navigate) and, for a result, the
    // completion source (cancelled or faulted -> default). May be called from any thread.
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxLog log;

        public MvxNavigationService()
            : this(null)
        {
        }

        public MvxNavigationService(IMvxLogProvider logProvider)
        {
            log = logProvider?.GetLogFor<MvxNavigationService>();
        }

        private static IMvxViewPresenter Presenter => Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        /// <summary>
        /// All three Navigate overloads ignore presentationBundle in this stub. MvvmCross copies it
        /// into the request's presentation values for the presenter to read.
        /// </summary>
        public async Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel
        {
            var viewModel = Construct(typeof(TViewModel));
            Initialize(viewModel);
            return await ShowAndInitialize(viewModel).ConfigureAwait(false);
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (TViewModel)Construct(typeof(TViewModel));
            viewModel.Prepare(param);
            Initialize(viewModel);
            return await ShowAndInitialize(viewModel).ConfigureAwait(false);
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = (TViewModel)Construct(typeof(TViewModel));
            viewModel.Prepare(param);
            Initialize(viewModel);
            var closed = viewModel.CloseCompletionSource;
            if (!await ShowAndInitialize(viewModel).ConfigureAwait(false))
            {
                return default(TResult);
            }
            try
            {
                var result = await closed.Task.ConfigureAwait(false);
                return result is TResult typed ? typed : default(TResult);
            }
            catch (Exception)
            {
                return default(TResult);
            }
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            log?.Trace("Close " + viewModel.GetType().Name);
            return MvxMainThread.RunAsync(() => Presenter.Close(viewModel));
        }

        // The completion source is taken off the view model while it closes (so its ViewDestroy(true) cannot
        // cancel it); the result is set when the close succeeded, else the source is put back.
        public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            var completion = viewModel.CloseCompletionSource;
            viewModel.CloseCompletionSource = null;
            bool closed;
            try
            {
                closed = await Close((IMvxViewModel)viewModel).ConfigureAwait(false);
            }
            catch (Exception)
            {
                viewModel.CloseCompletionSource = completion;
                throw;
            }
            if (closed)
            {
                completion?.TrySetResult(result);
            }
            else
            {
                viewModel.CloseCompletionSource = completion;
            }
            return closed;
        }

        private IMvxViewModel Construct(Type viewModelType)
        {
            log?.Trace("Navigate to " + viewModelType.Name);
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
            viewModel.Start();
            viewModel.Prepare();
            return viewModel;
        }

        private static void Initialize(IMvxViewModel viewModel)
        {
            viewModel.InitializeTask = MvxNotifyTask.Create(() => viewModel.Initialize());
            foreach (var resultInterface in viewModel.GetType().GetInterfaces())
            {
                if (resultInterface.IsGenericType && resultInterface.GetGenericTypeDefinition() == typeof(IMvxViewModelResult<>))
                {
                    resultInterface.GetProperty(nameof(IMvxViewModelResult<object>.CloseCompletionSource)).SetValue(viewModel,
                        new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously));
                }
            }
        }

        private static async Task<bool> ShowAndInitialize(IMvxViewModel viewModel)
        {
            var request = new MvxViewModelInstanceRequest(viewModel) { ViewModelType = viewModel.GetType() };
            var shown = await MvxMainThread.RunAsync(() => Presenter.Show(request)).ConfigureAwait(false);
            if (!shown)
            {
                return false;
            }
            await viewModel.InitializeTask.Task.ConfigureAwait(false);
            return true;
        }
    }
}
