/*
 * Observable collection of option view models for one product variant, with the variant's name,
 * prompt text, minimum and maximum selections, pricing method and whether options take quantities.
 */
using System.Collections.ObjectModel;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Models
{
    public class ProductVariantGroupModel : ObservableCollection<ProductOptionListViewModel>
    {
        public string Name { get; set; }
        public string ChooseText { get; set; }
        public int SelectionMin { get; set; }
        public int SelectionMax { get; set; }
        public int PricingMethod { get; set; }
        public bool OptionQuantities { get; set; }
    }
}
