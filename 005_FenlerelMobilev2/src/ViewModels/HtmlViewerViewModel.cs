using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using Xamarin.Forms;
using System.IO;

namespace Fenlerel.Mobile.v2.ViewModels
{
    /// <summary>
    /// Html holds the manifest resource name relative to the assembly's root namespace, not markup;
    /// Initialize prefixes it with "Fenlerel.Mobile.v2." before loading.
    /// </summary>
    public class HtmlViewerViewModelParams
    {
        public string Html { get; set; }
        public string Title { get; set; }
    }

    public class HtmlViewerViewModel : ExtMvxNavigationViewModel<HtmlViewerViewModelParams>
    {
        HtmlViewerViewModelParams parameter;

        public INC<HtmlWebViewSource> Html = new NC<HtmlWebViewSource>(new HtmlWebViewSource());

        public HtmlViewerViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public override void Prepare(HtmlViewerViewModelParams parameter)
        {
            this.parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            this.Title = this.parameter.Title;

            var ResourcePrefix = "Fenlerel.Mobile.v2." ;
            // The resource name must match exactly, including folder segments joined by dots, e.g.
            // "Pages.Terms.html" becomes "Fenlerel.Mobile.v2.Pages.Terms.html".
            Stream stream = typeof(HtmlViewerViewModel).GetTypeInfo().Assembly.GetManifestResourceStream(ResourcePrefix + this.parameter.Html);
            var text = "";
            
            using (var reader = new StreamReader(stream))
            {
                text = await reader.ReadToEndAsync();
            }

            // The source object is created once and only its Html is replaced, so the binding
            // keeps the same instance.
            Html.Value.Html = text;
        }
    }
}
