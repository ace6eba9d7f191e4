/*
 * Runs the MasterPass card screen for the signed-in or guest user, keyed on a mobile phone number.
 * On first appearance it checks the account through PaymentMethodHelper. Each helper call takes a
 * result handler that detaches itself from the helper's event, stops the busy indicator and
 * branches on the response code. Depending on the code, a handler chains into a card list, phone
 * update, OTP check, token regeneration or card registration, or falls back to the card entry
 * modal. The reference number and TLV token from a check or a regeneration are kept in fields for
 * the later register and remove calls. One-shot MessagingCenter subscriptions carry results back
 * from the registration page, the phone popup and the card modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using Valdelor.Etailer.Views.Etailer.Modals;
using Valdelor.Etailer.Views.Partial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Constants = Valdelor.Etailer.Services.Constants;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MasterPassPage : ContentPage
    {
        /// <summary>
        /// Reference number and TLV token from the latest check or token regeneration;
        /// registration, retried registration and card removal send these values back.
        /// </summary>
        string LastReferanceNumber;
        string LastTLVToken;
        /// <summary>
        /// Reference number and token from a 5001 or 5008 response to a phone update or
        /// registration, stored before OTP validation starts.
        /// </summary>
        string LastReferanceNumberForOTP;
        string LastTLVTokenForOTP;
        /// <summary>
        /// Set after the first OnAppearing, so returning from a pushed page does not rerun the
        /// account check.
        /// </summary>
        public bool PageHasbeenShown;
        MasterPassCardsViewModel ViewModel;
        /// <summary>
        /// Loads the XAML and sets an empty back-button title for pages pushed from here.
        /// </summary>
        public MasterPassPage(Models.PaymentMethodModel selectedItem)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// Only the first appearance triggers CheckMasterpass; later appearances leave the current
        /// state on screen.
        /// </summary>
        protected override void OnAppearing()
        {
            if (!PageHasbeenShown)
            {
                CheckMasterpass();
                PageHasbeenShown = true;
            }
        }

      
        /// <summary>
        /// The three optional arguments pass unchanged to PaymentMethodHelper.CheckMasterPass. A
        /// registered user with a phone is checked at once. A registered user without a phone is
        /// offered the registration page and retried after it. A guest without a phone chooses one
        /// from a popup. A user who is neither registered nor a guest gets no action.
        /// </summary>
        async void CheckMasterpass(bool RequiredToUpdate = false, string oldCellPhone = "", bool updateLocalVariables = true)
        {
            if (UserHelper.GetInstance.IsRegister && !string.IsNullOrEmpty(UserHelper.GetInstance.GetUserMobilePhone()))
            {
                // The busy indicator is switched on here; OnCheckMasterPassResult switches it off
                // when the helper replies.
                Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                PaymentMethodHelper.CheckMasterPass(MainStackLayout, OnCheckMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), updateLocalVariables, RequiredToUpdate, oldCellPhone);
            }
            else if (UserHelper.GetInstance.IsRegister)
            {
                if (await DisplayAlert(LocalizationHelper.GetString("MissingUserInformation"), LocalizationHelper.GetString("WouldYouLikeToUpdateUserInfoForMasterpass"),
                           LocalizationHelper.GetString("Yes"), LocalizationHelper.GetString("No")))
                {
                    // Subscribes before the page is pushed so its reply is not missed. It
                    // unsubscribes on the first message, so a later save on that page does not
                    // start a second check. The retry reuses the caller's arguments.
                    MessagingCenter.Subscribe<UserRegistrationPage, bool>(this, "UserInfoUpdated", (sender, args) =>
                    {
                        MessagingCenter.Unsubscribe<UserRegistrationPage, bool>(this, "UserInfoUpdated");
                        if (args)
                        {
                            CheckMasterpass(RequiredToUpdate, oldCellPhone, updateLocalVariables);
                        }
                    });
                    await Shell.Current.Navigation.PushAsync(new UserRegistrationPage());
                }
            }
            else if (UserHelper.GetInstance.IsUserGuest())
            {
                if (string.IsNullOrEmpty(UserHelper.GetInstance.GetUserMobilePhone()))
                {
                    ShowGuestUserPhoneNumbers();  //ShowPopup
                }
                else
                {
                   Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                    PaymentMethodHelper.CheckMasterPass(MainStackLayout, OnCheckMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), updateLocalVariables, RequiredToUpdate, oldCellPhone);
                }
            }
        }
        /// <summary>
        /// Builds the popup choices from the guest's stored invoice phone, then the delivery phone,
        /// skipping empty values and a delivery phone equal to the invoice phone. Example: invoice
        /// "A" and delivery "A" give one line; invoice empty and delivery "B" give only "B". If
        /// both are empty, the popup opens with no lines.
        /// </summary>
        async void ShowGuestUserPhoneNumbers()
        {
            var phoneOptions = new List<string>();
            if (UserHelper.GetInstance.IsUserGuest())
            {
                var selectedInvoicePhoneNumber = Utils.GetStringPreferences(Constants.keyGuestPhoneNumberOnInvoiceAddres);
                var selectedDeliveryPhoneNumber = Utils.GetStringPreferences(Constants.keyGuestPhoneNumberOnDeliveryAddres);
                if (!string.IsNullOrEmpty(selectedInvoicePhoneNumber))
                {
                    phoneOptions.Add(selectedInvoicePhoneNumber);
                }

                if (!string.IsNullOrEmpty(selectedDeliveryPhoneNumber) && !phoneOptions.Contains(selectedDeliveryPhoneNumber))
                {
                    phoneOptions.Add(selectedDeliveryPhoneNumber);
                }
            }

            // The popup takes a string array, so the list is copied in the same order; the
            // selection index later maps back onto phoneOptions.
            var popupContent = new string[phoneOptions.Count];
            for (int i = 0; i < phoneOptions.Count; i++)
            {
                popupContent[i] = phoneOptions[i];
            }

            phoneOptionsSelectionPopup.ClearAll();
            phoneOptionsSelectionPopup.PopupContent = popupContent;
            phoneOptionsSelectionPopup.Show();

            // Listens once for the popup's choice, which arrives with a StackLayout as sender, and
            // unsubscribes before acting so a second tap is ignored.
            MessagingCenter.Subscribe<StackLayout, Models.PopupModel>(this, "CustomPopupSelection", (s, args) =>
            {
                MessagingCenter.Unsubscribe<StackLayout, Models.PopupModel>(this, "CustomPopupSelection");
                if (args != null)
                {
                    if (phoneOptions == null)
                        return;

                    // The popup numbers its lines from 1 in the options' order.
                    var selectedPhone = phoneOptions[args.Index - 1];
                    // Stores the chosen number as the guest's selected phone, then reruns
                    // CheckMasterpass with default arguments.
                    Utils.SaveStringPreferences(Constants.keyGuestSelectedMobilePhone, selectedPhone);

                    CheckMasterpass();


                }
            });
        }
        /// <summary>
        /// Picks the guest phone without asking: the delivery phone wins over the invoice phone,
        /// the reverse of the popup order. With neither stored, it shows an error and does not run
        /// a check.
        /// </summary>
        async void SetGuestUserPhone()
        {
            if (UserHelper.GetInstance.IsUserGuest())
            {
                var selectedDeliveryPhoneNumber = Utils.GetStringPreferences(Constants.keyGuestPhoneNumberOnDeliveryAddres);
                var selectedInvoicePhoneNumber = Utils.GetStringPreferences(Constants.keyGuestPhoneNumberOnInvoiceAddres);
                if (!string.IsNullOrEmpty(selectedDeliveryPhoneNumber))
                {
                    Utils.SaveStringPreferences(Constants.keyGuestSelectedMobilePhone, selectedDeliveryPhoneNumber);
                    CheckMasterpass();
                }
                else if (!string.IsNullOrEmpty(selectedInvoicePhoneNumber))
                {
                    Utils.SaveStringPreferences(Constants.keyGuestSelectedMobilePhone, selectedInvoicePhoneNumber);
                    CheckMasterpass();
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Error"), LocalizationHelper.GetString("MissingUserInformation"), LocalizationHelper.GetString("Ok"));
                }

            }
        }
        /// <summary>
        /// Acts only in single-selection mode and on a non-null selection; the cast assumes the
        /// list is bound to Card items.
        /// </summary>
        async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = (Models.Response.Card)masterPassCardList.SelectedItem;
            if (masterPassCardList.SelectionMode == SelectionMode.Single)
            {
                if ((selected) != null)
                {
                    ViewModel.UpdateSelected(selected);
                }
            }
        }

        /// <summary>
        /// Goes straight to the card entry flow with saving to MasterPass allowed.
        /// </summary>
        async void btnAdd_Clicked(object sender, EventArgs e)
        {
            PayViaMastepass();
        }

        /// <summary>
        /// CanSaveToMasterPass is handed to the card modal; result handlers pass false after
        /// failure codes. With a phone, two one-shot subscriptions are set before the modal opens.
        /// Each removes both, so only the first message from the modal is handled. The registered
        /// and guest branches ask for a phone first and then retry.
        /// </summary>
        async void PayViaMastepass(bool CanSaveToMasterPass = true)
        {
            if (!string.IsNullOrEmpty(UserHelper.GetInstance.GetUserMobilePhone()))
            {
                // On true, the card fields come from the static CreditCartModel together with the
                // stored reference number and TLV token, and registration is sent; on false, the
                // top page is popped.
                MessagingCenter.Subscribe<MasterPassCreditCardPage, bool>(this, "CreditCardRegistred", (senderClass, args) =>
               {
                   MessagingCenter.Unsubscribe<MasterPassCreditCardPage, bool>(this, "PayWitoutRegisterCard");
                   MessagingCenter.Unsubscribe<MasterPassCreditCardPage, bool>(this, "CreditCardRegistred");
                   if (args)
                   {
                       Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                       PaymentMethodHelper.RegisterMasterPass(MainStackLayout, OnRegisterMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), Models.CreditCartModel.CardName,
                       Models.CreditCartModel.OwnerName, Models.CreditCartModel.CreditCardNo, Models.CreditCartModel.Cvc, Models.CreditCartModel.ExpireYearAndMouth, LastReferanceNumber, LastTLVToken);
                   }
                   else
                   {
                       Shell.Current.Navigation.PopAsync();
                   }
               });

                // On true, saves MasterPass as the payment method without registering the card; on
                // false, nothing happens beyond unsubscribing.
                MessagingCenter.Subscribe<MasterPassCreditCardPage, bool>(this, "PayWitoutRegisterCard", (senderClass, args) =>
                {
                    MessagingCenter.Unsubscribe<MasterPassCreditCardPage, bool>(this, "PayWitoutRegisterCard");
                    MessagingCenter.Unsubscribe<MasterPassCreditCardPage, bool>(this, "CreditCardRegistred");
                    if (args)
                    {
                        Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                        PaymentMethodHelper.SavePaymentMethod(this, Models.PaymentMethodModel.MasterPassType);
                    }
                });
                await Shell.Current.Navigation.PushModalAsync(new MasterPassCreditCardPage(CanSaveToMasterPass));
            }
            else if (UserHelper.GetInstance.IsRegister)
            {
                if (await DisplayAlert(LocalizationHelper.GetString("MissingUserInformation"), LocalizationHelper.GetString("WouldYouLikeToUpdateUserInfoForMasterpass"),
                    LocalizationHelper.GetString("Yes"), LocalizationHelper.GetString("No")))
                {
                    // Same one-shot pattern as in CheckMasterpass, but after the user info is
                    // saved it restarts the card entry flow with default arguments.
                    MessagingCenter.Subscribe<UserRegistrationPage, bool>(this, "UserInfoUpdated", (sender, args) =>
                    {
                        MessagingCenter.Unsubscribe<UserRegistrationPage, bool>(this, "UserInfoUpdated");
                        if (args)
                        {
                            PayViaMastepass();
                        }
                    });
                    await Shell.Current.Navigation.PushAsync(new UserRegistrationPage());
                }
            }
            else if (UserHelper.GetInstance.IsUserGuest())
            {
                if (string.IsNullOrEmpty(UserHelper.GetInstance.GetUserMobilePhone()))
                {
                    ShowGuestUserPhoneNumbers();  //ShowPopup
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                    PaymentMethodHelper.CheckMasterPass(MainStackLayout, OnCheckMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), true, false, "");
                }
            }
        }
        /// <summary>
        /// The card comes from the swiped menu item's BindingContext. Removal is by the card's Name
        /// and uses the reference number and token from the last check.
        /// </summary>
        public async void OnDelete(object sender, EventArgs e)
        {
            var cardInfo = (Models.Response.Card)(((MenuItem)sender).BindingContext);
            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
            PaymentMethodHelper.RemoveCardFromMasterPass(MainStackLayout, OnRemoveCardFromMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), cardInfo.Name, LastReferanceNumber, LastTLVToken);
        }
        /// <summary>
        /// On code 0000 it calls ShowMasterPassCardList with null, shows the server message, then
        /// reruns CheckMasterpass to reload the account state. Any other code is shown as "code :
        /// message". A null args or response only stops the indicator.
        /// </summary>
        public async void OnRemoveCardFromMasterPassResult(object sender, MasterPassEventArgs args)
        {
            PaymentMethodHelper.OnCardRemovedFromMasterPassResult -= OnRemoveCardFromMasterPassResult;
            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);
            if (args != null && args.response != null)
            {
                if (args.response.Data.Code == "0000")
                {
                    ShowMasterPassCardList(null);
                    await DisplayAlert(LocalizationHelper.GetString("Info"), args.response.Message, LocalizationHelper.GetString("Ok"));
                    CheckMasterpass();
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), args.response.Data.Code + " : " + args.response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }
        /// <summary>
        /// Entry point for every account check. It copies the reference number and TLV token into
        /// the fields only when the response says so. The recheck in the 00000 case passes false
        /// for updateLocalVariables. It then branches on the response code.
        /// </summary>
        public async void OnCheckMasterPassResult(object sender, MasterPassEventArgs args)
        {
            PaymentMethodHelper.OnCheckMasterPassResult -= OnCheckMasterPassResult;
            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);
            if (args != null && args.response != null)
            {
                if (args.response.UpdateMasterpassLocalVariables)
                {
                    LastReferanceNumber = args.response.Data.ReferanceNumber;
                    LastTLVToken = args.response.Data.TLVToken;
                }

                switch (args.response.Data.Code)
                {
                    // Shows the empty view. If the response asks for an update, it checks again
                    // with the old cell phone from the response, keeping the stored reference and
                    // token.
                    case "00000":
                        masterPassCardListEmptyView.IsVisible = true;
                        if (args.response.Data.RequiredToUpdate)
                        {
                            CheckMasterpass(true, args.response.Data.OldCellPhone, false);
                        }
                        break;
                    // Both codes show the empty view and the card-link popup labelled with the
                    // user's phone.
                    case "11000":
                    case "11001":
                        masterPassCardListEmptyView.IsVisible = true;
                        ShowCardLinkPopUpview();
                        break;
                    // When an update is required, the confirmation dialog decides: yes moves the
                    // account to the new phone using this response's reference, token and old
                    // phone; no opens card entry. The return skips the card list load below.
                    case "11100":
                        if (args.response.Data.RequiredToUpdate)
                        {
                            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                            if (await DisplayAlert("Masterpas Kullanici Bilgilerini Güncelle?", "MasterPass'e kayitli kartiniz yeni numaraniza aktarilacaktir.!", LocalizationHelper.GetString("Yes"), LocalizationHelper.GetString("No")))
                            {
                                PaymentMethodHelper.UpdateUserMobilePhoneOnMasterPass(MainStackLayout, OnUpdateUserMobilPhoneMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.TLVToken, args.response.Data.OldCellPhone);
                            }
                            else
                            {
                                PayViaMastepass();
                            }
                            return;
                        }

                        // Loads the cards with this response's own reference and token, not the
                        // stored fields.
                        Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                        PaymentMethodHelper.CardListMasterPass(MainStackLayout, OnCardListMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.TLVToken);
                        break;
                    // These three codes show "code : message" first and then open card entry
                    // without the save option.
                    case "1999":
                    case "1442":
                    case "1424":
                        await DisplayAlert(LocalizationHelper.GetString("Info"),
                                       args.response.Data.Code + " : " + args.response.Message,
                                       LocalizationHelper.GetString("Ok"));
                        PayViaMastepass(false);
                        break;
                    // Shows the empty view and opens card entry without the save option. The
                    // message is shown only when no update is required.
                    default:
                        masterPassCardListEmptyView.IsVisible = true;
                        if (!args.response.Data.RequiredToUpdate)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"),
                                       args.response.Data.Code + " : " + args.response.Message,
                                       LocalizationHelper.GetString("Ok"));
                        }
                        PayViaMastepass(false);

                        break;
                }
            }
        }

        /// <summary>
        /// Result of a phone update, chained from the 11100 case. The first group of codes only
        /// stops the indicator. 5001 and 5008 start OTP validation. 1419 and 1421 regenerate the
        /// token and retry. Other codes fall back to card entry.
        /// </summary>
        public async void OnUpdateUserMobilPhoneMasterPassResult(object sender, MasterPassEventArgs args)
        {
            PaymentMethodHelper.OnUpdateUserMobilPhoneMasterPassResult -= OnUpdateUserMobilPhoneMasterPassResult;
            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);
            if (args != null && args.response != null)
            {
                switch (args.response.Data.Code)
                {
                    case "0000":
                    case "5015":
                    case "5000":
                    case "3838":
                    case "5196":
                        break;
                    case "5001":
                    case "5008":
                        // The OTP token is read from Data.Token, not Data.TLVToken; OTP results go
                        // to OnMasterPassOTPResultForUpdate.
                        LastReferanceNumberForOTP = args.response.Data.ReferanceNumber;
                        LastTLVTokenForOTP = args.response.Data.Token;
                        Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                        PaymentMethodHelper.ValidateMasterPassOTPCode(this, MainStackLayout, OnMasterPassOTPResultForUpdate, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.Token, true);
                        break;
                    case "1419":
                    case "1421":
                        Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                        // Requests a fresh reference and TLV token for the phone. On success it
                        // stores them and resends the update with the same old phone, and this
                        // handler receives the result again. On failure a message appears only
                        // when ShowError is set.
                        TaskResponse response = await WebApiService.ReGeneredMasterpasTlvToken(UserHelper.GetInstance.GetUserMobilePhone());
                        if (response.IsSucceed)
                        {
                            var checkMasterPassData = (Models.Response.CheckMasterPassResponseModel)response.Data;
                            LastReferanceNumber = checkMasterPassData.Data.ReferanceNumber;
                            LastTLVToken = checkMasterPassData.Data.TLVToken;

                            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                            PaymentMethodHelper.UpdateUserMobilePhoneOnMasterPass(MainStackLayout, OnUpdateUserMobilPhoneMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), LastReferanceNumber, LastTLVToken, args.response.Data.OldCellPhone);
                        }
                        else if (response.ShowError)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"),
                                         response.Message,
                                         LocalizationHelper.GetString("Ok"));
                        }
                        break;
                    // These codes open card entry without the save option, with no message, unlike
                    // the same codes after a check.
                    case "1999":
                    case "1442":
                    case "1424":
                        PayViaMastepass(false);
                        break;
                    default:
                        await DisplayAlert(LocalizationHelper.GetString("Info"),
                                       args.response.Data.Code + " : " + args.response.Message,
                                       LocalizationHelper.GetString("Ok"));
                        PayViaMastepass(false);
                        break;
                }
            }
        }
        /// <summary>
        /// Shows the card-link overlay with the current mobile phone filled into its label.
        /// </summary>
        void ShowCardLinkPopUpview()
        {
            CardLinkPopUpview.IsVisible = true;
            CardLinkPopUpPhoneLabel.Text = UserHelper.GetInstance.GetUserMobilePhone();
        }
        void HideCardLinkPopUpview()
        {
            CardLinkPopUpview.IsVisible = false;
        }
        /// <summary>
        /// Result of a card registration started from the card modal or from a retry. 0000 loads
        /// the card list with this response's reference and token. 5001 and 5008 start OTP
        /// validation through OnMasterPassOTPResult. 1419 and 1421 regenerate the token and
        /// register again, using the card data still held in CreditCartModel. Other codes fall back
        /// to card entry.
        /// </summary>
        public async void OnRegisterMasterPassResult(object sender, MasterPassEventArgs args)
        {
            PaymentMethodHelper.OnRegisterMasterPassResult -= OnRegisterMasterPassResult;
            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);
            if (args != null && args.response != null)
            {
                switch (args.response.Data.Code)
                {
                    // These codes only stop the busy indicator; no list reload or message follows
                    // here.
                    case "5015":
                    case "5000":
                    case "3838":
                    case "5196":
                        break;
                    case "0000":
                        Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                        PaymentMethodHelper.CardListMasterPass(MainStackLayout, OnCardListMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.TLVToken);
                        break;
                    case "5001":
                    case "5008":
                        LastReferanceNumberForOTP = args.response.Data.ReferanceNumber;
                        LastTLVTokenForOTP = args.response.Data.Token;
                        Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                        PaymentMethodHelper.ValidateMasterPassOTPCode(this, MainStackLayout, OnMasterPassOTPResult, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.Token, true);
                        break;
                    case "1419":
                    case "1421":
                        Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                        TaskResponse response = await WebApiService.ReGeneredMasterpasTlvToken(UserHelper.GetInstance.GetUserMobilePhone());
                        if (response.IsSucceed)
                        {
                            var checkMasterPassData = (Models.Response.CheckMasterPassResponseModel)response.Data;
                            LastReferanceNumber = checkMasterPassData.Data.ReferanceNumber;
                            LastTLVToken = checkMasterPassData.Data.TLVToken;

                            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                            PaymentMethodHelper.RegisterMasterPass(MainStackLayout, OnRegisterMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), Models.CreditCartModel.CardName,
                            Models.CreditCartModel.OwnerName, Models.CreditCartModel.CreditCardNo, Models.CreditCartModel.Cvc, Models.CreditCartModel.ExpireYearAndMouth, LastReferanceNumber, LastTLVToken);
                        }
                        else if (response.ShowError)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"),
                                         response.Message,
                                         LocalizationHelper.GetString("Ok"));
                        }
                        break;
                    // As after a phone update, these codes reopen card entry without the save
                    // option and show no message.
                    case "1999":
                    case "1442":
                    case "1424":
                        PayViaMastepass(false);
                        break;
                    // Any unlisted code shows "code : message" and reopens card entry with saving
                    // to MasterPass disabled.
                    default:
                        await DisplayAlert(LocalizationHelper.GetString("Info"),
                                       args.response.Data.Code + " : " + args.response.Message,
                                       LocalizationHelper.GetString("Ok"));
                        PayViaMastepass(false);
                        break;
                }
            }
        }

       
    }
}
