/*
 * Handles the result of a MasterPass check on the order-approval page. Based on the response code,
 * it confirms the order, requests a new TLV token and runs the check again, or shows an alert. The
 * reference number and token are kept in page fields, which later confirm calls read. A second
 * CheckoutOrderConfirm overload posts a purchase result to its return URL and opens the
 * completed-order page on success. The reward checkbox reloads the order summary.
 */
using System;
using Xamarin.Forms;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models.Response;
using System.Threading.Tasks;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Helpers;
using Plugin.Multilingual;
using Color = Xamarin.Forms.Color;
using Valdelor.Etailer.ViewModels;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Plugin.InputKit.Shared.Utils;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class CheckoutOrderApprovePage : ContentPage
    {
        public async void OnCheckMasterPassResult(object sender, MasterPassEventArgs args)
        {
            // The handler unsubscribes itself first, so a later result event does not reach this
            // page unless something subscribes it again.
            PaymentMethodHelper.OnCheckMasterPassResult -= OnCheckMasterPassResult;

            // Indicator changes go through BeginInvokeOnMainThread, so they run on the UI thread
            // whatever thread raised the event.
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

            // A null args or null response ends the handler silently, with the indicator already
            // stopped.
            if (args != null && args.response != null)
            {
                // The response overwrites the stored reference number and token only when this
                // flag is set. Otherwise the confirm calls below reuse the values from an earlier
                // step.
                if (args.response.UpdateMasterpassLocalVariables)
                {
                    LastReferanceNumber = args.response.Data.ReferanceNumber;
                    LastTLVToken = args.response.Data.TLVToken;
                }

                switch (args.response.Data.Code)
                {
                    // Codes 00000, 11000 and 11001 are handled identically: each confirms with an
                    // empty card name.
                    case "00000":
                        await CheckoutOrderConfirm(string.Empty, LastReferanceNumber, LastTLVToken);
                        break;
                    case "11000":
                        await CheckoutOrderConfirm(string.Empty, LastReferanceNumber, LastTLVToken);
                        break;
                    case "11001":
                        await CheckoutOrderConfirm(string.Empty, LastReferanceNumber, LastTLVToken);
                        break;
                    case "11100":
                        // For 11100, the card name comes from preferences only when paying with a
                        // registered card is enabled. If that flag is false, string.Empty is sent
                        // instead.
                        if(Utils.GetBoolPreferences(Constants.keyPayWithRegisteredMasterpassCard))
                        {
                            var selectedMasterPassCardNumber = Utils.GetStringPreferences(Constants.keySelectedMasterpassCardName);
                            await CheckoutOrderConfirm(selectedMasterPassCardNumber, LastReferanceNumber, LastTLVToken);
                        }
                        else
                        {
                            await CheckoutOrderConfirm(string.Empty, LastReferanceNumber, LastTLVToken);
                        }
                        break;
                    // Case 1419 has no statements, so it falls into the 1421 branch. Both request
                    // a new token for the user's mobile phone.
                    case "1419":
                        // expired regenerate tlvtoken
                    case "1421":
                        // invalid regenerate tlvtoken
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });
                        TaskResponse result = await WebApiService.ReGeneredMasterpasTlvToken(UserHelper.GetInstance.GetUserMobilePhone());
                        if (result.IsSucceed)
                        {
                            // The new values come from ReferanceNo and Token here, not from the
                            // ReferanceNumber and TLVToken fields read above. CheckMasterpass is
                            // called without await, and the indicator is left running.
                            var resultObject = (CheckMasterPassResponseModel)result.Data;
                            LastReferanceNumber = resultObject.Data.ReferanceNo;
                            LastTLVToken = resultObject.Data.Token;
                            CheckMasterpass();
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                indicator.IsRunning = false;
                            });
                            // When the call fails and ShowError is false, the failure passes
                            // without any message.
                            if (result.ShowError) await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
                        }
                        break;
                    default:
                        // Unlisted codes show the code and message joined with " : ", e.g. "1234 :
                        // message".
                        await DisplayAlert(LocalizationHelper.GetString("Info"), args.response.Data.Code + " : " + args.response.Message, LocalizationHelper.GetString("Ok"));
                        break;
                }
            }
        }

        /// <summary>
        /// This overload builds a confirm object from the purchase response's responseData and
        /// sends it to that response's returnUrl.
        /// </summary>
        private async Task CheckoutOrderConfirm(CheckMasterPassResponseModel purchaseResponseModel)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            TaskResponse result = await WebApiService.MasterPassCheckoutOrderConfirm(purchaseResponseModel.Data.Result.returnUrl.ToString(),
                                                                                 ConfirmOrderModel.SetMasterPassConfirmObject(purchaseResponseModel.Data.Result.responseData));

          
            if (result.IsSucceed)
            {
                var content = (OrderConfirmResponseModel)result.Data;
                // A ResponseInfo.Code of 0 counts as success. Any other code shows its message and
                // keeps the user on this page.
                if (content.ResponseInfo.Code == 0)
                {
                    await Navigation.PushAsync(new OrderCompletedPage(content.OrderNo));
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), content.ResponseInfo.Message, LocalizationHelper.GetString("Ok"));
                }
            }
            else
            {
                if (result.ShowError) await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        private void UseRewardCheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Sends the checkbox's current checked state, with true, to GetOrderSummary on every
            // change.
            GetOrderSummary(UseRewardCheckBox.IsChecked, true);
        }

    }
}
