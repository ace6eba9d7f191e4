using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    public class CategoriesDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GridTemplate { get; set; }

        public DataTemplate ListTemplate { get; set; }

        /// <summary>
        /// Zalmera lists the categories one to a row, every other retailer shows the grid.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zalmera ? ListTemplate : GridTemplate;
        }
    }
}
