/*
 * Builds the address page's view tree in code. A title bar holds a delete action that starts
 * hidden. Below it, a customer type chooser, text entries, four location pickers and a save button
 * are stacked in a scroll view, which shares one grid cell with an activity indicator. The
 * identity and tax entries start hidden until OnClickedCustomerType shows them. Fonts, colours and
 * styles come through FindResource, and titles come through Translate.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Views.Partial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class AddCustomerAddressPage : ContentPage
    {
        /// <summary>
        /// These fields are assigned only in InitializeComponent. Handlers such as OnStateChanged
        /// and ShowCounties read them, so the fields are null before that call.
        /// </summary>
        private Label CustomTitle;
        private StackLayout QuickActionsContainer;
        private VerticalCustomEntry DescriptionEntry;
        private Label EntryTitle;
        private StackLayout CustomerTypeContainer;
        private VerticalCustomEntry FirstNameEntry;
        private VerticalCustomEntry LastNameEntry;
        private VerticalCustomEntry CompanyEntry;
        private VerticalCustomEntry IdentityNumberEntry;
        private VerticalCustomEntry TaxNumberEntry;
        private VerticalCustomEntry TaxRoomEntry;
        private VerticalCustomEntry EmailEntry;
        private VerticalCustomEntry PhoneEntry;
        private VerticalCustomEntry MobilePhoneEntry;
        /// <summary>
        /// The country, state (titled "City"), county and district pickers form a cascade: a state
        /// change reloads counties, and a county change reloads districts.
        /// </summary>
        private VerticalCustomPicker CountryEntry;
        private VerticalCustomPicker StateEntry;
        private VerticalCustomPicker CountyEntry;
        private VerticalCustomPicker DistrictEntry;
        private VerticalCustomEntry AddressEntry;
        private VerticalCustomEntry Address2Entry;
        private VerticalCustomEntry PostalCodeEntry;
        private Button btnSaveCustomerAddress;
        private ScrollView MainScrollView;
        /// <summary>
        /// It is added after MainScrollView to the same single-cell grid, so it draws above the
        /// form.
        /// </summary>
        private ActivityIndicator indicator;

        /// <summary>
        /// Builds the page in code; the form starts hidden, so something else must set
        /// MainScrollView visible once loading ends.
        /// </summary>
        private void InitializeComponent()
        {
            var titleView = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            titleView.SetBinding(BindableObject.BindingContextProperty, ".");

            CustomTitle = new Label
            {
                FontFamily = (string)FindResource("CustomBold"),
                FontSize = 19
            };
            CustomTitle.SetDynamicResource(Label.TextColorProperty, "TextColorDark");

            var titleContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            titleContainer.Children.Add(CustomTitle);
            titleView.Children.Add(titleContainer);

            var removeAddressButton = new ImageButton
            {
                WidthRequest = 35,
                Padding = new Thickness(5),
                VerticalOptions = LayoutOptions.EndAndExpand,
                CornerRadius = 20,
                BackgroundColor = Color.White,
                Source = "recycling_bin.png",
                Aspect = Aspect.AspectFit
            };
            removeAddressButton.Clicked += RemoveAddressButton_Clicked;

            var removeAddressGrid = new Grid
            {
                WidthRequest = 40
            };
            removeAddressGrid.Children.Add(removeAddressButton);

            QuickActionsContainer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            QuickActionsContainer.Children.Add(removeAddressGrid);
            titleView.Children.Add(QuickActionsContainer);

            Shell.SetTitleView(this, titleView);

            Resources.Add("FrameRadioTemplate", new ControlTemplate(CreateRadioButtonTemplateContent));

            var content = new StackLayout();

            DescriptionEntry = new VerticalCustomEntry
            {
                Title = Translate("AddressDescription"),
                IsRequired = true,
                KeyboardType = Keyboard.Text
            };
            DescriptionEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            content.Children.Add(DescriptionEntry);

            EntryTitle = new Label
            {
                FontFamily = (string)FindResource("CustomRegular"),
                FontSize = 15,
                Text = Translate("CustomerType"),
                TextColor = (Color)FindResource("DarkFontColor")
            };

            var customerTypeHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            customerTypeHeader.Children.Add(EntryTitle);

            CustomerTypeContainer = new StackLayout();
            CustomerTypeContainer.Children.Add(customerTypeHeader);

            var customerTypeGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            customerTypeGrid.Children.Add(CreateCustomerTypeButton("CustomerType.Personal", "1", 0));
            customerTypeGrid.Children.Add(CreateCustomerTypeButton("CustomerType.Organization", "2", 1));

            var customerTypeFrame = new Frame
            {
                Style = (Style)FindResource("FrameStyle"),
                Content = customerTypeGrid
            };
            CustomerTypeContainer.Children.Add(customerTypeFrame);
            content.Children.Add(CustomerTypeContainer);

            FirstNameEntry = new VerticalCustomEntry
            {
                Title = Translate("Name"),
                IsRequired = true,
                KeyboardType = Keyboard.Text
            };
            FirstNameEntry.SetValue(VerticalCustomEntry.AllowOnlyAlfabeticCharactersProperty, true);
            FirstNameEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            content.Children.Add(FirstNameEntry);

            LastNameEntry = new VerticalCustomEntry
            {
                Title = Translate("Surname"),
                IsRequired = true
            };
            LastNameEntry.SetValue(VerticalCustomEntry.AllowOnlyAlfabeticCharactersProperty, true);
            LastNameEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            content.Children.Add(LastNameEntry);

            EmailEntry = new VerticalCustomEntry
            {
                Title = Translate("Email"),
                IsRequired = true,
                KeyboardType = Keyboard.Email
            };
            EmailEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            content.Children.Add(EmailEntry);

            CompanyEntry = new VerticalCustomEntry
            {
                Title = Translate("Company")
            };
            CompanyEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            content.Children.Add(CompanyEntry);

            PhoneEntry = new VerticalCustomEntry
            {
                Title = Translate("Phone"),
                IsRequired = false,
                KeyboardType = Keyboard.Numeric,
                TextMask = ConstantHelper.PhoneMask
            };
            PhoneEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            PhoneEntry.SetValue(VerticalCustomEntry.MinLengthProperty, ConstantHelper.PhoneMinLength);
            content.Children.Add(PhoneEntry);

            MobilePhoneEntry = new VerticalCustomEntry
            {
                Title = Translate("MobilePhone"),
                IsRequired = false,
                KeyboardType = Keyboard.Numeric,
                TextMask = ConstantHelper.MobilePhoneMask
            };
            MobilePhoneEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            MobilePhoneEntry.SetValue(VerticalCustomEntry.MinLengthProperty, ConstantHelper.PhoneMinLength);
            content.Children.Add(MobilePhoneEntry);

            IdentityNumberEntry = new VerticalCustomEntry
            {
                Title = Translate("IdentityNumber"),
                KeyboardType = Keyboard.Numeric,
                IsVisible = false
            };
            IdentityNumberEntry.SetValue(VerticalCustomEntry.MinLengthProperty, 11);
            IdentityNumberEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            IdentityNumberEntry.SetValue(VerticalCustomEntry.MaxLengthProperty, 11);
            content.Children.Add(IdentityNumberEntry);

            TaxNumberEntry = new VerticalCustomEntry
            {
                Title = Translate("TaxNumber"),
                KeyboardType = Keyboard.Numeric,
                IsVisible = false
            };
            TaxNumberEntry.SetValue(VerticalCustomEntry.MinLengthProperty, 10);
            TaxNumberEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            TaxNumberEntry.SetValue(VerticalCustomEntry.MaxLengthProperty, 11);
            content.Children.Add(TaxNumberEntry);

            TaxRoomEntry = new VerticalCustomEntry
            {
                Title = Translate("TaxRoom"),
                KeyboardType = Keyboard.Text,
                IsVisible = false
            };
            TaxRoomEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            TaxRoomEntry.SetValue(VerticalCustomEntry.AllowOnlyAlfabeticCharactersProperty, true);
            content.Children.Add(TaxRoomEntry);

            CountryEntry = CreatePicker("Country");
            content.Children.Add(CountryEntry);

            StateEntry = CreatePicker("City");
            content.Children.Add(StateEntry);

            CountyEntry = CreatePicker("County");
            content.Children.Add(CountyEntry);

            DistrictEntry = CreatePicker("District");
            content.Children.Add(DistrictEntry);

            AddressEntry = new VerticalCustomEntry
            {
                Title = Translate("Address"),
                KeyboardType = Keyboard.Text
            };
            AddressEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            content.Children.Add(AddressEntry);

            Address2Entry = new VerticalCustomEntry
            {
                Title = Translate("Address2"),
                KeyboardType = Keyboard.Text
            };
            Address2Entry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            content.Children.Add(Address2Entry);

            PostalCodeEntry = new VerticalCustomEntry
            {
                Title = Translate("PostalCode"),
                KeyboardType = Keyboard.Numeric
            };
            PostalCodeEntry.SetValue(VerticalCustomEntry.ShowHeaderProperty, true);
            content.Children.Add(PostalCodeEntry);

            btnSaveCustomerAddress = new Button
            {
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = (Color)FindResource("ButtonColor"),
                CornerRadius = Device.RuntimePlatform == Device.Android ? 30
                    : Device.RuntimePlatform == Device.iOS ? 23
                    : (int)Button.CornerRadiusProperty.DefaultValue,
                FontSize = 15,
                Text = Translate("Save"),
                HeightRequest = 46,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = (Color)FindResource("ButtonTextColor"),
                WidthRequest = 200
            };
            btnSaveCustomerAddress.Clicked += btnSave_Clicked;
            content.Children.Add(btnSaveCustomerAddress);

            MainScrollView = new ScrollView
            {
                Margin = new Thickness(15, 10, 15, 0),
                IsVisible = false,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = content
            };

            var pageGrid = new Grid();
            pageGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainBgColor");
            pageGrid.Children.Add(MainScrollView);

            indicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25
            };
            indicator.SetDynamicResource(ActivityIndicator.ColorProperty, "IndicatorBackgroundColor");
            pageGrid.Children.Add(indicator);

            Content = pageGrid;
        }

        /// <summary>
        /// position is both the CommandParameter and the trigger value, so OnClickedCustomerType
        /// parses "1" as Personal and "2" as Organization.
        /// </summary>
        private Button CreateCustomerTypeButton(string textKey, string position, int column)
        {
            var button = new Button
            {
                Text = Translate(textKey),
                Style = (Style)FindResource("ButtonDisabledStyle"),
                CommandParameter = position
            };
            Grid.SetRow(button, 0);
            Grid.SetColumn(button, column);
            // Command comes from the page's binding context; a context without SelectItemCommand
            // leaves the button with no command, while the Clicked handler still runs.
            button.SetBinding(Button.CommandProperty, "SelectItemCommand");
            button.Clicked += OnClickedCustomerType;

            // Selection styling is data-driven: when the bound PositionSelected equals this
            // button's position ("1" or "2"), ButtonStyle replaces ButtonDisabledStyle.
            var selectedTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("PositionSelected"),
                Value = position
            };
            selectedTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.StyleProperty,
                Value = FindResource("ButtonStyle")
            });
            button.Triggers.Add(selectedTrigger);

            return button;
        }

        private static VerticalCustomPicker CreatePicker(string titleKey)
        {
            return new VerticalCustomPicker
            {
                Title = Translate(titleKey),
                PickerTitle = Translate(titleKey),
                PickerType = VerticalCustomPicker.VerticalCustomPickerType.DefaultVerticalPicker
            };
        }

        /// <summary>
        /// Resolves a localization key by calling the markup extension directly with a null service
        /// provider, outside any XAML parsing.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static object FindResource(string key)
        {
            // Throws KeyNotFoundException when the key is absent from application resources.
            var value = Application.Current.Resources[key];
            // Platform-specific font names stored as OnPlatform<string> convert to the current
            // platform's string, which is why callers cast fonts to string. Any other value is
            // returned as stored.
            return value is OnPlatform<string> font ? (string)font : value;
        }
    }
}
