using Xamarin.Forms;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// Picks the menu group header: ImageTemplate for a group with an image, NoImageTemplate
    /// otherwise.
    /// </summary>
    public class MenuSubcategoryGroupSelector : DataTemplateSelector
    {
        public DataTemplate ImageTemplate { get; set; }

        public DataTemplate NoImageTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is MenuGroupViewModel group && !string.IsNullOrEmpty(group.Image) ? ImageTemplate : NoImageTemplate;
        }
    }
}
