using Valdelor.Etailer.Converters;
using Valdelor.Etailer.CustomControl;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Resources;
using Valdelor.Etailer.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class ContactFormPage : ContentPage
    {
        AbsoluteLayout MainContiner;
        Label CustomerContactPhone;
        PancakeView CustomerContactPhoneContainer;
        CollectionView list_zoneInfo;
        ActivityIndicator indicator;
        ContentView ZoneDetailPopUpView;
        Label ZoneNameInPopUp;
        Xamarin.Forms.Maps.Map map;

#if LEFT_OUT // another app's constructor; the main file's builds
        public ContactFormPage()
        {
            InitializeComponent();
        }
#endif
        /// <summary>
        /// Visibility and enabled state always follow the same flag.
        /// </summary>
        public void UpdateLoading(bool IsLoading)
        {

            indicator.IsVisible = IsLoading;
            indicator.IsEnabled = IsLoading;
            indicator.IsRunning = IsLoading;
        }

#if LEFT_OUT // another app's handlers; the main file's build
        public ContactFormViewModel viewModel { get { return BindingContext as ContactFormViewModel; } }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri(viewModel.CustomerUrl));
        }

        private void PhoneTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            PhoneDialer.Open(viewModel.CustomerContactPhone);
        }

        /// <summary>
        /// Selection handler for the zone list: shows the popup with the map centred on the chosen
        /// store, about 0.9 miles across the radius. An empty selection returns without touching
        /// the popup.
        /// </summary>
        private void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection.Count == 0)
            {
                return;
            }
            ZoneInfo selectedItem = e.CurrentSelection[0] as ZoneInfo;
            ZoneNameInPopUp.Text = selectedItem.Name;
            ZoneDetailPopUpView.IsVisible = true;
            // The map stays hidden while its region moves and the pin is added, and is shown again
            // only after both steps.
            map.IsVisible = false;
            map.MoveToRegion(
                Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(
                    new Xamarin.Forms.Maps.Position(selectedItem.Latitude, selectedItem.Longitude),
                    Xamarin.Forms.Maps.Distance.FromMiles(0.9)
                )
            );
            // Pins pile up across selections and are removed only in ClosePopup_Clicked, so
            // closing the popup is what keeps one pin per store.
            map.Pins.Add(
                new Xamarin.Forms.Maps.Pin
                {
                    Address = selectedItem.Address,
                    Label = selectedItem.Name,
                    Position = new Xamarin.Forms.Maps.Position(selectedItem.Latitude, selectedItem.Longitude),
                    Type = Xamarin.Forms.Maps.PinType.Place
                }
            );
            map.IsVisible = true;
        }

        private void ClosePopup_Clicked(object sender, EventArgs e)
        {
            ZoneDetailPopUpView.IsVisible = false;
            // Clearing here keeps the next store's map from showing this store's pin.
            map.Pins.Clear();
        }
#endif

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "StringNullOrEmptyBoolConverter", new StringNullOrEmptyBoolConverter() },
                { "LocationLatitudeToBoolConvert", new LocationLatitudeToBoolConvert() }
            };

            Color mainColor = (Color)Application.Current.Resources["MainColor"];
            string semiBoldFont = (OnPlatform<string>)Application.Current.Resources["CustomSemiBold"];

            MainContiner = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            MainContiner.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainBgColor");

            StackLayout contentLayout = new StackLayout { Margin = new Thickness(5) };
            contentLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainBgColor");
            AbsoluteLayout.SetLayoutFlags(contentLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(contentLayout, new Rectangle(0, 0, 1, 1));

            // Email customer service card
            TapGestureRecognizer emailTap = new TapGestureRecognizer();
            emailTap.Tapped += TapGestureRecognizer_Tapped;
            StackLayout emailRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };
            emailRow.GestureRecognizers.Add(emailTap);
            emailRow.Children.Add(new StackLayout
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { CreateIcon("edit_pencil", 45) }
            });
            emailRow.Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Label
                    {
                        FontFamily = semiBoldFont,
                        FontSize = 15,
                        Text = Translate("SendEmailToCustomerService"),
                        TextColor = Color.White
                    }
                }
            });
            emailRow.Children.Add(CreateIcon("arrow_right", 35));

            PancakeView emailCard = new PancakeView
            {
                Margin = new Thickness(5, 10, 5, 0),
                Padding = new Thickness(10),
                BackgroundColor = mainColor,
                ClassId = "AnyUser",
                Content = emailRow
            };
            contentLayout.Children.Add(emailCard);

            // Customer hotline card
            CustomerContactPhone = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = semiBoldFont,
                FontSize = 20,
                TextColor = mainColor
            };

            TapGestureRecognizer phoneTap = new TapGestureRecognizer();
            phoneTap.Tapped += PhoneTapGestureRecognizer_Tapped;
            StackLayout phoneLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                HeightRequest = 35,
                                FontSize = 12,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Text = Translate("CustomerHotlineTitle")
                            }
                        }
                    },
                    new StackLayout
                    {
                        Children = { CustomerContactPhone }
                    }
                }
            };
            phoneLayout.GestureRecognizers.Add(phoneTap);

            CustomerContactPhoneContainer = new PancakeView
            {
                Margin = new Thickness(5, 5, 5, 10),
                Padding = new Thickness(10),
                Border = new Border { Color = mainColor, Thickness = 2 },
                CornerRadius = new CornerRadius(5),
                BackgroundColor = Color.White,
                ClassId = "AnyUser",
                Content = phoneLayout
            };
            contentLayout.Children.Add(CustomerContactPhoneContainer);

            // Store contact info
            Label storeInfoTitle = new Label
            {
                Padding = new Thickness(5, 5, 5, 0),
                Text = Translate("StoreContactInfo"),
                HeightRequest = 35,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Start
            };
            storeInfoTitle.SetDynamicResource(Label.FontFamilyProperty, "CustomBold");
            storeInfoTitle.SetDynamicResource(Label.TextColorProperty, "MainColor");

            BoxView separator = new BoxView
            {
                Margin = new Thickness(5, 10, 5, 5),
                HeightRequest = 1
            };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainColor");

            list_zoneInfo = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            list_zoneInfo.SetBinding(ItemsView.ItemsSourceProperty, "Zones");
            list_zoneInfo.SelectionChanged += OnCollectionViewSelectionChanged;

            indicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25
            };
            indicator.SetDynamicResource(ActivityIndicator.ColorProperty, "IndicatorBackgroundColor");

            Grid zoneGrid = new Grid { Margin = new Thickness(5, 5, 5, 10) };
            StackLayout storeInfoLayout = new StackLayout();
            Frame storeInfoFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                CornerRadius = 5,
                HasShadow = false
            };
            storeInfoFrame.SetDynamicResource(Frame.BorderColorProperty, "MainColor");

            DataTemplate zoneItemTemplate = new DataTemplate(LoadContactTemplate);
            list_zoneInfo.ItemTemplate = zoneItemTemplate;

            zoneGrid.Children.Add(list_zoneInfo);
            zoneGrid.Children.Add(indicator);
            storeInfoLayout.Children.Add(storeInfoTitle);
            storeInfoLayout.Children.Add(separator);
            storeInfoLayout.Children.Add(zoneGrid);
            storeInfoFrame.Content = storeInfoLayout;
            contentLayout.Children.Add(storeInfoFrame);
            MainContiner.Children.Add(contentLayout);

            // Zone detail popup
            ZoneDetailPopUpView = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 38),
                Padding = new Thickness(10, 0),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(ZoneDetailPopUpView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ZoneDetailPopUpView, AbsoluteLayoutFlags.All);

            Frame popupHeaderFrame = new Frame
            {
                HeightRequest = 60,
                HasShadow = false,
                Padding = new Thickness(0),
                CornerRadius = 5
            };
            popupHeaderFrame.SetDynamicResource(Frame.BorderColorProperty, "MainColor");

            ZoneNameInPopUp = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Text = "...",
                Padding = new Thickness(10)
            };
            Grid.SetColumn(ZoneNameInPopUp, 0);

            ImageButton closeButton = new ImageButton
            {
                CornerRadius = 10,
                Padding = new Thickness(10),
                Source = "close.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.White
            };
            Grid.SetColumn(closeButton, 1);
            closeButton.Clicked += ClosePopup_Clicked;

            Grid popupHeader = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) }
                }
            };
            popupHeader.Children.Add(ZoneNameInPopUp);
            popupHeader.Children.Add(closeButton);
            popupHeaderFrame.Content = popupHeader;

            Frame mapFrame = new Frame
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = new Thickness(0)
            };
            mapFrame.SetDynamicResource(Frame.BorderColorProperty, "MainColor");

            map = new Xamarin.Forms.Maps.Map { MapType = Xamarin.Forms.Maps.MapType.Hybrid };
            mapFrame.Content = new StackLayout
            {
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { map }
            };

            ZoneDetailPopUpView.Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 25),
                Children = { popupHeaderFrame, mapFrame }
            };
            MainContiner.Children.Add(ZoneDetailPopUpView);

            Content = MainContiner;
        }

        private static IconView CreateIcon(string source, double width)
        {
            IconView icon = new IconView
            {
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = width
            };
            icon.SetValue(IconView.ForegroundProperty, Color.White);
            icon.SetValue(IconView.SourceProperty, source);
            return icon;
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with a null service provider, so this works only while
            // TranslateExtension never reads it.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
