/*
 * Handles the payment-method step of checkout and seven web-page operations. Those operations are
 * CheckMasterPass, RegisterMasterPass, ValidateMasterPassOTPCode, CardLinkMasterPass,
 * CardListMasterPass, RemoveCardFromMasterPass and UpdateUserMobilePhoneOnMasterPass. The reward
 * path packs card fields into JSON and asks the web API for a reward amount. It lets the user
 * choose whether to use the reward, then saves the chosen method and moves on to the order
 * approval page. Each operation builds a query-string URL, loads it in a new WebView added to the
 * caller's layout, and waits for a page load whose URL marks the result page. That page's HTML is
 * read back through JavaScript and a JSON payload is pulled from its responseData div. The outcome
 * is raised on the matching static event, with null event args when the page could not be parsed.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Valdelor.Etailer.Interfaces;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views.Etailer;
using Valdelor.Etailer.Models;
using Newtonsoft.Json;
using HtmlAgilityPack;

namespace Valdelor.Etailer.Helpers

{
    /// <summary>
    /// All working members are static and need no object; GetInstance hands out one shared object
    /// created on demand.
    /// </summary>
    internal class PaymentMethodHelper
    {
        /// <summary>
        /// Shared object, left null until GetInstance is first read.
        /// </summary>
        private static PaymentMethodHelper instance = null;
        /// <summary>
        /// Private so GetInstance is the only way to get an object of this class.
        /// </summary>
        private PaymentMethodHelper()
        {

        }
        /// <summary>
        /// Creates the object on the first read and returns that same object on every later read.
        /// </summary>
        public static PaymentMethodHelper GetInstance
        {

            get
            {
                if (instance == null)
                {
                    instance = new PaymentMethodHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Packs the six card fields with SetRewardAmountObject and sends them to
        /// WebApiService.GetRewardAmount. When the call succeeds, its data is cast to
        /// PaymentMethodResponseModel and handed to SetRewardAmount, which carries the flow on. A
        /// call that does not succeed ends here with no alert, no save and no navigation. The page
        /// is passed along only so later steps can show alerts on it and remove it from navigation.
        /// </summary>
        public static async Task GetRewardAmount(ContentPage page,string selectedPaymentMethod, string ccType, string ccName, string ccNumber, string ccMonth, string ccYear, string cCV)
        {
            TaskResponse taskResponse = await WebApiService.GetRewardAmount(SetRewardAmountObject(ccType, ccName, ccNumber, ccMonth, ccYear, cCV));
            if (taskResponse.IsSucceed)
            {
                PaymentMethodResponseModel response = (PaymentMethodResponseModel)taskResponse.Data;
                SetRewardAmount(page, response, selectedPaymentMethod);
            }
        }

        /// <summary>
        /// Code 1 stores the reward and goes on to save the payment method; any other code shows
        /// the response message and stops. As an async void method it returns to its caller at the
        /// first await, so GetRewardAmount completes before the alert, the save or the navigation
        /// take place.
        /// </summary>
        public static async void SetRewardAmount(ContentPage page, PaymentMethodResponseModel response, string selectedPaymentMethod)
        {
            if (response.ResponseInfo.Code == 1)
            {
                double rewardAmount = response.RewardAmount;
                // The reward is stored before any question is asked, so REWARD_AMOUNT holds the
                // latest value even when it is zero.
                await Utils.SaveDoublePreferences(SharedPreferancesHelper.REWARD_AMOUNT, rewardAmount);
                // Only a positive reward prompts the user; for 0 the method is saved at once and
                // USE_REWARD_AMOUNT is not written on this path.
                if (rewardAmount > 0)
                {
                    // rewardAmount is the first format argument of the localized message.
                    // DisplayAlert returns true for the accept button (use points) and false for
                    // the cancel button (don't use).
                    var answer = await page.DisplayAlert(LocalizationHelper.GetString("Info"), string.Format(LocalizationHelper.GetString("CardAvailableBonusPoints"), rewardAmount), LocalizationHelper.GetString("CardUseBonusPoints"), LocalizationHelper.GetString("CardDontUseBonusPoints"));
                    // Both answers store the choice and then call SavePaymentMethod, so the answer
                    // changes only the stored USE_REWARD_AMOUNT flag.
                    if (answer)
                    {
                        await Utils.SaveBoolPreferences(SharedPreferancesHelper.USE_REWARD_AMOUNT, true);
                        PaymentMethodHelper.SavePaymentMethod(page, selectedPaymentMethod);
                    }
                    else
                    {
                        await Utils.SaveBoolPreferences(SharedPreferancesHelper.USE_REWARD_AMOUNT, false);
                        PaymentMethodHelper.SavePaymentMethod(page, selectedPaymentMethod);
                    }
                }
                else
                {
                    PaymentMethodHelper.SavePaymentMethod(page, selectedPaymentMethod);
                }
            }
            else
            {
                // Any code other than 1 shows the server's message and leaves preferences and
                // navigation unchanged.
                await page.DisplayAlert(LocalizationHelper.GetString("Info"), response.ResponseInfo.Message, LocalizationHelper.GetString("Ok"));

            }
        }

        /// <summary>
        /// Builds the reward request body with one property per card field. Every property name is
        /// distinct, so JObject.Add, which throws on a repeated name, does not throw for that
        /// reason here.
        /// </summary>
        public static JObject SetRewardAmountObject(string ccType, string ccName, string ccNumber, string ccMonth, string ccYear, string cCV)
        {
            JObject rewardAmountRequest = new JObject();
            try
            {
                rewardAmountRequest.Add("CreditCardType", ccType);
                rewardAmountRequest.Add("CreditCardName", ccName);
                rewardAmountRequest.Add("CreditCardNumber", ccNumber);
                rewardAmountRequest.Add("CreditCardExpireMonth", ccMonth);
                rewardAmountRequest.Add("CreditCardExpireYear", ccYear);
                rewardAmountRequest.Add("CreditCardCvv2", cCV);
            }
            catch (JsonException jex)
            {
                throw new Exception("JSON Exception:" + jex.StackTrace);
            }
            return rewardAmountRequest;
        }

        /// <summary>
        /// Saves the selected method on the server. When code 1 comes back, it stores the method
        /// locally, reloads the cart and moves to the order approval page. A call that does not
        /// succeed does nothing visible; a succeeded call with another code shows the server
        /// message and keeps the user on the current page.
        /// </summary>
        public static async void SavePaymentMethod(ContentPage page, string selectedPaymentMethod)
        {
            TaskResponse savePaymentResponse = await WebApiService.SavePaymentMethodSelected(selectedPaymentMethod);

            if (savePaymentResponse.IsSucceed)
            {
                ResponseInfoModel response = (ResponseInfoModel)savePaymentResponse.Data;
                if (response.Code == 1)
                {
                    // The preference is written only after the server returns code 1, so a
                    // rejected method is not stored by this path.
                    await Utils.SaveStringPreferences(Constants.keySelectedPaymentMethod, selectedPaymentMethod);
                    // The cart is fetched and applied before navigating, so the approval page is
                    // pushed only after the refreshed cart info has been set.
                    var ShoppingCartResponse = await ShoppingCartHelper.GetInstance.GetShoppingCart(page, true, true);
                    await ShoppingCartHelper.GetInstance.SetShoppingCartInfo(page, ShoppingCartResponse);
                    // The approval page is pushed first and the current page removed afterwards,
                    // so the payment page is no longer on top when it leaves the stack. Going back
                    // from the approval page then does not return to it.
                    await Shell.Current.Navigation.PushAsync(new CheckoutOrderApprovePage());
                    Application.Current.MainPage.Navigation.RemovePage(page);
                }
                else
                {
                    await page.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }

        }

        /// <summary>
        /// Resets the card fields, the TreeD and UseReward flags and the reward amount held
        /// statically on CreditCartModel, so the next card entry starts blank and no reward use
        /// carries over.
        /// </summary>
        public static void ClearCreditCardInfo()
        {
            CreditCartModel.OwnerName = "";
            CreditCartModel.CreditCardNo = "";
            CreditCartModel.ExpireMouth = "";
            CreditCartModel.ExpireYear = "";
            CreditCartModel.Cvc = "";
            CreditCartModel.TreeD = false;
            CreditCartModel.UseReward = false;
            CreditCartModel.RewardAmount = 0;
        }
        /// <summary>
        /// Clears the phone and code held statically on PromotionCardModel.
        /// </summary>
        public static void ClearPromotionCardInfo()
        {
            PromotionCardModel.CellPhone = "";
            PromotionCardModel.Code = "";
        }

        //Implement MasterPass Functions
        private static bool UpdateMasterpassLocalVariables = true;
        //Event for MasterPass Check Status
        public static event EventHandler<MasterPassEventArgs> OnCheckMasterPassResult;
        //Event for MasterPass Register Status
        public static event EventHandler<MasterPassEventArgs> OnRegisterMasterPassResult;
        //Event for MasterPass Validate SMS 
        public static event EventHandler<MasterPassEventArgs> OnMasterPassOTPResult;
        //Event for MasterPass Card Link Status
        public static event EventHandler<MasterPassEventArgs> OnCardLinkMasterPassResult;
        //Event for MasterPass Card List Status
        public static event EventHandler<MasterPassEventArgs> OnCardListMasterPassResult;
        //Event for MasterPass Card Remove Status
        public static event EventHandler<MasterPassEventArgs> OnCardRemovedFromMasterPassResult;
        //Event to Purchase Cart with card status
        public static event EventHandler<MasterPassEventArgs> OnPurchaseMasterPassResult;
        //Event to regenerate cart with Master Pass 
        public static event EventHandler<MasterPassEventArgs> OnReGeneredMasterpasTlvTokenResult;
        //Event for Update user mobile phone on Master Pass Status
        public static event EventHandler<MasterPassEventArgs> OnUpdateUserMobilPhoneMasterPassResult;

        /// <summary>
        /// Starts the check flow. The caller's handler is added to OnCheckMasterPassResult, a URL
        /// is built, and a WebView is placed in layout to load it; the answer arrives later through
        /// webView_CheckMasterPassNavigated. UpdateLocalVariables is kept in a static field and
        /// copied into the result, so the value from the most recent call is the one results carry.
        /// </summary>
        public static async void CheckMasterPass(StackLayout layout, EventHandler<MasterPassEventArgs> eventHandler, string cellPhone, bool UpdateLocalVariables,bool IsCellPhoneOld=false, string oldCellPhone = "")
        {
            OnCheckMasterPassResult += eventHandler;
            // Spaces are stripped from both numbers, so "532 000 00 00" becomes "5320000000";
            // oldCellPhone defaults to an empty string, so Replace has text to work on.
            string _cellPhone = cellPhone.Replace(" ", string.Empty);
            string _oldCellPhone = oldCellPhone.Replace(" ", string.Empty);
            // Registered users supply their customer id from UserHelper; otherwise the id stored
            // under keyCurrentCustomerId in preferences is used.
            int _customerId = UserHelper.GetInstance.IsRegister ? UserHelper.GetInstance.GetUserCustomerId() : Utils.GetIntPreferences(Constants.keyCurrentCustomerId);
            string _phoneAsText=string.Empty;
            // IsCellPhoneOld chooses which number is sent: the old one when true, the current one
            // when false.
            if (IsCellPhoneOld)
            {
                _phoneAsText = _oldCellPhone;
            }
            else
            {
                _phoneAsText = _cellPhone;
            }
            // Only the customer id passes through CryptionHelper.Encrypt here. The phone goes as
            // plain digits and the flag as bool.ToString(), that is "True" or "False".
            string masterPassPageUrl = WebApiUrl.CheckMasterPass + "?CellPhone=" + _phoneAsText + "&CustomerId=" + CryptionHelper.Encrypt(_customerId + string.Empty)+"&IsCellPhoneOld="+ IsCellPhoneOld.ToString();
            // Stored before the WebView is created, so the value is already set when the result
            // page is handled.
            UpdateMasterpassLocalVariables = UpdateLocalVariables;
            MasterPassPaymentWebViewPage(layout, masterPassPageUrl);
        }

        /// <summary>
        /// Builds a visible WebView tied to the shared haserror filter and to the check result
        /// handler, then adds it to the caller's layout. Both handlers are attached before Source
        /// is set, so the view's navigations reach them.
        /// </summary>
        private static void MasterPassPaymentWebViewPage(StackLayout layout, string masterPassPageUrl)
        {
            WebView iFrame = new WebView();
            iFrame.IsVisible = true;
            iFrame.Navigating += webView_Navigating;
            iFrame.Navigated += new EventHandler<WebNavigatedEventArgs>(webView_CheckMasterPassNavigated);
            iFrame.Source = masterPassPageUrl;
            layout.Children.Add(iFrame);
        }
       

        /// <summary>
        /// Runs after each page load in the check WebView. Only a URL containing
        /// "masterpassmobileresult" and not "error", compared in lower case, counts as the result
        /// page. For example ".../MasterPassMobileResult?id=5" is handled, while
        /// ".../masterpassmobileresult/error" and intermediate pages raise nothing. A page that
        /// cannot be parsed raises the event with null args, so handlers must check for null.
        /// </summary>
        private static async void webView_CheckMasterPassNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Url))
            {
                if (e.Url.ToLowerInvariant().Contains("masterpassmobileresult") && !e.Url.ToLowerInvariant().Contains("error"))
                {
                    TaskResponse taskResponse = await ParseAndGetResponseFromHTML<CheckMasterPassResponseModel>(await GetOuterHtml(sender));

                    if (taskResponse.IsSucceed)
                    {
                        CheckMasterPassResponseModel response = (CheckMasterPassResponseModel)taskResponse.Data;
                        // Copies the static flag so handlers receive the UpdateLocalVariables
                        // value of the latest CheckMasterPass call.
                        response.UpdateMasterpassLocalVariables = UpdateMasterpassLocalVariables;
                        if (response!=null)
                        {
                            MasterPassEventArgs masterPassEventArgs = new MasterPassEventArgs(){
                                response = response
                            };


                            // Raised with a null sender because the helper is static; the parsed
                            // response rides in MasterPassEventArgs.response.
                            OnCheckMasterPassResult?.Invoke(null, masterPassEventArgs);
                        }
                        else
                        {
                            OnCheckMasterPassResult?.Invoke(null, null);
                        }
                    }
                    else
                    {
                        OnCheckMasterPassResult?.Invoke(null, null);
                    }
                }
            }
        }
        

        /// <summary>
        /// Starts the register flow for a card: the handler joins OnRegisterMasterPassResult, the
        /// register URL is built and loaded in a new WebView, and
        /// webView_RegisterMasterPassNavigated delivers the result.
        /// </summary>
        public static async void RegisterMasterPass(StackLayout layout, EventHandler<MasterPassEventArgs> eventHandler, string cellPhone, string cardName, string cardHolderName, string cardNumber, string cvc, string expiryDate, string referenceNo, string tlvToken)
        {
            OnRegisterMasterPassResult += eventHandler;
            string _cellPhone = cellPhone.Replace(" ", string.Empty);
            int _customerId = UserHelper.GetInstance.IsRegister ? UserHelper.GetInstance.GetUserCustomerId() : Utils.GetIntPreferences(Constants.keyCurrentCustomerId);
            // Phone, reference number, token and customer id pass through CryptionHelper.Encrypt
            // before being appended; the remaining values are appended as received.
            string masterPassPageUrl = WebApiUrl.RegisterMasterPass + "?CellPhone=" + CryptionHelper.Encrypt(_cellPhone) + "&cardHolderName=" + cardHolderName + "&cardName=" + cardName + "&cardNumber=" + cardNumber + "&cvc=" + cvc + "&expiryDate=" + expiryDate + "&referenceNo=" + CryptionHelper.Encrypt(referenceNo) + "&tlvToken=" + CryptionHelper.Encrypt(tlvToken) + "&CustomerId=" + CryptionHelper.Encrypt(_customerId + string.Empty);
            MasterPassPaymentRegisterWebViewPage(layout, masterPassPageUrl);
        }

        /// <summary>
        /// Same setup as the check view, but page loads are routed to
        /// webView_RegisterMasterPassNavigated.
        /// </summary>
        private static void MasterPassPaymentRegisterWebViewPage(StackLayout layout, string masterPassPageUrl)
        {
            WebView iFrame = new WebView();
            iFrame.IsVisible = true;
            iFrame.Navigating += webView_Navigating;
            iFrame.Navigated += new EventHandler<WebNavigatedEventArgs>(webView_RegisterMasterPassNavigated);
            iFrame.Source = masterPassPageUrl;
            layout.Children.Add(iFrame);
        }

        /// <summary>
        /// Uses the same result-page test and parsing as the check handler. It raises
        /// OnRegisterMasterPassResult and leaves the response's UpdateMasterpassLocalVariables
        /// unset.
        /// </summary>
        private static async void webView_RegisterMasterPassNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Url))
            {
                if (e.Url.ToLowerInvariant().Contains("masterpassmobileresult") && !e.Url.ToLowerInvariant().Contains("error"))
                {
                    TaskResponse taskResponse = await ParseAndGetResponseFromHTML<CheckMasterPassResponseModel>(await GetOuterHtml(sender));

                    if (taskResponse.IsSucceed)
                    {
                        CheckMasterPassResponseModel response = (CheckMasterPassResponseModel)taskResponse.Data;

                        if (response != null)
                        {
                            MasterPassEventArgs masterPassEventArgs = new MasterPassEventArgs()
                            {
                                response = response
                            };


                            OnRegisterMasterPassResult?.Invoke(null, masterPassEventArgs);
                        }
                        else
                        {
                            OnRegisterMasterPassResult?.Invoke(null, null);
                        }
                    }
                    else
                    {
                        OnRegisterMasterPassResult?.Invoke(null, null);
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects a one-time code from MasterPassSmsValidationPage and submits it in a WebView.
        /// The modal replies through the MessagingCenter message "OTPCodeTaken". "ReSend" restarts
        /// this method, any other non-empty text is sent as the code, and empty text ends the flow
        /// with no event raised.
        /// </summary>
        internal static async void ValidateMasterPassOTPCode(ContentPage page,StackLayout layout, EventHandler<MasterPassEventArgs> eventHandler, string cellPhone, string referenceNo, string token, bool IsFirstRun=true)
        {


            // Only the first run adds the handler; resend calls pass false so the same handler is
            // not added again within one flow.
            if (IsFirstRun)
            {
                OnMasterPassOTPResult += eventHandler;
            }

            // The subscription is made before the modal is pushed, so the page's reply has a
            // listener when it is sent; page serves as the subscriber key.
            MessagingCenter.Subscribe<MasterPassSmsValidationPage, string>(page, "OTPCodeTaken", (sender,args) =>
            {
                // Unsubscribing at once makes each modal deliver one reply; a resend subscribes
                // again inside the recursive call before pushing a fresh modal.
                MessagingCenter.Unsubscribe<MasterPassSmsValidationPage, string>(page, "OTPCodeTaken");
                if (!string.IsNullOrEmpty(args))
                {
                    // Example: args "ReSend" opens a new modal for the same reference number and
                    // token, while args "123456" is sent as validationCode.
                    if (args.Equals("ReSend"))
                    {
                        ValidateMasterPassOTPCode(page,layout,eventHandler, cellPhone, referenceNo, token, false);
                    }
                    else
                    {
                        // The WebView is created and added to layout on the main thread, since the
                        // MessagingCenter callback runs on whichever thread sent the message.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            string _cellPhone = cellPhone.Replace(" ", string.Empty);
                            int _customerId = UserHelper.GetInstance.IsRegister ? UserHelper.GetInstance.GetUserCustomerId() : Utils.GetIntPreferences(Constants.keyCurrentCustomerId);
                            // Only the customer id is encrypted; phone, code, reference number and
                            // token are appended as received.
                            string masterPassPageUrl = WebApiUrl.OtpFormMasterPass + "?CellPhone=" + _cellPhone + "&validationCode=" + args + "&referenceNo=" + referenceNo + "&token=" + token + "&CustomerId=" + CryptionHelper.Encrypt(_customerId + string.Empty);
                            MasterPassPaymentOTPWebViewPage(layout, masterPassPageUrl);
                        });
                    }
                }
            });
            // The modal shows the mobile phone taken from UserHelper. Awaiting the push returns
            // once the modal is shown, not when the code is entered; the code arrives through the
            // subscription above.
            await Shell.Current.Navigation.PushModalAsync(new MasterPassSmsValidationPage(new SmsSettingsModel { SmsValidationEnable = true, CustomerGuid = "", SmsValidityTime = 180, Phone = UserHelper.GetInstance.GetUserMobilePhone() }, "MasterPassOTP"));
        }

        /// <summary>
        /// Same setup as the other views, with page loads routed to webView_OtpMasterPassNavigated.
        /// </summary>
        private static void MasterPassPaymentOTPWebViewPage(StackLayout layout, string masterPassPageUrl)
        {
            WebView iFrame = new WebView();
            iFrame.IsVisible = true;
            iFrame.Navigating += webView_Navigating;
            iFrame.Navigated += new EventHandler<WebNavigatedEventArgs>(webView_OtpMasterPassNavigated);
            iFrame.Source = masterPassPageUrl;
            layout.Children.Add(iFrame);
        }

        /// <summary>
        /// Handles the code result page like the check handler and raises OnMasterPassOTPResult;
        /// null args mean the result page could not be parsed.
        /// </summary>
        private static async void webView_OtpMasterPassNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Url))
            {
                if (e.Url.ToLowerInvariant().Contains("masterpassmobileresult") && !e.Url.ToLowerInvariant().Contains("error"))
                {
                    TaskResponse taskResponse = await ParseAndGetResponseFromHTML<CheckMasterPassResponseModel>(await GetOuterHtml(sender));

                    if (taskResponse.IsSucceed)
                    {
                        CheckMasterPassResponseModel response = (CheckMasterPassResponseModel)taskResponse.Data;
                        if (response != null)
                        {
                            MasterPassEventArgs masterPassEventArgs = new MasterPassEventArgs()
                            {
                                response = response
                            };


                            OnMasterPassOTPResult?.Invoke(null, masterPassEventArgs);
                        }
                        else
                        {
                            OnMasterPassOTPResult?.Invoke(null, null);
                        }
                    }
                    else
                    {
                        OnMasterPassOTPResult?.Invoke(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the card link flow. The handler joins OnCardLinkMasterPassResult, and the URL is
        /// loaded in a new WebView; only the customer id in it is encrypted.
        /// </summary>
        internal static void CardLinkMasterPass(StackLayout layout, EventHandler<MasterPassEventArgs> eventHandler, string cellPhone, string referenceNo, string tlvToken)
        {
            OnCardLinkMasterPassResult += eventHandler;
            string _cellPhone = cellPhone.Replace(" ", string.Empty);
            int _customerId = UserHelper.GetInstance.IsRegister ? UserHelper.GetInstance.GetUserCustomerId() : Utils.GetIntPreferences(Constants.keyCurrentCustomerId);

            string masterPassPageUrl = WebApiUrl.CardLinkMasterpass + "?CellPhone=" + _cellPhone + "&referenceNo=" + referenceNo + "&tlvToken=" + tlvToken +"&CustomerId=" + CryptionHelper.Encrypt(_customerId + string.Empty);
            MasterPassPaymentCardLinkWebViewPage(layout, masterPassPageUrl);
        }

        /// <summary>
        /// Same setup as the other views, with page loads routed to
        /// webView_CardLinkMasterPassNavigated.
        /// </summary>
        private static void MasterPassPaymentCardLinkWebViewPage(StackLayout layout, string masterPassPageUrl)
        {
            WebView iFrame = new WebView();
            iFrame.IsVisible = true;
            iFrame.Navigating += webView_Navigating;
            iFrame.Navigated += new EventHandler<WebNavigatedEventArgs>(webView_CardLinkMasterPassNavigated);
            iFrame.Source = masterPassPageUrl;
            layout.Children.Add(iFrame);
        }

        /// <summary>
        /// Raises OnCardLinkMasterPassResult with the parsed CheckMasterPassResponseModel, or with
        /// null args when the result page could not be parsed.
        /// </summary>
        private static async void webView_CardLinkMasterPassNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Url))
            {
                if (e.Url.ToLowerInvariant().Contains("masterpassmobileresult") && !e.Url.ToLowerInvariant().Contains("error"))
                {
                    TaskResponse taskResponse = await ParseAndGetResponseFromHTML<CheckMasterPassResponseModel>(await GetOuterHtml(sender));

                    if (taskResponse.IsSucceed)
                    {
                        CheckMasterPassResponseModel response = (CheckMasterPassResponseModel)taskResponse.Data;

                        if (response != null)
                        {
                            MasterPassEventArgs masterPassEventArgs = new MasterPassEventArgs()
                            {
                                response = response
                            };


                            OnCardLinkMasterPassResult?.Invoke(null, masterPassEventArgs);
                        }
                        else
                        {
                            OnCardLinkMasterPassResult?.Invoke(null, null);
                        }
                    }
                    else
                    {
                        OnCardLinkMasterPassResult?.Invoke(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the card list flow. Its result comes back as a CheckMasterPassResponseModel, the
        /// same type every flow here parses, raised on OnCardListMasterPassResult.
        /// </summary>
        internal static void CardListMasterPass(StackLayout layout, EventHandler<MasterPassEventArgs> eventHandler, string cellPhone, string referenceNo, string tlvToken)
        {
            OnCardListMasterPassResult += eventHandler;
            string _cellPhone = cellPhone.Replace(" ", string.Empty);
            int _customerId = UserHelper.GetInstance.IsRegister ? UserHelper.GetInstance.GetUserCustomerId() : Utils.GetIntPreferences(Constants.keyCurrentCustomerId);

            string masterPassPageUrl = WebApiUrl.CardListMasterpass + "?CellPhone=" + _cellPhone + "&referenceNo=" + referenceNo + "&tlvToken=" + tlvToken +"&CustomerId=" + CryptionHelper.Encrypt(_customerId + string.Empty);
            MasterPassPaymentCardListWebViewPage(layout, masterPassPageUrl);
        }

        /// <summary>
        /// Same setup as the other views, with page loads routed to
        /// webView_CardListMasterPassNavigated.
        /// </summary>
        private static void MasterPassPaymentCardListWebViewPage(StackLayout layout, string masterPassPageUrl)
        {
            WebView iFrame = new WebView();
            iFrame.IsVisible = true;
            iFrame.Navigating += webView_Navigating;
            iFrame.Navigated += new EventHandler<WebNavigatedEventArgs>(webView_CardListMasterPassNavigated);
            iFrame.Source = masterPassPageUrl;
            layout.Children.Add(iFrame);
        }

        /// <summary>
        /// Raises OnCardListMasterPassResult with the parsed response, or with null args when the
        /// result page could not be parsed.
        /// </summary>
        private static async void webView_CardListMasterPassNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Url))
            {
                if (e.Url.ToLowerInvariant().Contains("masterpassmobileresult") && !e.Url.ToLowerInvariant().Contains("error"))
                {
                    TaskResponse taskResponse = await ParseAndGetResponseFromHTML<CheckMasterPassResponseModel>(await GetOuterHtml(sender));

                    if (taskResponse.IsSucceed)
                    {
                        CheckMasterPassResponseModel response = (CheckMasterPassResponseModel)taskResponse.Data;
                        
                        if (response != null)
                        {
                            MasterPassEventArgs masterPassEventArgs = new MasterPassEventArgs()
                            {
                                response = response
                            };


                            OnCardListMasterPassResult?.Invoke(null, masterPassEventArgs);
                        }
                        else
                        {
                            OnCardListMasterPassResult?.Invoke(null, null);
                        }
                    }
                    else
                    {
                        OnCardListMasterPassResult?.Invoke(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Starts card removal. Unlike card link and list, every query value here, the card name
        /// included, passes through CryptionHelper.Encrypt.
        /// </summary>
        internal static void RemoveCardFromMasterPass(StackLayout layout, EventHandler<MasterPassEventArgs> eventHandler, string cellPhone, string cardName, string referenceNo, string tlvToken)
        {
            OnCardRemovedFromMasterPassResult += eventHandler;
            string _cellPhone = cellPhone.Replace(" ", string.Empty);
            int _customerId = UserHelper.GetInstance.IsRegister ? UserHelper.GetInstance.GetUserCustomerId() : Utils.GetIntPreferences(Constants.keyCurrentCustomerId);

            string masterPassPageUrl = WebApiUrl.DeleteCardFromMasterpass + "?CellPhone=" + CryptionHelper.Encrypt(_cellPhone) + "&cardName=" + CryptionHelper.Encrypt(cardName) + "&referenceNo=" + CryptionHelper.Encrypt(referenceNo) + "&tlvToken=" + CryptionHelper.Encrypt(tlvToken) + "&CustomerId=" + CryptionHelper.Encrypt(_customerId + string.Empty);
            MasterPassPaymentRemoveCardWebViewPage(layout, masterPassPageUrl);
        }

        /// <summary>
        /// Same setup as the other views, with page loads routed to
        /// webView_RemoveCardFromMasterPassNavigated.
        /// </summary>
        private static void MasterPassPaymentRemoveCardWebViewPage(StackLayout layout, string masterPassPageUrl)
        {
            WebView iFrame = new WebView();
            iFrame.IsVisible = true;
            iFrame.Navigating += webView_Navigating;
            iFrame.Navigated += new EventHandler<WebNavigatedEventArgs>(webView_RemoveCardFromMasterPassNavigated);
            iFrame.Source = masterPassPageUrl;
            layout.Children.Add(iFrame);
        }

        /// <summary>
        /// Raises OnCardRemovedFromMasterPassResult with the parsed response, or with null args
        /// when the result page could not be parsed.
        /// </summary>
        private static async void webView_RemoveCardFromMasterPassNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Url))
            {
                if (e.Url.ToLowerInvariant().Contains("masterpassmobileresult") && !e.Url.ToLowerInvariant().Contains("error"))
                {
                    TaskResponse taskResponse = await ParseAndGetResponseFromHTML<CheckMasterPassResponseModel>(await GetOuterHtml(sender));

                    if (taskResponse.IsSucceed)
                    {
                        CheckMasterPassResponseModel response = (CheckMasterPassResponseModel)taskResponse.Data;

                        if (response != null)
                        {
                            MasterPassEventArgs masterPassEventArgs = new MasterPassEventArgs()
                            {
                                response = response
                            };


                            OnCardRemovedFromMasterPassResult?.Invoke(null, masterPassEventArgs);
                        }
                        else
                        {
                            OnCardRemovedFromMasterPassResult?.Invoke(null, null);
                        }
                    }
                    else
                    {
                        OnCardRemovedFromMasterPassResult?.Invoke(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Pulls a JSON payload out of a result page and deserializes it into T. A missing div or
        /// empty text yields a failed TaskResponse with the localized "Error" text. Invalid JSON or
        /// a failed conversion throws, is logged through Utils.ExLog, and yields a failed
        /// TaskResponse carrying the exception message. Example: a page holding &lt;div
        /// id="responseData"&gt;{"A":1}&lt;/div&gt; gives a succeeded response whose Data is a T
        /// built from {"A":1}.
        /// </summary>
        private static async Task<TaskResponse> ParseAndGetResponseFromHTML<T>(string html)
        {
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(html);
            string contents = string.Empty;
            TaskResponse taskResponse = new TaskResponse();
            try
            {
                // Descendants searches the whole document, so the div may sit at any depth;
                // FirstOrDefault returns null when no div has the exact id "responseData".
                var divs = htmlDoc.DocumentNode.Descendants("div");
                HtmlNode div = divs.FirstOrDefault(x => x.Attributes.Contains("id") && x.Attributes["id"].Value == "responseData");


                if (div != null)
                {
                    contents = div.InnerText;
                    if (!string.IsNullOrEmpty(contents))
                    {
                        // JObject.Parse throws when the text is not a JSON object, for example a
                        // bare array such as [1], and that lands in the catch below.
                        JObject jsonObject = JObject.Parse(contents);

                        if (jsonObject != null)
                        {
                            // The object is turned back into text and deserialized from it, so T
                            // is filled by the JsonConvert default rules.
                            T response = JsonConvert.DeserializeObject<T>(jsonObject.ToString());
                            taskResponse = new TaskResponse(true, response, true);
                        }
                    }
                    else
                    {
                        taskResponse = new TaskResponse(false, LocalizationHelper.GetString("Error"), null, true);
                    }
                }
                else
                {
                    taskResponse = new TaskResponse(false, LocalizationHelper.GetString("Error"), null, true);
                }
            }
            catch (Exception exc)
            {
                await Utils.ExLog(exc, "@456");
                taskResponse = new TaskResponse(false, exc.Message, null, true);
            }
            return taskResponse;
        }
        /// <summary>
        /// Runs before every navigation of each WebView created here. A URL containing "haserror"
        /// has its query read, and when the haserror value parses as boolean true the navigation is
        /// cancelled, so that page is not loaded. Example: "...?haserror=true&amp;resultmessage=x"
        /// is cancelled. "haserror=1" and "haserror=false" continue, since Boolean.TryParse accepts
        /// only true or false text.
        /// </summary>
        private static async void webView_Navigating(object sender, WebNavigatingEventArgs e) {
            if (e.Url.ToLowerInvariant().Contains("haserror")) {
                // The URL is lower-cased before parsing, so the query values are read in lower
                // case; Boolean.TryParse ignores case anyway.
                var url=new Uri( e.Url.ToLowerInvariant());
                var haserror = System.Web.HttpUtility.ParseQueryString(url.Query).Get("haserror");
                var resultMessage = System.Web.HttpUtility.ParseQueryString(url.Query).Get("resultMessage");
                bool outBool;
                if (Boolean.TryParse(haserror,out outBool)) {
                    if (outBool) {
                        e.Cancel = true;
                    }
                }
            }
           
        }

        /// <summary>
        /// Returns the WebView's current page markup as text, or an empty string when sender is
        /// null. The markup is fetched with JavaScript and then unescaped so HtmlAgilityPack
        /// receives plain HTML instead of escape sequences.
        /// </summary>
        private static async Task<string> GetOuterHtml(object sender)
        {
            string result = string.Empty;
            if (sender != null)
            {
                WebView view = ((WebView)sender);

                if (view != null)
                {
                     result = await view.EvaluateJavaScriptAsync("document.documentElement.outerHTML");
                    result = System.Text.RegularExpressions.Regex.Replace(result, @"\\[Uu]([0-9A-Fa-f]{4})", m => char.ToString((char)ushort.Parse(m.Groups[1].Value, System.Globalization.NumberStyles.AllowHexSpecifier)));
                    // Second pass: Regex.Unescape turns the remaining escapes, such as \" or \n,
                    // into the characters they stand for.
                    result = System.Text.RegularExpressions.Regex.Unescape(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Starts a phone number change. The old number is sent both as CellPhone and as OldValue
        /// and the new number as TheNewValue, with ValueType fixed to MSISDN; only the customer id
        /// is encrypted.
        /// </summary>
        internal static void UpdateUserMobilePhoneOnMasterPass(StackLayout layout, EventHandler<MasterPassEventArgs> eventHandler, string cellPhone, string referenceNo, string tlvToken, string oldCellPhone)
        {
            OnUpdateUserMobilPhoneMasterPassResult += eventHandler;
            string _cellPhone = cellPhone.Replace(" ", string.Empty);
            // Spaces are stripped from both numbers, as in CheckMasterPass, so the old and new
            // values are compared in the same form.
            string _oldCellPhone = oldCellPhone.Replace(" ", string.Empty);
            int _customerId = UserHelper.GetInstance.IsRegister ? UserHelper.GetInstance.GetUserCustomerId() : Utils.GetIntPreferences(Constants.keyCurrentCustomerId);

            string masterPassPageUrl = WebApiUrl.UpdateUserMasterpassMobilePhone + "?CellPhone=" + _oldCellPhone + "&referenceNo=" + referenceNo + "&tlvToken=" + tlvToken +"&OldValue="+_oldCellPhone+"&TheNewValue="+ _cellPhone+ "&ValueType=MSISDN&CustomerId=" + CryptionHelper.Encrypt(_customerId + string.Empty);
            UpdateUserMobilePhoneOnMasterPassWebViewPage(layout, masterPassPageUrl);
        }

        /// <summary>
        /// Same setup as the other views, with page loads routed to
        /// webView_UpdateUserMobilePhoneOnMasterPassNavigated.
        /// </summary>
        private static void UpdateUserMobilePhoneOnMasterPassWebViewPage(StackLayout layout, string masterPassPageUrl)
        {
            WebView iFrame = new WebView();
            iFrame.IsVisible = true;
            iFrame.Navigating += webView_Navigating;
            iFrame.Navigated += new EventHandler<WebNavigatedEventArgs>(webView_UpdateUserMobilePhoneOnMasterPassNavigated);
            iFrame.Source = masterPassPageUrl;
            layout.Children.Add(iFrame);
        }

        /// <summary>
        /// Raises OnUpdateUserMobilPhoneMasterPassResult with the parsed response, or with null
        /// args when the result page could not be parsed.
        /// </summary>
        private static async void webView_UpdateUserMobilePhoneOnMasterPassNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Url))
            {
                if (e.Url.ToLowerInvariant().Contains("masterpassmobileresult") && !e.Url.ToLowerInvariant().Contains("error"))
                {
                    TaskResponse taskResponse = await ParseAndGetResponseFromHTML<CheckMasterPassResponseModel>(await GetOuterHtml(sender));

                    if (taskResponse.IsSucceed)
                    {
                        CheckMasterPassResponseModel response = (CheckMasterPassResponseModel)taskResponse.Data;
                        if (response != null)
                        {
                            MasterPassEventArgs masterPassEventArgs = new MasterPassEventArgs()
                            {
                                response = response
                            };


                            OnUpdateUserMobilPhoneMasterPassResult?.Invoke(null, masterPassEventArgs);
                        }
                        else
                        {
                            OnUpdateUserMobilPhoneMasterPassResult?.Invoke(null, null);
                        }
                    }
                    else
                    {
                        OnUpdateUserMobilPhoneMasterPassResult?.Invoke(null, null);
                    }
                }
            }
        }
    }
}
