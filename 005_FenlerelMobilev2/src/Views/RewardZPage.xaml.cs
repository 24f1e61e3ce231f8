/*
 * A MvvmCross Forms page shown as a tab of a tabbed page, with its navigation bar hidden.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Fenlerel.Mobile.v2.Views
{
	[MvxTabbedPagePresentation(TabbedPosition.Tab)]
	public partial class RewardZPage : MvxContentPage
	{
		public RewardZPage()
		{
			InitializeComponent();
		    // This only has an effect when a NavigationPage hosts the page.
		    NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
