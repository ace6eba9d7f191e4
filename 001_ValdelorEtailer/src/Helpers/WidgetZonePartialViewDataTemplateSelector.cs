/*
 * Picks the item template for product collection views. The customer build sets the default, and
 * the recently viewed list overrides it.
 */
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    public class WidgetZonePartialViewDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GridTemplate1 { get; set; }

        public DataTemplate GridTemplate2 { get; set; }

        public DataTemplate GridTemplate3 { get; set; }

        public DataTemplate GridTemplate4 { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var template = GridTemplate1;
            // The container is cast straight to CollectionView, so the selector only fits lists of
            // that type.
            var cv = (CollectionView)container;
            switch (App.AppCustomer)
            {
                case ValdelorMobileEtailerCustomerEnum.FenreVio:
                    template = GridTemplate4;
                    break;
                case ValdelorMobileEtailerCustomerEnum.Zalmera:
                    template = GridTemplate2;
                    break;
            }

            // Recently Viewed
            if (!string.IsNullOrEmpty(cv.ClassId) && cv.ClassId.Equals("RecentlyViewedProductListView"))
            {
                // This override holds in every build. Customers other than the two listed keep
                // GridTemplate1.
                template = GridTemplate3;
            }

            return template;
        }
    }
}
