/*
 * Loads the home page's widget zones from the web API and fills four StackLayout containers with
 * slider and product views. GetAllWidgets empties the shared AllContents dictionary and then
 * fetches the four zones at once; each fetch stores its zone response under its zone key and
 * builds views from it. ShoppingCartUpdated later walks those stored responses, so it only reaches
 * products from the most recent load. One lazily created instance is reached through GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Views.Partial;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// This is widget helper singleton class
    /// </summary>
    public sealed class HomePageWidgetHelper
    {
        private static HomePageWidgetHelper instance = null;

        static HomePageWidgetHelper()
        {
        }

        /// <summary>
        /// Zone responses keyed by zone name, written by the concurrent fetches and read by
        /// ShoppingCartUpdated.
        /// </summary>
        Dictionary<string, WidgetZoneResponseModel> AllContents = new Dictionary<string, WidgetZoneResponseModel>();

        HomePageWidgetHelper()
        {
        }

        public static HomePageWidgetHelper GetInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new HomePageWidgetHelper();
                }
                return instance;
            }
        }

        internal async void GetAllWidgets(
            ContentPage page,
            ActivityIndicator headerIndicator,
            StackLayout headerWidgetContainer,
            StackLayout topWidgetContainer,
            StackLayout middleWidgetContainer,
            StackLayout bottomWidgetContainer)
        {
            try
            {
                // Emptied first so each zone key is added once per load; Dictionary.Add throws on
                // a key that is already present.
                AllContents.Clear();

                // The four zones load concurrently; an exception from any of them is caught by the
                // empty catch, and views already added stay in their containers.
                await Task.WhenAll(
                    GetWidgetContentAsync(page, headerIndicator, headerWidgetContainer, "mobile_body_start_html_tag_after"),
                    GetWidgetContentAsync(page, headerIndicator, topWidgetContainer, "mobile_home_page_top"),
                    GetWidgetContentAsync(page, headerIndicator, middleWidgetContainer, "mobile_home_page_middle"),
                    GetWidgetContentAsync(page, headerIndicator, bottomWidgetContainer, "mobile_home_page_bottom")
                    );
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whether loading ended normally or by exception, so the header indicator is
                // stopped in both cases.
                Device.BeginInvokeOnMainThread(() => headerIndicator.IsRunning = false);
            }
        }

        /// <summary>
        /// Shows the container and starts the header indicator, awaits the zone's content, then
        /// adds views in ContentList order. On failure with ShowError set, an alert shows the
        /// response message; otherwise a failed zone adds nothing.
        /// </summary>
        private async Task GetWidgetContentAsync(ContentPage page, ActivityIndicator headerIndicator, StackLayout Container, string parameter)
        {
            Container.IsVisible = true;
            Device.BeginInvokeOnMainThread(() => headerIndicator.IsRunning = true);
            TaskResponse response = await WebApiService.GetWidgetContent(parameter);

            if (response.IsSucceed)
            {
                AllContents.Add(parameter, (WidgetZoneResponseModel)response.Data);
                foreach (ContentListModel content in AllContents[parameter].ContentList)
                {
                    // The header zone only ever gets banner sliders; a content in it that holds
                    // products but no sliders adds no view.
                    if (parameter.Equals("mobile_body_start_html_tag_after"))
                    {
                        if (content.Sliders.Count > 0)
                        {
                            SliderBannerPartialView sliderBannerPartialView = new SliderBannerPartialView(content.Sliders);
                            Container.Children.Add(sliderBannerPartialView);
                        }
                    }
                    else
                    {
                        // Other zones prefer sliders: a content with both sliders and products
                        // gets only a SliderPartialView.
                        if (content.Sliders.Count > 0)
                        {
                            SliderPartialView sliderPartialView = new SliderPartialView(content.Sliders);
                            Container.Children.Add(sliderPartialView);
                        }
                        else if (content.Products.Count > 0)
                        {
                            WidgetZonePartialView widgetZonePartialView = new WidgetZonePartialView(content.Products, parameter, content.CarouselId) { WidgetTitle = content.Title };
                            Container.Children.Add(widgetZonePartialView);
                        }
                    }
                }
            }
            else if (response.ShowError)
            {
                await page.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
            Device.BeginInvokeOnMainThread(() => headerIndicator.IsRunning = false);
        }

        /// <summary>
        /// An id of -1, the default, refreshes every product in every stored zone; any other id
        /// refreshes the first product with that id in each content list, so id 42 appearing in
        /// both the top and bottom zones is refreshed in both.
        /// </summary>
        internal void ShoppingCartUpdated(int id = -1)
        {
            if (AllContents != null && AllContents.Count > 0)
            {
                foreach (var item in AllContents)
                {
                    foreach (ContentListModel content in item.Value.ContentList)
                    {
                        if (content.Products.Count > 0)
                        {
                            if (id != -1)
                            {
                                ProductModel product = content.Products.FirstOrDefault(i => i.Id == id);
                                if (product != null)
                                {
                                    product.ShoppingCartUpdated();
                                }
                            }
                            else
                            {
                                foreach (ProductModel product in content.Products)
                                {
                                    product.ShoppingCartUpdated();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
