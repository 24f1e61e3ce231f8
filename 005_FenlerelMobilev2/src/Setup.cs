using MvvmCross.Forms.Core;
using MvvmCross.Forms.Presenters;
using Fenlerel.Mobile.v2.Presenters;

namespace Fenlerel.Mobile.v2
{
    /// <summary>
    /// Starts MvvmCross for the app, with the app's own page presenter.
    /// </summary>
    public class Setup : MvxFormsSetup<App, FormsApp>
    {
        protected override MvxFormsPagePresenter CreateFormsPagePresenter(IMvxFormsViewPresenter viewPresenter)
        {
            return new CustomFormsPagePresenter(viewPresenter);
        }
    }
}
