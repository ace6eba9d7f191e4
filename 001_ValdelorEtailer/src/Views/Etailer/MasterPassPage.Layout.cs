using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Lottie.Forms;
using Valdelor.Etailer.Converters;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.ViewModels;
using Valdelor.Etailer.Views.Partial;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class MasterPassPage : ContentPage
    {
        private Lottie.Forms.AnimationView AnimationView;
        private Grid EmptyPrevOrderView;
        private ContentView masterPassCardListEmptyView;
        private CollectionView masterPassCardList;
        private Button ContinueButton;
        private StackLayout MainStackLayout;
        private ActivityIndicator indicator;
        private AnimatedPopupView phoneOptionsSelectionPopup;
        private Label CardLinkPopUpPhoneLabel;
        private ContentView CardLinkPopUpview;

#if LEFT_OUT // another app's state and constructor; the main file's builds
        bool setCompleted;
        private MasterPassPageViewModel vm;

        public MasterPassPage()
        {
            // BindingContext is assigned before the layout is built, so the "Cards" binding and
            // the converter resolve against this view model from the start.
            vm = new MasterPassPageViewModel(DependencyService.Get<INavigationService>());
            BindingContext = vm;
            InitializeComponent();
            // The view model's PopupViewMetod callback is only wired after the controls exist, so
            // any call through it can reach them.
            vm.PopupViewMetod = PopupViewMetod;

        }
#endif

        #region Layout

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "SelectedToMainColorOrWhiteConverter", new SelectedToMainColorOrWhiteConverter() }
            };

            var headerImage = new Image
            {
                Source = ImageSource.FromFile("mp_bmc_hrz_pos"),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var headerLabel = new Label
            {
                FontFamily = StaticResource<string>("CustomBold"),
                FontSize = 15,
                Text = Translate("RegistredMasterPassCards")
            };
            headerLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");

            var headerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = { headerImage, headerLabel }
            };
            Grid.SetRow(headerLayout, 0);

            AnimationView = new Lottie.Forms.AnimationView
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                Animation = "no_prev_order.json",
                HeightRequest = 300,
                WidthRequest = 300,
                AutoPlay = true,
                RepeatMode = RepeatMode.Reverse
            };
            Grid.SetRow(AnimationView, 0);

            var emptyLabel = new Label
            {
                FontFamily = StaticResource<string>("CustomBold"),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 15,
                Text = Translate("NoCardRegisteredToMasterPass")
            };
            emptyLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            Grid.SetRow(emptyLabel, 1);

            EmptyPrevOrderView = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = true,
                Children = { AnimationView, emptyLabel }
            };

            masterPassCardListEmptyView = new ContentView
            {
                IsVisible = false,
                Content = EmptyPrevOrderView
            };

            masterPassCardList = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                EmptyView = masterPassCardListEmptyView,
                ItemTemplate = CreateCardTemplate()
            };
            masterPassCardList.SetBinding(ItemsView.ItemsSourceProperty, "Cards");
            masterPassCardList.SelectionChanged += OnCollectionViewSelectionChanged;
            Grid.SetRow(masterPassCardList, 1);

            ContinueButton = new Button
            {
                IsVisible = true,
                IsEnabled = false,
                Margin = new Thickness(30, 0),
                Padding = new Thickness(0, 2, 0, 0),
                CornerRadius = PlatformCornerRadius(),
                FontFamily = StaticResource<string>("CustomSemiBold"),
                FontSize = 20,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Translate("ContinueWithSelectedCard"),
                TextColor = Color.White,
                WidthRequest = 227
            };
            ContinueButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainColor");
            ContinueButton.Clicked += ContinueButton_Clicked;
            Grid.SetRow(ContinueButton, 2);

            var orLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = StaticResource<string>("CustomRegular"),
                FontSize = 15,
                Text = Translate("Or"),
                TextColor = StaticResource<Color>("DarkFontColor")
            };

            var anotherCardButton = new Button
            {
                Padding = new Thickness(0, 2, 0, 0),
                Margin = new Thickness(30, 0),
                BorderWidth = 2,
                CornerRadius = PlatformCornerRadius(),
                FontFamily = StaticResource<string>("CustomSemiBold"),
                FontSize = 20,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Translate("PayWithAnotherCard"),
                WidthRequest = 227,
                BackgroundColor = Color.White
            };
            anotherCardButton.SetDynamicResource(Button.BorderColorProperty, "MainColor");
            anotherCardButton.SetDynamicResource(Button.TextColorProperty, "MainColor");
            anotherCardButton.Clicked += btnAdd_Clicked;

            var alternativeLayout = new StackLayout
            {
                Children = { orLabel, anotherCardButton }
            };
            Grid.SetRow(alternativeLayout, 3);

            MainStackLayout = new StackLayout();

            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = 100 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 0 }
                },
                Children = { headerLayout, masterPassCardList, ContinueButton, alternativeLayout, MainStackLayout }
            };

            indicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25
            };
            indicator.SetDynamicResource(ActivityIndicator.ColorProperty, "IndicatorBackgroundColor");

            var outerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { contentGrid, indicator }
            };
            outerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "DefaultBackgroundColor");

            var pageLayout = new StackLayout
            {
                Children = { outerGrid }
            };
            pageLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainBgColor");
            AbsoluteLayout.SetLayoutBounds(pageLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(pageLayout, AbsoluteLayoutFlags.All);

            phoneOptionsSelectionPopup = new AnimatedPopupView
            {
                PopupTitle = Translate("SelectOne")
            };
            phoneOptionsSelectionPopup.SetValue(AnimatedPopupView.PopupHeightProperty, 250d);
            phoneOptionsSelectionPopup.SetValue(AnimatedPopupView.PopupSelectionModeProperty, AnimatedPopupView.PopupSelectionModes.AutoClose);
            AbsoluteLayout.SetLayoutFlags(phoneOptionsSelectionPopup, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(phoneOptionsSelectionPopup, new Rectangle(0, 0, 1, 1));

            var cardLinkImage = new Image
            {
                Source = ImageSource.FromFile("mp_bmc_hrz_pos.png"),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(cardLinkImage, 0);
            Grid.SetColumnSpan(cardLinkImage, 2);

            var bankValidationLabel = new Label
            {
                Text = Translate("BankValidation"),
                FontSize = 16,
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            bankValidationLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomBold");
            Grid.SetRow(bankValidationLabel, 1);
            Grid.SetColumnSpan(bankValidationLabel, 2);

            var separator = new BoxView
            {
                HeightRequest = 1
            };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainColor");
            Grid.SetRow(separator, 2);
            Grid.SetColumnSpan(separator, 2);

            var phoneTitleLabel = new Label
            {
                Text = Translate("Phone"),
                FontSize = 16,
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            phoneTitleLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomBold");
            Grid.SetRow(phoneTitleLabel, 3);
            Grid.SetColumn(phoneTitleLabel, 0);

            CardLinkPopUpPhoneLabel = new Label
            {
                FontSize = 16,
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            CardLinkPopUpPhoneLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomBold");
            Grid.SetRow(CardLinkPopUpPhoneLabel, 3);
            Grid.SetColumn(CardLinkPopUpPhoneLabel, 1);

            var linkCardButton = new Button
            {
                Margin = new Thickness(0, 15, 0, 0),
                CornerRadius = PlatformCornerRadius(),
                FontFamily = StaticResource<string>("CustomSemiBold"),
                FontSize = 20,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Translate("LinkTheCard"),
                TextColor = Color.White,
                WidthRequest = 227
            };
            linkCardButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainColor");
            linkCardButton.Clicked += CardLinkButton_Clicked;
            Grid.SetRow(linkCardButton, 4);
            Grid.SetColumnSpan(linkCardButton, 2);

            var closeButton = new ImageButton
            {
                Padding = new Thickness(0, 10, 0, 0),
                Source = ImageSource.FromFile("close.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent
            };
            closeButton.Clicked += CardLinkPopUpviewClose_Clicked;
            Grid.SetRow(closeButton, 5);
            Grid.SetColumnSpan(closeButton, 2);

            var cardLinkGrid = new Grid
            {
                Padding = new Thickness(10),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 35 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 75 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) }
                },
                Children = { cardLinkImage, bankValidationLabel, separator, phoneTitleLabel, CardLinkPopUpPhoneLabel, linkCardButton, closeButton }
            };

            var cardLinkContent = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { cardLinkGrid }
            };

            var cardLinkFrame = new Frame
            {
                HasShadow = false,
                CornerRadius = 10,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10),
                Margin = new Thickness(15, 25, 15, 25),
                Content = cardLinkContent
            };

            var cardLinkLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { cardLinkFrame }
            };

            CardLinkPopUpview = new ContentView
            {
                BackgroundColor = Color.FromHex("#80767676"),
                Padding = new Thickness(10, 0),
                IsVisible = false,
                Content = cardLinkLayout
            };
            AbsoluteLayout.SetLayoutBounds(CardLinkPopUpview, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(CardLinkPopUpview, AbsoluteLayoutFlags.All);

            Content = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { pageLayout, phoneOptionsSelectionPopup, CardLinkPopUpview }
            };
        }

        static string Translate(string key)
        {
            // Runs the translate markup extension directly with no service provider, so the same
            // resource text can be used from code.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        static T StaticResource<T>(string key)
        {
            // Throws if the key is absent from the application resources, and fails the cast if
            // the stored value is of another type.
            var value = Application.Current.Resources[key];
            return value is OnPlatform<T> platformValue ? (T)platformValue : (T)value;
        }

        static int PlatformCornerRadius()
        {
            // On iOS, 25 is half of the 50-point button height, which gives fully rounded ends;
            // other platforms use 30.
            return Device.RuntimePlatform == Device.iOS ? 25 : 30;
        }

        #endregion

#if LEFT_OUT // another app's handlers; the main file's and MasterPassPage.MasterPassResults's build
        #region CardLinkPopupView

        void CardLinkPopUpviewClose_Clicked(System.Object sender, System.EventArgs e)
        {
            NumberLinkPopUpview.IsVisible = false;
            CardLinkPopUpview.IsVisible = false;
            CardLinkPopUpview.InputTransparent = true;
            enableButtonsOnView();
        }

        void CardLinkButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // setCompleted blocks a second link request while one is being sent.
            if (vm == null || vm.RegisterMasterPassCardRequest == null || setCompleted || !vm.CanLinkRegister)
                return;
            // Falls back to the prefix the shopper picked on the page when the request has none.
            if (vm.RegisterMasterPassCardRequest.PhoneNumberPrefix == null)
                vm.RegisterMasterPassCardRequest.PhoneNumberPrefix = vm.SelectedPhoneLabel;

            // Empty, non-digit or out-of-range phone text sends nothing and leaves the popups open.
            if (!Int32.TryParse(CardLinkPhoneTxt.Text, out var phoneNumber))
                return;
            setCompleted = true;
            vm.SetMasterPassCardLink(phoneNumber,
                                         GetBankCode(),
                                         PrepPhoneTxt.Text, vm.FromOrderPayment);

            NumberLinkPopUpview.IsVisible = false;
            CardLinkPopUpview.IsVisible = false;
            CardLinkPopUpview.InputTransparent = true;
            setCompleted = false;
        }

        private async void RegisterButton_Clicked(object sender, EventArgs e)
        {
            if (vm == null || vm.RegisterMasterPassCardRequest == null || setCompleted || !vm.CanLink)
                return;
            if (vm.RegisterMasterPassCardRequest.PhoneNumberPrefix == null)
                vm.RegisterMasterPassCardRequest.PhoneNumberPrefix = vm.SelectedPhoneLabel;
            if (masterPassCardList.SelectedItem != null)
            {
                var selected = masterPassCardList.SelectedItem as MasterPassCard;
                // The command captures this card, so a later change of selection does not change
                // which card is sent without SMS.
                AnimatedPopupView.SelectActionCommand = new Command(async () =>
                {
                    vm.SetMasterPassWithoutSmsRequest(selected.Id, vm.FromOrderPayment);
                });
                phoneOptionsSelectionPopup.PopupItems = selected.PhoneOptions;
                await PopupNavigation.Instance.PushAsync(phoneOptionsSelectionPopup);
                // Set only after the popup push has completed.
                SelectedMsisdn = selected.Msisdn;
                return;
            }
            vm.MsisdnText = SelectedMsisdn;
            setCompleted = true;
            // setCompleted is released when the push finishes, not when the pushed page closes.
            await PopupNavigation.Instance.PushAsync(new AddMasterPassPage(vm));
            setCompleted = false;
        }

        void masterPassCardList_SelectionChanged(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            enableButtonsOnView();
        }

        private async void AddNewCardButton_Clicked(object sender, EventArgs e)
        {
            if (!vm.AddNewCardPossible)
                return;

            FSMPopUpview.IsVisible = false;
            FSMPopUpPortion.Content = addMasterPassFSM;
            DefaultAccountView.IsVisible = false;
            DefaultAccountPortion.Content = null;
            await PopupNavigation.Instance.PushAsync(new AddMasterPassPage(vm));
            // Cleared after the push, so the add-card path runs once until the flag is set again.
            vm.AddNewCardPossible = false;
        }

        async void ContinueButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (masterPassCardList.SelectedItem != null)
            {
                // A default card is deselected, so the next check sends the shopper to the payment
                // type popup instead.
                if (vm.IsDefaultMasterPass(masterPassCardList.SelectedItem))
                {
                    masterPassCardList.SelectedItem = null;
                }
            }
            if (masterPassCardList.SelectedItem == null)
            {
                await PopupNavigation.Instance.PushAsync(new PaymentTypeSelectionPopupPage(vm, true));
            }
            else
            {
                var selectedCard = masterPassCardList.SelectedItem;
                var isDefault = vm.IsDefaultMasterPass(selectedCard);
                // For a default card the pay command is never run.
                if (!isDefault)
                {
                    vm.PayWithMasterPassCardCommand.Execute(selectedCard);
                }
            }
            // Runs on every path, so the shopper must reselect a card before continuing again.
            disableButtonOnView(ContinueButton);
        }

        async void btnAdd_Clicked(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new PaymentTypeSelectionPopupPage(vm, false));
        }

        #endregion
        
        #region PhoneOptionsSelectionPopup

        async void phoneOptionsSelectionPopup_SelectActionTaken(System.Object sender, Valdelor.Etailer.Views.Partial.AnimatedPopupEventArgs e)
        {
            try
            {
                var value = e.Value;
                if (!string.IsNullOrEmpty(value))
                {
                    SelectedMsisdn = value;
                    await PopupNavigation.Instance.PopAsync();
                    // Waits half a second after closing the popup before the view model state is
                    // changed.
                    await Task.Delay(500);
                    vm.RegisterMasterPassCardRequest.OnUsPhoneNumber = true;
                    vm.OnUsPhoneNumberVisibility = false;
                    // Any failure in this splitting, such as a number that is too short, ends in
                    // the catch below and leaves the later steps undone.
                    var prefixDelimetered = SelectedMsisdn.Delimit(3, " ");
                    var prefixPart = prefixDelimetered.Substring(0, 3).Split(' ')[0];
                    var numberPart = prefixDelimetered.Substring(4);
                    vm.SelectedPhoneLabel = prefixPart;
                    vm.SelectedPhoneText = numberPart;
                    vm.RefreshLinkEntriesColor();
                    vm.MasterPassCardConfirmWithoutSms();
                }
            }
            catch (Exception exception)
            {
                Debug.WriteLine(exception);
            }
        }

        #endregion
#endif

    }
}
