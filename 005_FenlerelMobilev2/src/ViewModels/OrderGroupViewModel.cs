/*
 * Observable list of orders that carries a Name for its group.
 */
using MvvmCross.ViewModels;
using Fenlerel.Common.DomainClasses.ViewModels;

namespace Fenlerel.Mobile.v2.ViewModels
{
	public class OrderGroupViewModel : MvxObservableCollection<OrderViewModel>
	{
		public string Name { get; set; }
	}
}
