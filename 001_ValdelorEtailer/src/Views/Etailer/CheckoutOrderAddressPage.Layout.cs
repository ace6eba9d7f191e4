using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Views.Partial;
using Plugin.InputKit;
using Plugin.Multilingual;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class CheckoutOrderAddressPage : ContentPage
    {
        Grid MainContainer;
        ImageButton btnAddNewDeliveryAddress;
        Grid grdAsBillingAddress;
        CheckBox chkAsBillingAddress;
        StackLayout AddressesAndFastDeliveryItem;
        PancakeView FastDeliveryContainer;
        Grid FastDeliveryGrid;
        Grid addrGrid;
        Label FastDeliveryDescriptionTextView;
        PancakeView pcDeliveryAddress;
        StackLayout DeliveryAddressList;
        Grid grdBillingAddress;
        StackLayout InvoiceAddressList;
        ActivityIndicator indicator;

#if LEFT_OUT // another app's state and constructor; the main file's builds
        CartModel CartMod;
        BillingAddressesResultModel billingAddresses;
        /// <summary>
        /// The page builds its whole layout in code, and bindings such as Addresses and
        /// FastDelivery resolve against the BindingContext set later.
        /// </summary>
        public CheckoutOrderAddressPage()
        {
            InitializeComponent();
        }
#endif

        private static string Translate(string key)
        {
            // Looks up the text for a key through the same TranslateExtension the markup uses.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T AppResource<T>(string key)
        {
            // A cast of a missing or wrongly typed application resource throws here.
            var value = Application.Current.Resources[key];
            return value is OnPlatform<T> platformValue ? (T)platformValue : (T)value;
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("SelectedToMainColorOrWhiteConverter", new Converters.SelectedToMainColorOrWhiteConverter());
            Resources.Add("SelectedToWhiteOrMainColorConverter", new Converters.SelectedToWhiteOrMainColorConverter());
            Resources.Add("StringNullOrEmptyBoolConverter", new Converters.StringNullOrEmptyBoolConverter());
            Resources.Add("StringBoldConverter", new Converters.StringBoldConverter());
            Resources.Add("FontSizeConverter", new Converters.FontSizeConverter());

            MainContainer = new Grid();
            MainContainer.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainBgColor");
            MainContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) });
            MainContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            var content = new StackLayout { Margin = new Thickness(10, 0, 10, 10) };

            content.Children.Add(new SteppedProgressBar
            {
                AmountOfStep = 4,
                CompletedStep = 0,
                StepTitles = Services.Constants.StepTitles,
                CompletedStepColor = Services.Constants.ProgressColor,
                IncompletedStepColor = Color.Gainsboro
            });

            var deliveryHeader = new Grid { HeightRequest = 40 };
            deliveryHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            deliveryHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            var deliveryTitle = new Label
            {
                FontFamily = AppResource<string>("CustomRegular"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("DeliveryAddress"),
                TextColor = AppResource<Color>("DarkFontColor")
            };
            deliveryHeader.Children.Add(deliveryTitle, 0, 0);
            btnAddNewDeliveryAddress = new ImageButton
            {
                Margin = new Thickness(0),
                Padding = new Thickness(5),
                CornerRadius = 5,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "add_green"
            };
            btnAddNewDeliveryAddress.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainBgColor");
            btnAddNewDeliveryAddress.Clicked += btnDeliveryAddAddress_Clicked;
            deliveryHeader.Children.Add(btnAddNewDeliveryAddress, 1, 0);
            content.Children.Add(deliveryHeader);

            grdAsBillingAddress = new Grid
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start
            };
            grdAsBillingAddress.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grdAsBillingAddress.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });
            chkAsBillingAddress = new CheckBox { IsChecked = true };
            chkAsBillingAddress.PropertyChanged += chckChanged;
            chkAsBillingAddress.Color = Color.Green;
            grdAsBillingAddress.Children.Add(chkAsBillingAddress, 0, 0);
            var sameAddressLabel = new Label
            {
                HeightRequest = 40,
                Text = Translate("UseSameAddress"),
                FontSize = 14,
                TextColor = AppResource<Color>("DarkFontColor"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            sameAddressLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            grdAsBillingAddress.Children.Add(sameAddressLabel, 1, 0);
            content.Children.Add(grdAsBillingAddress);

            AddressesAndFastDeliveryItem = new StackLayout();

            FastDeliveryContainer = new PancakeView
            {
                Margin = new Thickness(1),
                Padding = new Thickness(10),
                CornerRadius = 10,
                BackgroundColor = Color.White,
                Border = new Border { Thickness = 2 }
            };
            FastDeliveryContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("FastDelivery") { FallbackValue = "false", TargetNullValue = "false" });
            var fastDeliveryTap = new TapGestureRecognizer();
            fastDeliveryTap.Tapped += FastDeliveryTapGestureRecognizer_tapped;
            fastDeliveryTap.SetBinding(BindableObject.BindingContextProperty, ".");
            FastDeliveryContainer.GestureRecognizers.Add(fastDeliveryTap);

            FastDeliveryGrid = new Grid { Margin = new Thickness(0, 0, 0, 5) };
            FastDeliveryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            FastDeliveryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var fastDeliveryCheck = new CheckBox { Color = AppResource<Color>("MainColor") };
            fastDeliveryCheck.SetBinding(CheckBox.IsCheckedProperty, "IsFastDeliverSelected", BindingMode.OneWay);
            FastDeliveryGrid.Children.Add(fastDeliveryCheck, 0, 0);
            FastDeliveryGrid.Children.Add(new StackLayout(), 0, 0);

            addrGrid = new Grid();
            addrGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            addrGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var fastDeliveryTitle = new Label
            {
                Text = Translate("FastDeliveryDesc"),
                FontSize = 14,
                TextColor = AppResource<Color>("MainColor"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            fastDeliveryTitle.SetDynamicResource(Label.FontFamilyProperty, "CustomBold");
            addrGrid.Children.Add(fastDeliveryTitle, 0, 0);
            FastDeliveryDescriptionTextView = new Label
            {
                TextColor = AppResource<Color>("DarkFontColor"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            FastDeliveryDescriptionTextView.SetBinding(Label.TextProperty, "FastDeliveryDescription");
            FastDeliveryDescriptionTextView.SetBinding(Label.FontSizeProperty, new Binding("DistrictName", converter: (IValueConverter)Resources["FontSizeConverter"]));
            addrGrid.Children.Add(FastDeliveryDescriptionTextView, 0, 1);
            FastDeliveryGrid.Children.Add(addrGrid, 1, 0);

            FastDeliveryContainer.Content = FastDeliveryGrid;
            AddressesAndFastDeliveryItem.Children.Add(FastDeliveryContainer);

            pcDeliveryAddress = new PancakeView
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(5, 10, 5, 10),
                CornerRadius = 10,
                Shadow = new DropShadow { Color = Color.LightGray }
            };
            pcDeliveryAddress.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightColor");
            DeliveryAddressList = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            DeliveryAddressList.SetBinding(BindableLayout.ItemsSourceProperty, "Addresses");
            BindableLayout.SetItemTemplate(DeliveryAddressList, new DataTemplate(LoadDeliveryAddressTemplate));
            pcDeliveryAddress.Content = DeliveryAddressList;
            AddressesAndFastDeliveryItem.Children.Add(pcDeliveryAddress);
            content.Children.Add(AddressesAndFastDeliveryItem);

            grdBillingAddress = new Grid { IsVisible = false, VerticalOptions = LayoutOptions.StartAndExpand };
            grdBillingAddress.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdBillingAddress.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdBillingAddress.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var invoiceHeader = new Grid
            {
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            invoiceHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            invoiceHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            var invoiceTitle = new Label
            {
                FontFamily = AppResource<string>("CustomRegular"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("InvoiceAddress"),
                TextColor = AppResource<Color>("DarkFontColor")
            };
            invoiceHeader.Children.Add(invoiceTitle, 0, 0);
            var btnAddNewInvoiceAddress = new ImageButton
            {
                Margin = new Thickness(0),
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                CornerRadius = 5,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "add_green"
            };
            btnAddNewInvoiceAddress.Clicked += btnInvoiceAddAddress_Clicked;
            invoiceHeader.Children.Add(btnAddNewInvoiceAddress, 1, 0);
            grdBillingAddress.Children.Add(invoiceHeader, 0, 0);

            var pcInvoiceAddress = new PancakeView
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(5, 10, 5, 10),
                CornerRadius = 10,
                Shadow = new DropShadow { Color = Color.LightGray }
            };
            pcInvoiceAddress.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightColor");
            InvoiceAddressList = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            InvoiceAddressList.SetBinding(BindableLayout.ItemsSourceProperty, "Addresses");
            BindableLayout.SetItemTemplate(InvoiceAddressList, CreateInvoiceAddressItemTemplate());
            pcInvoiceAddress.Content = InvoiceAddressList;
            grdBillingAddress.Children.Add(pcInvoiceAddress, 0, 1);
            content.Children.Add(grdBillingAddress);

            indicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25
            };
            indicator.SetDynamicResource(ActivityIndicator.ColorProperty, "IndicatorBackgroundColor");
            content.Children.Add(indicator);

            MainContainer.Children.Add(new ScrollView { Content = content }, 0, 0);

            var footer = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 5),
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 45
            };
            var btnContinue = new Button
            {
                BackgroundColor = AppResource<Color>("ButtonColor"),
                CornerRadius = 5,
                FontFamily = AppResource<string>("CustomSemiBold"),
                FontSize = 15,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Translate("Continue"),
                TextColor = AppResource<Color>("ButtonTextColor")
            };
            btnContinue.Clicked += btnContinue_Clicked;
            footer.Children.Add(btnContinue);
            MainContainer.Children.Add(footer, 0, 1);

            Content = MainContainer;
        }

#if LEFT_OUT // another app's handlers; the main file's build
        /// <summary>
        /// Asks the service for the current user's balance, keyed by App._guid.
        /// </summary>
        private async Task<double> getUserBalance()
        {
            CartActionResult result = new CartActionResult();
            IEtailerService _service = DependencyService.Get<IEtailerService>();
            result = await _service.getUserBalanceAsync(App._guid);
            // A null or failed result gives a balance of 0, so a caller cannot tell a failure from
            // an empty balance.
            if (result != null && result.IsSuccess)
            {
                // The balance is the sum of the two result fields, for example 120.5 + 30 = 150.5.
                double bakiyem = Convert.ToDouble(result.Data.GECMIS + result.Data.ACIK);

                return bakiyem;
            }
            else
                return 0;
        }

        /// <summary>
        /// The false argument opens the popup for a delivery address, and the invoice button passes
        /// true.
        /// </summary>
        async void btnDeliveryAddAddress_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopupPages.AddNewAddress(false));
        }

        async void btnInvoiceAddAddress_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopupPages.AddNewAddress(true));
        }

        async void chckChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for every property of the checkbox, so everything except an
            // IsChecked change is ignored here.
            if (e.PropertyName != CheckBox.IsCheckedProperty.PropertyName)
                return;
            indicator.IsRunning = true;
            CheckBox cb = (CheckBox)sender;
            CheckoutOrderModel pageData = ((CheckoutOrderModel)this.BindingContext);
            // UseSameAddress is held as a string code: "1" when the box is ticked and "2" when it
            // is not, and it is sent as that code to GetCheckoutOrder.
            pageData.UseSameAddress = (cb.IsChecked ? "1" : "2");
            // When the same address is used, the whole invoice section (header, add button and
            // list) is hidden.
            if (((CheckoutOrderModel)this.BindingContext).UseSameAddress == "1")
                grdBillingAddress.IsVisible = false;
            else
                grdBillingAddress.IsVisible = true;

            IEtailerService _service = DependencyService.Get<IEtailerService>();
            var checkoutOrderResponse = new CheckoutOrderModel();
            var response = await _service.GetCheckoutOrder(App._guid, ((CheckoutOrderModel)this.BindingContext).UseSameAddress, Settings.SelectedCardId);
            indicator.IsRunning = false;

            if (response != null && response.IsSuccess)
            {
                checkoutOrderResponse = response.Data;
                this.BindingContext = checkoutOrderResponse;
            }

            ((CheckoutOrderModel)this.BindingContext).Addresses[((CheckoutOrderModel)this.BindingContext).DeliveryAddressSelectedIndex].IsSeleceted = true;
            ((CheckoutOrderModel)this.BindingContext).Addresses[((CheckoutOrderModel)this.BindingContext).InvoiceAddressSelectedIndex].IsSeleceted = true;
            indicator.IsRunning = false;
        }

        async void FastDeliveryTapGestureRecognizer_tapped(object sender, EventArgs e)
        {
            indicator.IsRunning = true;
            IEtailerService _service = DependencyService.Get<IEtailerService>();
            var checkoutOrderResponse = new CheckoutOrderModel();
            var response = await _service.GetCheckoutOrder(App._guid, ((CheckoutOrderModel)this.BindingContext).UseSameAddress, Settings.SelectedCardId);
            indicator.IsRunning = false;

            if (response != null && response.IsSuccess)
            {
                checkoutOrderResponse = response.Data;
                this.BindingContext = checkoutOrderResponse;
            }
            indicator.IsRunning = false;
        }
#endif
    }
}
