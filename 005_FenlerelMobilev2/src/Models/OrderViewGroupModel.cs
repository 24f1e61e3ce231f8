/*
 * Observable collection of orders with a Name, so a set of orders can be shown as one titled
 * group; it can start empty or from an existing sequence.
 */
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses.ViewModels;
using MvvmHelpers;

namespace Fenlerel.Mobile.v2.Models
{
    public class OrderViewGroupModel : ObservableRangeCollection<OrderViewModel>
    {
        public OrderViewGroupModel()
        {
        }

        public OrderViewGroupModel(IEnumerable<OrderViewModel> collection) : base(collection)
        {
        }

        public string Name { get; set; }
    }
}
