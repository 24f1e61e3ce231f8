// Stand-in for MvvmCross.Forms (not served here): MvvmCross.Forms.Views, the Mvx pages and list view.
// Setting ViewModel sets the Xamarin.Forms BindingContext (children and Bi.nd follow), then calls ViewCreated();
// OnAppearing -> ViewAppearing, ViewAppeared; OnDisappearing -> ViewDisappearing, ViewDisappeared, ViewDestroy(true).
using System.Windows.Input;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    public interface IMvxElement : IMvxView, IMvxBindingContextOwner
    {
    }

    public interface IMvxPage : IMvxElement
    {
    }

    public interface IMvxPage<TViewModel> : IMvxPage where TViewModel : class, IMvxViewModel
    {
        new TViewModel ViewModel { get; set; }
    }

    // The shared page behaviour of MvxContentPage and MvxTabbedPage.
    internal static class MvxPageLifecycle
    {
        public static void SetViewModel(Page page, IMvxViewModel viewModel)
        {
            page.BindingContext = viewModel;
            viewModel?.ViewCreated();
        }

        public static void Appearing(IMvxViewModel viewModel)
        {
            viewModel?.ViewAppearing();
            viewModel?.ViewAppeared();
        }

        public static void Disappearing(IMvxViewModel viewModel)
        {
            viewModel?.ViewDisappearing();
            viewModel?.ViewDisappeared();
            viewModel?.ViewDestroy(true);
        }
    }

    public class MvxContentPage : ContentPage, IMvxPage
    {
        private IMvxBindingContext mvxBindingContext;

        public object DataContext
        {
            get { return BindingContext; }
            set { BindingContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return BindingContext as IMvxViewModel; }
            // This stub has no virtual OnViewModelSet for pages to override, so a subclass cannot
            // run code between setting the BindingContext and ViewCreated; in MvvmCross the page
            // calls ViewCreated from that overridable method.
            set { MvxPageLifecycle.SetViewModel(this, value); }
        }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get { return mvxBindingContext ?? (mvxBindingContext = new MvxBindingContext { DataContext = BindingContext }); }
            set { mvxBindingContext = value; }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (mvxBindingContext != null)
            {
                mvxBindingContext.DataContext = BindingContext;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MvxPageLifecycle.Appearing(ViewModel);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MvxPageLifecycle.Disappearing(ViewModel);
        }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage, IMvxPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get { return BindingContext as TViewModel; }
            set { base.ViewModel = value; }
        }
    }

    public class MvxTabbedPage : TabbedPage, IMvxPage
    {
        private IMvxBindingContext mvxBindingContext;

        public object DataContext
        {
            get { return BindingContext; }
            set { BindingContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return BindingContext as IMvxViewModel; }
            set { MvxPageLifecycle.SetViewModel(this, value); }
        }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get { return mvxBindingContext ?? (mvxBindingContext = new MvxBindingContext { DataContext = BindingContext }); }
            set { mvxBindingContext = value; }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (mvxBindingContext != null)
            {
                mvxBindingContext.DataContext = BindingContext;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MvxPageLifecycle.Appearing(ViewModel);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MvxPageLifecycle.Disappearing(ViewModel);
        }
    }

    public class MvxTabbedPage<TViewModel> : MvxTabbedPage, IMvxPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get { return BindingContext as TViewModel; }
            set { base.ViewModel = value; }
        }
    }

    // A ListView whose ItemClick command is executed with the tapped item.
    public class MvxListView : ListView
    {
        public static readonly BindableProperty ItemClickProperty =
            BindableProperty.Create(nameof(ItemClick), typeof(ICommand), typeof(MvxListView), null);

        public MvxListView()
            : this(ListViewCachingStrategy.RetainElement)
        {
        }

        public MvxListView(ListViewCachingStrategy cachingStrategy)
            : base(cachingStrategy)
        {
            ItemTapped += OnItemTapped;
        }

        public ICommand ItemClick
        {
            get { return (ICommand)GetValue(ItemClickProperty); }
            set { SetValue(ItemClickProperty, value); }
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var command = ItemClick;
            if (command != null && command.CanExecute(e.Item))
            {
                command.Execute(e.Item);
            }
        }
    }
}
