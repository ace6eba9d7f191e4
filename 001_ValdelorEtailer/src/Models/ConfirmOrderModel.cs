/*
 * Builds the JSON payloads used to confirm an order and opens the secure payment page.
 * SetConfirmObject does not take card data as arguments; it reads the static CreditCartModel
 * fields, the PromotionCardModel values, stored preferences and the user's phone. Those must be
 * filled before it is called. Several values are encrypted with CryptionHelper.Encrypt before they
 * are added. SetMasterPassConfirmObject wraps a purchase response under "Purchases". Both builders
 * replace any failure with a new Exception whose message holds only a prefix and the stack trace.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views.Etailer;
using Xamarin.Forms;
using static Valdelor.Etailer.Services.Constants;

namespace Valdelor.Etailer.Models
{
    public class ConfirmOrderModel
    {
        static WebView webView;
        const string DEBUG_TAG = "ConfirmOrderModel";

        public ConfirmOrderModel()
        {
          
        }

        /// <summary>
        /// The three arguments default to empty strings and are encrypted exactly as passed.
        /// </summary>
        public static JObject SetConfirmObject(string selectedCardName = "", string LastReferanceNumber = "", string LastTLVToken = "")
        {
            JObject jObject = new JObject();


            try
            {
                CryptionHelper cryptoHelper = new CryptionHelper();

                // The card type is always sent as an empty string; the card name, number, expiry
                // and CVV come from the static CreditCartModel fields.
                jObject.Add("CreditCardType", "");
                jObject.Add("CreditCardName", CreditCartModel.OwnerName);
                jObject.Add("CreditCardNumber", CreditCartModel.CreditCardNo);
                jObject.Add("CreditCardExpireYear", CreditCartModel.ExpireYear.ToString());
                jObject.Add("CreditCardExpireMonth", CreditCartModel.ExpireMouth.ToString());
                jObject.Add("CreditCardCvv2", CreditCartModel.Cvc);
                jObject.Add("TreeD", CreditCartModel.TreeD);
                // Reports whether the user chose to pay with a registered card, as stored in
                // preferences under keyPayWithRegisteredMasterpassCard.
                jObject.Add("IsMpCardRegistered", Utils.GetBoolPreferences(keyPayWithRegisteredMasterpassCard));
                jObject.Add("MpSelectedCardName", CryptionHelper.Encrypt(selectedCardName));
                jObject.Add("MpTLVToken", CryptionHelper.Encrypt(LastTLVToken));
                jObject.Add("MpReferenceNo", CryptionHelper.Encrypt(LastReferanceNumber));
                jObject.Add("MPExpireDate", CreditCartModel.ExpireYearAndMouth);
                // Spaces are removed before encryption, so "555 123 45 67" is sent encrypted as
                // "5551234567".
                string phone = UserHelper.GetInstance.GetUserMobilePhone().Replace(" ", string.Empty);
                jObject.Add("MpCellPhone", CryptionHelper.Encrypt(phone));

                // RewardAmount and UseReward are always present: the stored amount with true when
                // reward use is switched on, otherwise 0 with false.
                if (Utils.GetBoolPreferences(SharedPreferancesHelper.USE_REWARD_AMOUNT))
                {
                    jObject.Add("RewardAmount", Utils.GetDoublePreferences(SharedPreferancesHelper.REWARD_AMOUNT));
                    jObject.Add("UseReward", true);
                }
                else
                {
                    jObject.Add("RewardAmount", 0);
                    jObject.Add("UseReward", false);
                }
                // The promotion phone, code and token come from static PromotionCardModel values
                // and are encrypted like the other card fields.
                jObject.Add("CellPhone", CryptionHelper.Encrypt(PromotionCardModel.CellPhone));
                jObject.Add("TxtCode", CryptionHelper.Encrypt(PromotionCardModel.Code));
                jObject.Add("TokenFlexMobileCode", CryptionHelper.Encrypt(PromotionCardModel.TokenFlexCode));

                // ParentOrderId is added only when a parent order id is stored, so a normal order
                // has no such key at all.
                if (!string.IsNullOrEmpty(Utils.GetStringPreferences(keyAdditionalOrderParentId)))
                {
                    jObject.Add("ParentOrderId", Utils.GetStringPreferences(keyAdditionalOrderParentId));
                }
            }
            catch (JsonException e)
            {
                // The new exception's message is the prefix plus the original stack trace, and the
                // original is not attached as the inner exception.
                throw new Exception("JSON Exception:" + e.StackTrace);
            }
            catch (Exception e)
            {
                throw new Exception("Exception:" + e.StackTrace);
            }

            return jObject;
        }

        /// <summary>
        /// Declared async void, so callers cannot await the navigation or catch its exceptions. The
        /// page is only used for its navigation stack, and the payment page gets the url, the order
        /// id and "Payments.Default".
        /// </summary>
        public static async void showWebView(ContentPage context, string url, string orderId)
        {
            await context.Navigation.PushAsync(new SecurePaymentWebViewPage(url, orderId, "Payments.Default"));
        }

        public static JObject SetMasterPassConfirmObject(Response.ResponseData purchaseResponseModel)
        {
            JObject jObject = new JObject();


            try
            {
                // Serializing and re-parsing turns the response into a JObject; a null response
                // serializes to "null", which JObject.Parse rejects, so the call throws.
                jObject.Add("Purchases", JObject.Parse(JsonConvert.SerializeObject(purchaseResponseModel)));
            }
            catch (JsonException e)
            {
                throw new Exception("JSON Exception:" + e.StackTrace);
            }
            catch (Exception e)
            {
                throw new Exception("Exception:" + e.StackTrace);
            }

            return jObject;
        }
    }
}
