/*
 * Handles the results of MasterPass calls started through PaymentMethodHelper (code checks, card
 * linking and card listing) and shows the user's cards so one can be picked. Each result handler
 * first removes itself from the helper's event and stops the busy indicator, then switches on the
 * response code. Success moves to the next step: a linked card leads to a card list request, and a
 * card list fills the list view. Other codes ask for another code check, get a new token from
 * WebApiService and retry, or end with a message. The handlers share
 * LastReferanceNumberForOTP/LastTLVTokenForOTP for repeating code checks,
 * LastReferanceNumber/LastTLVToken for linking and listing, and ViewModel, which
 * ContinueButton_Clicked reads the chosen card from.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class MasterPassPage : ContentPage
    {

        # region OnMasterPassOTPResultForUpdate

        /// <summary>
        /// This handles the result of a code check started in update mode. It differs from
        /// OnMasterPassOTPResult only in the "0000" case, which first deletes the stored attribute.
        /// Each further code request registers this same method, so a retry stays in update mode.
        /// </summary>
        public async void OnMasterPassOTPResultForUpdate(object sender, MasterPassEventArgs args)
        {

            // The handler removes itself before doing anything else. Each retry below passes it
            // again as the callback, so one registration exists per outstanding request.
            PaymentMethodHelper.OnMasterPassOTPResult -= OnMasterPassOTPResultForUpdate;
            // Indicator changes are queued on the UI thread. Most cases below set IsRunning back
            // to true, so the spinner stays on while a follow-up request or dialog is pending.
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

            // With null args or a null response, the indicator is stopped and nothing else
            // happens. A non-null response is expected to carry a non-null Data, since Data.Code
            // is read without a check.
            if (args != null && args.response != null)
            {

                // Codes are matched as exact strings. Any code not listed falls to default, which
                // only shows the code and message.
                switch (args.response.Data.Code)
                {
                    case "0000":

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        // In update mode a successful code check first deletes the user's stored
                        // attribute for this phone number. Only after that succeeds is the
                        // MasterPass check run again with the same arguments as the normal-mode
                        // "0000" case.
                        TaskResponse task = await WebApiService.DeleteUserUpdatedGenericAttribude(UserHelper.GetInstance.GetUserMobilePhone());
                        if (task.IsSucceed)
                        {
                            CheckMasterpass(false, "", true);
                        }
                        else if (task.ShowError)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), task.Message, LocalizationHelper.GetString("Ok"));
                        }

                        break;

                    case "5001":

                        // Hides the empty-list view while another code entry is in progress.
                        masterPassCardListEmptyView.IsVisible = false;

                        // Only "5001" saves its reference number and Token. A later "1409" repeats
                        // the code check with these saved values, not with the values in its own
                        // response.
                        LastReferanceNumberForOTP = args.response.Data.ReferanceNumber;
                        LastTLVTokenForOTP = args.response.Data.Token;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        PaymentMethodHelper.ValidateMasterPassOTPCode(this, MainStackLayout, OnMasterPassOTPResultForUpdate, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.Token, true);

                        break;

                    case "5008":

                        masterPassCardListEmptyView.IsVisible = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        // Unlike "5001", this case passes Data.TLVToken and leaves the saved
                        // values unchanged. A following "1409" therefore still reuses the values
                        // from the last "5001".
                        PaymentMethodHelper.ValidateMasterPassOTPCode(this, MainStackLayout, OnMasterPassOTPResultForUpdate, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.TLVToken, true);

                        break;

                    case "1409":

                        masterPassCardListEmptyView.IsVisible = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        // The alert is awaited, so the new code request starts only after the user
                        // dismisses the message. For example, a "1409" after a "5001" with
                        // reference R and token T asks again with R and T.
                        await DisplayAlert(LocalizationHelper.GetString("Info"), args.response.Data.Code + " : " + args.response.Message, LocalizationHelper.GetString("Ok"));

                        PaymentMethodHelper.ValidateMasterPassOTPCode(this, MainStackLayout, OnMasterPassOTPResultForUpdate, UserHelper.GetInstance.GetUserMobilePhone(), LastReferanceNumberForOTP, LastTLVTokenForOTP, true);
                        break;

                    default:
                        // Unknown codes end the flow here with no retry. The indicator stays off
                        // because it was stopped at the start.
                        await DisplayAlert(LocalizationHelper.GetString("Info"), args.response.Data.Code + " : " + args.response.Message, LocalizationHelper.GetString("Ok"));
                        break;
                }

            }
        }

        #endregion OnMasterPassOTPResultForUpdate

        # region OnMasterPassOTPResult

        /// <summary>
        /// Same flow as OnMasterPassOTPResultForUpdate, except that "0000" runs the MasterPass
        /// check directly without deleting anything. OnCardLinkMasterPassResult also registers this
        /// handler for codes "5001" and "5008".
        /// </summary>
        public async void OnMasterPassOTPResult(object sender, MasterPassEventArgs args)
        {

            PaymentMethodHelper.OnMasterPassOTPResult -= OnMasterPassOTPResult;
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

            if (args != null && args.response != null)
            {

                switch (args.response.Data.Code)
                {
                    case "0000":
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });
                        // Re-runs the MasterPass check. The indicator was turned back on first, so
                        // it shows while that check runs.
                        CheckMasterpass(false, "", true);
                        break;

                    case "5001":

                        masterPassCardListEmptyView.IsVisible = false;

                        LastReferanceNumberForOTP = args.response.Data.ReferanceNumber;
                        LastTLVTokenForOTP = args.response.Data.Token;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        PaymentMethodHelper.ValidateMasterPassOTPCode(this, MainStackLayout, OnMasterPassOTPResult, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.Token, true);

                        break;

                    case "5008":

                        masterPassCardListEmptyView.IsVisible = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        PaymentMethodHelper.ValidateMasterPassOTPCode(this, MainStackLayout, OnMasterPassOTPResult, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.TLVToken, true);

                        break;
                    case "1409":

                        masterPassCardListEmptyView.IsVisible = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        await DisplayAlert(LocalizationHelper.GetString("Info"), args.response.Data.Code + " : " + args.response.Message, LocalizationHelper.GetString("Ok"));

                        PaymentMethodHelper.ValidateMasterPassOTPCode(this, MainStackLayout, OnMasterPassOTPResult, UserHelper.GetInstance.GetUserMobilePhone(), LastReferanceNumberForOTP, LastTLVTokenForOTP, true);
                        break;

                    default:
                        await DisplayAlert(LocalizationHelper.GetString("Info"), args.response.Data.Code + " : " + args.response.Message, LocalizationHelper.GetString("Ok"));
                        break;
                }

            }
        }

        #endregion OnMasterPassOTPResult

        #region OnCardLinkMasterPassResult

        public async void OnCardLinkMasterPassResult(object sender, MasterPassEventArgs args)
        {

            PaymentMethodHelper.OnCardLinkMasterPassResult -= OnCardLinkMasterPassResult;
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

            if (args != null && args.response != null)
            {

                switch (args.response.Data.Code)
                {

                    // These four codes end the link flow silently, leaving the indicator stopped
                    // and nothing else changed.
                    case "5015":
                    case "5000":
                    case "3838":
                    case "5196":

                        break;

                    case "0000":

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });
                        // After a successful link, the card list is requested with the reference
                        // number and TLVToken from the link response. That result arrives in
                        // OnCardListMasterPassResult.
                        PaymentMethodHelper.CardListMasterPass(MainStackLayout, new EventHandler<MasterPassEventArgs>(OnCardListMasterPassResult), UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.TLVToken);
                        break;

                    case "5001":
                    case "5008":

                        // In the link flow, "5001" and "5008" both save and pass Data.Token. The
                        // code check result goes to the normal-mode OnMasterPassOTPResult, whose
                        // "0000" re-runs the MasterPass check.
                        LastReferanceNumberForOTP = args.response.Data.ReferanceNumber;
                        LastTLVTokenForOTP = args.response.Data.Token;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        PaymentMethodHelper.ValidateMasterPassOTPCode(this, MainStackLayout, OnMasterPassOTPResult, UserHelper.GetInstance.GetUserMobilePhone(), args.response.Data.ReferanceNumber, args.response.Data.Token, true);

                        break;

                    case "1419":
                    case "1421":

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        // "1419" and "1421" get a new reference number and token for the user's
                        // phone. On success, Data is read as a CheckMasterPassResponseModel.
                        TaskResponse genTlvResult = await WebApiService.ReGeneredMasterpasTlvToken(UserHelper.GetInstance.GetUserMobilePhone());
                        if (genTlvResult.IsSucceed)
                        {
                            CheckMasterPassResponseModel tlvModel = (CheckMasterPassResponseModel)genTlvResult.Data;

                            // Storing the new values in LastReferanceNumber/LastTLVToken also
                            // makes them the ones CardLinkButton_Clicked sends on its next press.
                            LastReferanceNumber = tlvModel.Data.ReferanceNumber;
                            LastTLVToken = tlvModel.Data.TLVToken;

                            // Retries the link with the same handler, so a repeated "1419" or
                            // "1421" repeats this regenerate-and-retry step.
                            PaymentMethodHelper.CardLinkMasterPass(MainStackLayout, new EventHandler<MasterPassEventArgs>(OnCardLinkMasterPassResult), UserHelper.GetInstance.GetUserMobilePhone(), LastReferanceNumber, LastTLVToken);
                        }
                        else if (genTlvResult.ShowError)
                        {
                            // If regeneration fails and ShowError is false, no message is shown
                            // and the link is not retried.
                            await DisplayAlert(LocalizationHelper.GetString("Info"), genTlvResult.Message, LocalizationHelper.GetString("Ok"));
                        }

                        break;

                    default:
                        // Any other code shows the code and message and then calls
                        // PayViaMastepass(false).
                        await DisplayAlert(LocalizationHelper.GetString("Info"), args.response.Data.Code + " : " + args.response.Message, LocalizationHelper.GetString("Ok"));
                        PayViaMastepass(false);
                        break;
                }

            }



        }

        #endregion OnCardLinkMasterPassResult

        #region OnCardListMasterPassResult
        /// <summary>
        /// Receives the card list requested after a link, a token regeneration or elsewhere. It
        /// either fills the list, retries with a fresh token, or falls back to
        /// PayViaMastepass(false).
        /// </summary>
        public async void OnCardListMasterPassResult(object sender, MasterPassEventArgs args)
        {

            PaymentMethodHelper.OnCardListMasterPassResult -= OnCardListMasterPassResult;
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

            if (args != null && args.response != null)
            {

                switch (args.response.Data.Code)
                {
                    case "0000":

                        // Passes the response's cards as they are. A null list is handled by
                        // ShowMasterPassCardList as "no cards".
                        ShowMasterPassCardList(args.response.Data.cards);

                        break;

                    case "1000":

                        // "1000" is treated as an empty result: Continue is disabled and the empty
                        // view is shown.
                        ShowMasterPassCardList(null);

                        break;

                    case "1419":
                    case "1421":

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        // Same regenerate-and-retry step as in the link handler, but the retry is
                        // a card list request handled by this method again.
                        TaskResponse task = await WebApiService.ReGeneredMasterpasTlvToken(UserHelper.GetInstance.GetUserMobilePhone());
                        if (task.IsSucceed)
                        {
                            CheckMasterPassResponseModel tlvModel = (CheckMasterPassResponseModel)task.Data;

                            LastReferanceNumber = tlvModel.Data.ReferanceNumber;
                            LastTLVToken = tlvModel.Data.TLVToken;

                            PaymentMethodHelper.CardListMasterPass(MainStackLayout, new EventHandler<MasterPassEventArgs>(OnCardListMasterPassResult), UserHelper.GetInstance.GetUserMobilePhone(), LastReferanceNumber, LastTLVToken);
                        }
                        else if (task.ShowError)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), task.Message, LocalizationHelper.GetString("Ok"));
                        }

                        break;

                    case "1999":
                    case "1442":
                    case "1424":

                        // These codes go straight to PayViaMastepass(false) without showing a
                        // message.
                        PayViaMastepass(false);

                        break;

                    case "1078":

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        // "1078" unlinks the customer on MasterPass. On success, the break inside
                        // the if leaves the switch, so the MasterPass check runs and
                        // PayViaMastepass is skipped.
                        TaskResponse unlinkCustomer = await WebApiService.CustomerUnlinkOnMasterpass(UserHelper.GetInstance.GetUserMobilePhone());
                        if (unlinkCustomer.IsSucceed)
                        {
                            CheckMasterpass(false, "", true);
                            break;
                        }
                        else if (unlinkCustomer.ShowError)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), unlinkCustomer.Message, LocalizationHelper.GetString("Ok"));
                        }

                        // Reached only when the unlink did not succeed, after the optional error
                        // message.
                        PayViaMastepass(false);

                        break;

                    default:
                        await DisplayAlert(LocalizationHelper.GetString("Info"), args.response.Data.Code + " : " + args.response.Message, LocalizationHelper.GetString("Ok"));
                        PayViaMastepass(false);
                        break;
                }

            }
        }
        #endregion OnCardListMasterPassResult


        /// <summary>
        /// Replaces ViewModel and the list's BindingContext on each call, so an earlier selection
        /// is dropped. A null list becomes an empty list, which disables Continue and shows the
        /// empty view. A non-null list enables Continue and hides the empty view, even when it
        /// holds zero cards.
        /// </summary>
        private void ShowMasterPassCardList(List<Card> cards)
        {

            masterPassCardList.IsVisible = true;

            if (cards == null)
            {
                ViewModel = new MasterPassCardsViewModel(new List<Card>());
                masterPassCardList.BindingContext = ViewModel;

                ContinueButton.IsEnabled = false;

                masterPassCardListEmptyView.IsVisible = true;

            }
            else
            {
                ViewModel = new MasterPassCardsViewModel(cards);
                masterPassCardList.BindingContext = ViewModel;

                ContinueButton.IsEnabled = true;

                masterPassCardListEmptyView.IsVisible = false;
            }

        }

        /// <summary>
        /// Does nothing until a card list has set ViewModel. With a selection, the list's selected
        /// item is cleared, and the flag and card Name preferences are awaited before the payment
        /// method is saved as MasterPass.
        /// </summary>
        private async void ContinueButton_Clicked(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {

                Card SelectedCard = ViewModel.GetSelectedItem();
                if (SelectedCard != null)
                {
                    masterPassCardList.SelectedItem = null;

                    await Utils.SaveBoolPreferences(Constants.keyPayWithRegisteredMasterpassCard, true);
                    await Utils.SaveStringPreferences(Constants.keySelectedMasterpassCardName, SelectedCard.Name);
                    PaymentMethodHelper.SavePaymentMethod(this, PaymentMethodModel.MasterPassType);
                }
                else
                {
                    // A shown list with no selected card only produces this message, and nothing
                    // is saved.
                    await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("NoCardSelected"), LocalizationHelper.GetString("Ok"));
                }
            }
        }

        private void CardLinkPopUpviewClose_Clicked(object sender, EventArgs e)
        {
            // Closes the popup without starting any MasterPass request.
            HideCardLinkPopUpview();
        }

        private void CardLinkButton_Clicked(object sender, EventArgs e)
        {
            HideCardLinkPopUpview();

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            // Links with the last stored reference number and TLVToken. The result goes to
            // OnCardLinkMasterPassResult, which may retry with regenerated values or move on to
            // the card list.
            PaymentMethodHelper.CardLinkMasterPass(MainStackLayout, new EventHandler<MasterPassEventArgs>(OnCardLinkMasterPassResult), UserHelper.GetInstance.GetUserMobilePhone(), LastReferanceNumber, LastTLVToken);
        }
    }
}
