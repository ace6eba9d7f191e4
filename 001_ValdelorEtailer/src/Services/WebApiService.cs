/*
 * Wraps the shop's JSON web API for the mobile app. Each internal method builds a JObject body and
 * hands it to RequestByUrlWithPostType. It then deserializes the returned string into a response
 * model and maps it onto a TaskResponse. RequestByUrlWithPostType adds a RequestInfo envelope
 * holding device, language, delivery-zone and customer identity, and posts through the lazily
 * created shared HttpClient. It turns non-success status codes and exceptions into failed
 * TaskResponses. Two static flags shared by all calls keep the server-error popup from stacking
 * and show the update-required popup at most once. Most wrappers treat ResponseInfo.Code 1 as
 * success, and they log exceptions through Utils.ExLog and return them as failures instead of
 * throwing.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Views.Partial;
using Valdelor.NotificationSDK.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Valdelor.Etailer.Services
{
    /// <summary>
    /// Every method and field here is static and the constructor does nothing, so the only state is
    /// the shared client and the two popup flags.
    /// </summary>
    public class WebApiService
    {
        /// <summary>
        /// Shared by every request; created on the first read of CurrentHttpClient and reused
        /// afterwards, unless replaced through that property's setter.
        /// </summary>
        private static HttpClient _httpClient;
        /// <summary>
        /// Set when the update-required popup is pushed. Nothing in this class clears it and it is
        /// private, so that popup appears at most once while the process lives.
        /// </summary>
        private static bool isUpdateWarningShown = false;
        /// <summary>
        /// True while the server-error popup is on screen and cleared by its OK handler, so a burst
        /// of failing requests pushes a single popup until the user dismisses it.
        /// </summary>
        private static bool isResponseFailedWarningShown = false;

        public WebApiService()
        {
        }

        /// <summary>
        /// Builds the client on first use and returns the same instance afterwards. If construction
        /// throws, the getter returns null for that read, and a later read tries again.
        /// </summary>
        public static HttpClient CurrentHttpClient
        {
            get
            {
                if (_httpClient == null)
                {
                    try
                    {
                        HttpClientHandler httpClientHandler = new HttpClientHandler();

                        _httpClient = new HttpClient(httpClientHandler);
                        // Relative URLs given to GetAsync and PostAsync below are resolved against
                        // this base address.
                        _httpClient.BaseAddress = new System.Uri(ConstantHelper.RestUrl);
                        // Five-minute limit; a slower request throws a cancellation exception,
                        // which the request methods' catch blocks turn into a failed TaskResponse.
                        _httpClient.Timeout = new TimeSpan(hours: 0, minutes: 5, seconds: 0);

                        // Every request from this client asks for JSON back, so the response
                        // bodies are read as JSON strings by the wrappers.
                        _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        // First letter of the platform name upper-cased with en-US rules, so
                        // "Android" gives "A" and "iOS" gives "I". The same letter is also sent
                        // inside RequestInfo on each POST.
                        var ApiAppId = DeviceInfo.Platform.ToString().ToUpper(new CultureInfo("en-US")).Substring(0, 1);
                        _httpClient.DefaultRequestHeaders.Add("ApiAppId", ApiAppId);
                        _httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                        // Build number of the installed app, taken from VersionTracking and sent
                        // as a header on every request.
                        _httpClient.DefaultRequestHeaders.Add("EtailerVersion", VersionTracking.CurrentBuild);
                    }
                    catch (Exception)
                    {
                        // Resets the field so the next read retries construction instead of
                        // keeping a half-configured client.
                        _httpClient = null;
                    }
                }
                return _httpClient;
            }
            // Lets other code replace the shared client; assigning null makes the next get build a
            // fresh one with the headers above.
            set => _httpClient = value;
        }

        /// <summary>
        /// Posts a body with no keys of its own and, on ResponseInfo.Code 1, returns the whole
        /// PasswordRecoverySettingsResponseModel as Data; any other code becomes a failure carrying
        /// the server's message.
        /// </summary>
        internal static async Task<TaskResponse> PaswordRecoverySettings()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                // The body is not empty on the wire: RequestByUrlWithPostType adds RequestInfo to
                // this object before sending.
                var response = await RequestByUrlWithPostType(WebApiUrl.PasswordRecoverySettings, parameters);

                if (response.IsSucceed)
                {
                    // On success Data holds the raw body string set by RequestByUrlWithPostType,
                    // so the cast to string is what every wrapper relies on.
                    resultString = (string)response.Data;

                    // Succeeded but empty: returns the freshly constructed TaskResponse rather
                    // than the transport response.
                    if (string.IsNullOrEmpty(resultString)) return result;

                    // A body that cannot be read as this model throws here and is reported through
                    // the catch below.
                    var responseResult = JsonConvert.DeserializeObject<PasswordRecoverySettingsResponseModel>(resultString);

                    // Code 1 is the success value checked by most wrappers; any other value is
                    // returned with the message the server supplied.
                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                // Transport failure: the response from RequestByUrlWithPostType already holds the
                // status text or exception message and is passed through unchanged.
                result = response;
            }
            catch (Exception ex)
            {
                // The exception is logged under a fixed tag string before its message is returned
                // as a failure; nothing is rethrown to the caller.
                await Utils.ExLog(ex, "@115551");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Lists the child categories of parentCategoryId, asking for 256-pixel images and OrderBy
        /// 0. On code 1 the whole CategoriesResponseModel is Data.
        /// </summary>
        internal static async Task<TaskResponse> GetCategoriesById(int parentCategoryId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                // The inner try swallows any exception while filling the body, so the request is
                // still sent with whatever keys were added before it.
                try
                {
                    parameters.Add("ParentId", parentCategoryId);
                    parameters.Add("ImageSize", 256);
                    parameters.Add("OrderBy", 0);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.GetCategoryURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        // Parsing into a JObject first makes malformed JSON throw into the catch.
                        // The object is then serialized back to text and deserialized into the
                        // model.
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }
                        var deserializeResponse = JsonConvert.DeserializeObject<CategoriesResponseModel>(responseResult.ToString());
                        if (deserializeResponse.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, deserializeResponse.ResponseInfo.Message);
                        return result;
                    }
                    // Succeeded with an empty body: here the transport response itself, successful
                    // with empty Data, is returned, not a new TaskResponse.
                    result = response;
                    return result;
                }
                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@456");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends the phone number and, on success, returns the raw response string as Data without
        /// parsing it, leaving deserialization to the caller.
        /// </summary>
        internal static async Task<TaskResponse> CheckMasterPass(string cellPhone)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("CellPhone", cellPhone);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.CheckMasterPass, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        // Unlike the other wrappers no model or code is checked here; any
                        // non-empty body counts as success.
                        result = new TaskResponse(true, resultString, msgShown: true);
                        return result;
                    }
                    // An empty body is turned into a failure with a fixed English message instead
                    // of the default TaskResponse.
                    result = new TaskResponse(false, "Response Html is null please try again later.");
                    return result;
                }
                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@234234");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Removes the customer address with addressId. On code 1 Data is the BaseResponInfoModel,
        /// otherwise the server's message is returned as a failure.
        /// </summary>
        internal static async Task<TaskResponse> RemoveCustomerAddresses(int addressId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    // Only the address id is sent; the customer is identified through CustomerId
                    // in the RequestInfo envelope.
                    parameters.Add("AddressId", addressId);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.RemoveCustomerAddress, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@115551");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }


        /// <summary>
        /// Sends text under the key Email together with Action 1, and returns the
        /// PasswordRecoverySmsResponseModel on code 1.
        /// </summary>
        internal static async Task<TaskResponse> SendSmsForPasswordRecovery(string text)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    // Whatever the caller passes, whether an e-mail or another identifier, goes
                    // under the Email key unchanged.
                    parameters.Add("Email", text);
                    parameters.Add("Action", 1);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.SendSmsForPaswordRecovery, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<PasswordRecoverySmsResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@115551");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Fetches one page of a carousel's content with images at 300 and 800. The body nests a
        /// PagingInfo object whose PageNumber is pageIndex and whose PageSize is
        /// Constants.SearchPageSize.
        /// </summary>
        internal static async Task<TaskResponse> AllWidgetContent(int pageIndex, int carouselId, string widgetZone)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("CarouselId", carouselId);
                    parameters.Add("ImageSize", 300);
                    parameters.Add("ImageSizeMid", 800);

                    // PagingInfo has its own try, so a failure here still leaves CarouselId and
                    // the image sizes in the body and only PagingInfo is missing.
                    JObject PagingInfo = new JObject();
                    try
                    {
                        PagingInfo.Add("PageNumber", pageIndex);
                        // Page size is shared with the search screens through
                        // Constants.SearchPageSize, so changing it changes both.
                        PagingInfo.Add("PageSize", Constants.SearchPageSize);

                        parameters.Add("PagingInfo", PagingInfo);
                    }
                    catch (Exception) { }
                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.AllWidgetContent, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    // On code 1 the whole WidgetContentByCarouselIdResponseModel is Data, paging
                    // details included.
                    var responseResult = JsonConvert.DeserializeObject<WidgetContentByCarouselIdResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@45511");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Loads the content of one widget zone with 300 and 800 image sizes. Unlike most wrappers,
        /// its failures, including caught exceptions, are created with msgShown false.
        /// </summary>
        internal static async Task<TaskResponse> GetWidgetContent(string WidgetZone)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("WidgetZone", WidgetZone);
                    parameters.Add("ImageSize", 300);
                    parameters.Add("ImageSizeMid", 800);
                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.WidgetContent, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<WidgetZoneResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    // Code failures pass msgShown false explicitly, matching the catch block
                    // below.
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message, msgShown: false);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@4511");

                result = new TaskResponse(false, ex.Message, msgShown: false);
            }
            return result;
        }

        /// <summary>
        /// On code 1 Data is only the OrderNote member of the response model, not the whole model.
        /// </summary>
        internal static async Task<TaskResponse> GetOrderNote()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.GetOrderNoteURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<OrderNoteResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        // Callers receive the note itself; SaveOrderNote below returns the same
                        // member in the same shape.
                        result = new TaskResponse(true, responseResult.OrderNote, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1151");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Copies productIds into a JArray under SelectedListDetails, next to the list id. An empty
        /// list sends an empty array; a null list throws before any request and comes back as a
        /// failure from the outer catch.
        /// </summary>
        internal static async Task<TaskResponse> RemoveShoppingListItem(int listId, List<int> productIds)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JArray parameterArray = new JArray();
                for (int i = 0; i < productIds.Count; i++)
                {
                    // Ids are added in list order as JSON integers.
                    parameterArray.Add(productIds[i]);
                }

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("ShoppingListId", listId);
                    parameters.Add("SelectedListDetails", parameterArray);


                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.DeleteShoppingListItemsURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        // Malformed JSON throws here and is reported as a failure with the
                        // exception message.
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }
                        var deserializeResponse = JsonConvert.DeserializeObject<BaseResponInfoModel>(responseResult.ToString());
                        if (deserializeResponse.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }

                        result = new TaskResponse(false, deserializeResponse.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@412");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Adds a product to the cart or updates its line. It first asks ShoppingCartHelper for the
        /// product's current cart state, so both the quantity and the note sent depend on that
        /// lookup. The body, built by Utils.CreateUpdateCartProductsParams, also carries whether
        /// the item is already in the cart.
        /// </summary>
        internal static async Task<TaskResponse> UpdateProductInCart(string productName, int productId, float quantity, int alternativeProductOption, bool updateQuantity = true, string productNote = null)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;
                // Awaited before the body is built, so the quantity sum and the note fallback
                // below use the cart state as it is now.
                var productInBasket = await ShoppingCartHelper.GetInstance.IsProductInShoppingCart(productId, false);
                var isAlreadyInCart = productInBasket.InBasket;

                // With updateQuantity the passed quantity is a delta added to the current amount:
                // 2 in the cart plus 1.5 passed sends 3.5. With it false the passed value is sent
                // as the new amount.
                if (updateQuantity)
                {
                    quantity = quantity + productInBasket.Qty;
                }

                // A null note keeps the note already on the cart line; if that is null too, a
                // single space is sent instead of null.
                if (productNote == null)
                {
                    if (productInBasket.ProductNote != null)
                    {
                        productNote = productInBasket.ProductNote;
                    }
                    else
                    {
                        productNote = " ";
                    }
                }


                // isAlreadyInCart tells the helper whether this is a new line or an update of an
                // existing one.
                var parameters = Utils.CreateUpdateCartProductsParams(productId, quantity, alternativeProductOption, isAlreadyInCart, productNote);

                var response = await RequestByUrlWithPostType(WebApiUrl.AddToCartURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }

                        // The add-to-cart analytics event is logged as soon as the body parses,
                        // before ResponseInfo.Code is checked. A null productName throws on
                        // ToString and is caught, so the call fails.
                        DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent(EventName.AddToCart,
new Dictionary<object, object> { { ParameterName.ItemId, productId.ToString() }, { ParameterName.ItemName, productName.ToString() } });

                        var deserializeResponse = JsonConvert.DeserializeObject<AddToCartResponseModel>(responseResult.ToString());
                        if (deserializeResponse.ResponseInfo.Code == 1)
                        {
                            // Only a guest without a temporary customer id can take this branch;
                            // registered users and guests who already have an id skip it.
                            if (!UserHelper.GetInstance.IsRegister && UserHelper.GetInstance.GetTemporaryCustomerId() == 0)
                            {
                                var isGuestEnableNative = Utils.GetBoolPreferences(SharedPreferancesHelper.GUEST_ADDTOCART_ENABLED);
                                if (isGuestEnableNative)
                                {
                                    // Stores the server's CustomerId as the temporary id.
                                    // RequestByUrlWithPostType then sends it as CustomerId on
                                    // later guest requests that allow it.
                                    UserHelper.GetInstance.SetTemporaryCustomerId(deserializeResponse.CustomerId);
                                }
                            }

                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, deserializeResponse.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@412");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Removes the applied discount coupon. On code 1 Data is an empty string, so callers learn
        /// only success or the server's message.
        /// </summary>
        internal static async Task<TaskResponse> DeleteDiscountCoupon()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.DeleteDicountCouponURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        // The model is not passed on; success carries just an empty string.
                        result = new TaskResponse(true, string.Empty, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1211");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends couponCode under DiscountCouponCode. Success carries an empty string as Data, and
        /// a rejected code returns the server's message.
        /// </summary>
        internal static async Task<TaskResponse> ApplyDiscountCoupon(string couponCode)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("DiscountCouponCode", couponCode);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.ApplyDiscountCouponURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, string.Empty, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1211");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Removes one cart line. The float id is cast to int, which truncates, so 12.9 is sent as
        /// 12.
        /// </summary>
        internal static async Task<TaskResponse> DeleteCartItemAsync(float itemId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    // The server receives the line id under ShoppingCartId as an integer.
                    parameters.Add("ShoppingCartId", (int)itemId);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.DeleteShoppingCartItemURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, string.Empty, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@19811");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Saves currentOrderNote. On code 1 Data is the OrderNote member of the reply rather than
        /// the text that was sent.
        /// </summary>
        internal static async Task<TaskResponse> SaveOrderNote(string currentOrderNote)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("OrderNote", currentOrderNote);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.SaveOrderNoteURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<OrderNoteResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult.OrderNote, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@111");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Looks a product up by barcode when one is given, otherwise by id. Exactly one of
        /// ProductId or Barcode goes in the body, and the endpoint is chosen by the same test.
        /// </summary>
        internal static async Task<TaskResponse> GetProductInfo(int currentProductId, string currentProductBarcode)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    // Null and empty barcodes are treated alike, so an empty string means lookup
                    // by id.
                    if (string.IsNullOrEmpty(currentProductBarcode))
                    {
                        parameters.Add("ProductId", currentProductId);
                    }

                    if (!string.IsNullOrEmpty(currentProductBarcode))
                    {
                        parameters.Add("Barcode", currentProductBarcode);
                    }

                    parameters.Add("ImageSize", 300);
                    parameters.Add("ImageSizeMid", 800);
                }
                catch (Exception) { }

                // The endpoint must match the key chosen above. For example, (42, "") posts
                // ProductId 42 to GetProductInfoURL, while (0, "869...") posts Barcode to
                // GetProductInfoByBarcodeURL.
                TaskResponse response = new TaskResponse();
                if (string.IsNullOrEmpty(currentProductBarcode))
                {
                    response = await RequestByUrlWithPostType(WebApiUrl.GetProductInfoURL, parameters);
                }
                else
                {
                    response = await RequestByUrlWithPostType(WebApiUrl.GetProductInfoByBarcodeURL, parameters);
                }

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }
                        // On code 1 the whole ProductInfoResponseModel is Data.
                        var deserializeResponse = JsonConvert.DeserializeObject<ProductInfoResponseModel>(responseResult.ToString());
                        if (deserializeResponse.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, deserializeResponse.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@451");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Empties the whole cart with a body that has no keys of its own. On code 1 Data is the
        /// ResponseInfo object, not the full model.
        /// </summary>
        internal static async Task<TaskResponse> CleanTheCartAsync()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                var response = await RequestByUrlWithPostType(WebApiUrl.DeleteShoppingCartAllItemURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1879");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the customer's shopping lists; Data on code 1 is the ShoppingList member of the
        /// model.
        /// </summary>
        internal static async Task<TaskResponse> GetShoppingList()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.GetShoppingListURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<ShoppingListResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult.ShoppingList, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns only ShoppingList.Products of the detail model, with 300 and 800 images. If a
        /// code-1 reply has no ShoppingList, reading Products throws and the call comes back as a
        /// failure.
        /// </summary>
        internal static async Task<TaskResponse> GetShoppingListProducts(long shoppingListId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    // The id is sent as a long, matching the parameter type.
                    parameters.Add("ShoppingListId", shoppingListId);
                    parameters.Add("ImageSize", 300);
                    parameters.Add("ImageSizeMid", 800);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.GetShoppingListDetailURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JsonConvert.DeserializeObject<ShoppingListDetailResponseModel>(resultString.ToString());
                        if (responseResult.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, responseResult.ShoppingList.Products, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Loads the cart with 300 and 500 images, forwarding calculateAmountOnly as
        /// CalculateAmountOnly.
        /// </summary>
        internal static async Task<TaskResponse> GetShoppingCart(bool calculateAmountOnly)
        {
            var result = new TaskResponse();
            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("ImageSize", 300);
                    parameters.Add("ImageSizeMid", 500);
                    parameters.Add("CalculateAmountOnly", calculateAmountOnly);
                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.GetShoppingCartURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        // On code 1 Data is the full ShoppingCartResponseModel.
                        var responseResult = JsonConvert.DeserializeObject<ShoppingCartResponseModel>(resultString.ToString());
                        if (responseResult.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, responseResult, msgShown: true);
                            return result;
                        }
                        // On a non-1 code the failure also carries ResponseInfo as an extra
                        // argument next to the message, so the caller can see the code too.
                        result = new TaskResponse(false, responseResult.ResponseInfo.Message, responseResult.ResponseInfo);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@891");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Adds one product to a shopping list and, on code 1, returns ResponseInfo as Data.
        /// </summary>
        internal static async Task<TaskResponse> AddProductShoppingList(int shoppingListId, int productId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("ShoppingListId", shoppingListId);
                    parameters.Add("ProductId", productId);

                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.AddProductToShoppingListItemsURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);
                        if (responseResult.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@6");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Moves the selected shopping-list items into the cart. The reply is parsed into a JObject
        /// and returned as Data without checking ResponseInfo, so callers read the code themselves.
        /// Malformed JSON throws and comes back as a failure.
        /// </summary>
        internal static async Task<TaskResponse> AddToCartShoppingList(int shoppingListId, List<int> productIds)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JArray parameterArray = new JArray();
                for (int i = 0; i < productIds.Count; i++)
                {
                    // Built the same way as in RemoveShoppingListItem: ids in list order, and an
                    // empty list becomes an empty array.
                    parameterArray.Add(productIds[i]);
                }

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("ShoppingListId", shoppingListId);
                    parameters.Add("SelectedListDetails", parameterArray);


                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.AddToCartShoppingListItemsURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var initObject = JObject.Parse(resultString);
                    // The raw JObject is handed back instead of a typed model.
                    result = new TaskResponse(true, initObject, msgShown: true);

                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@6");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Calls the permanent account-deletion endpoint with confirmation true and 500-pixel image
        /// sizes. On code 1 it returns ResponseInfo as Data.
        /// </summary>
        internal static async Task<TaskResponse> DeleteUserAcoount()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("ImageSize", 500);
                    parameters.Add("ImageSizeMid", 500);
                    parameters.Add("confirmation", true);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.PermanentlyDeleteUserAcoountURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);
                        if (responseResult.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                            return result;

                        }
                        result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;

                }
                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@6454");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Overload for int ids that checks ResponseInfo.Code. A second overload taking a long ids
        /// returns ResponseInfo without that check, and C# picks between them by the argument's
        /// type.
        /// </summary>
        internal static async Task<TaskResponse> DeleteShoppingList(int shoppingListId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("ShoppingListId", shoppingListId);
                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.DeleteShoppingListURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);
                        if (responseResult.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@6");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Asks the server to place orderId again; on code 1 Data is ResponseInfo.
        /// </summary>
        internal static async Task<TaskResponse> ReOrder(long orderId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("OrderId", orderId);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.ReOrder, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);
                        if (responseResult.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@6");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same body and result handling as ReOrder, posted to the AdditionalOrder endpoint.
        /// RequestByUrlWithPostType separately sends ParentOrderId from the
        /// keyAdditionalOrderParentId preference on every request.
        /// </summary>
        internal static async Task<TaskResponse> AdditionalOrder(long orderId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("OrderId", orderId);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.AdditionalOrder, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);
                        if (responseResult.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@6");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Builds all filters through Utils.CreateProductSearchParams, passing the nullable flags
        /// through as given. On code 1 Data is the full SearchProductResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> SearchProductByText(string keywords, int pageNumber, bool? isPromotion, float minPrice, float maxPrice, int sortOrderId, int categoryId, List<int> categories, List<int> manufacturers, bool? isFavorite = null, bool? isPurchased = null, bool? isFeatured = null)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                var parameters = Utils.CreateProductSearchParams(keywords, pageNumber, isPromotion, minPrice, maxPrice, sortOrderId, categoryId, categories, manufacturers, isFavorite, isPurchased, isFeatured);

                var response = await RequestByUrlWithPostType(WebApiUrl.SearchProductURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }
                        // The search analytics event with the keywords is logged once the body
                        // parses, before the code check, so it is logged for rejected searches as
                        // well.
                        DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent(EventName.Search, new Dictionary<object, object> { { ParameterName.SearchTerm, keywords } });

                        var deserializeResponse = JsonConvert.DeserializeObject<SearchProductResponseModel>(responseResult.ToString());
                        if (deserializeResponse.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, deserializeResponse.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@412");

                result = new TaskResponse(false, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Lists the customer's orders; on code 1 Data is the Orders member.
        /// </summary>
        internal static async Task<TaskResponse> GetOrders()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.OrderList, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<OrdersResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult.Orders, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// orderNo is sent as a string under OrderId. On code 1 Data is the OrderDetail member.
        /// </summary>
        internal static async Task<TaskResponse> GetOrderDetails(string orderNo)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("OrderId", orderNo);
                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.OrderDetails, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<OrderDetailResponseModel>(resultString.ToString());

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult.OrderDetail, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the Addresses member of the reply on code 1.
        /// </summary>
        internal static async Task<TaskResponse> GetCustomerAddresses()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.CustomerAddresses, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<CustomerAddressesResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult.Addresses, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the DeliveryZoneList member on code 1.
        /// </summary>
        internal static async Task<TaskResponse> GetDeliveryZones()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.GetZoneListURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<DeliveryZonesResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult.DeliveryZoneList, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Nests OldPassword and NewPassword inside a ChangePassword object next to RequestInfo.
        /// Any reply that deserializes counts as success with ResponseInfo as Data, so a rejection
        /// by the server is visible only through ResponseInfo.Code.
        /// </summary>
        internal static async Task<TaskResponse> ChangePasword(string oldPassword, string newPassword)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject ChangePassword = new JObject();
                JObject parameters = new JObject();
                try
                {
                    ChangePassword.Add("OldPassword", oldPassword);
                    ChangePassword.Add("NewPassword", newPassword);
                }
                catch (Exception) { }
                try
                {
                    // The nested object is attached after it is filled; if filling failed, it is
                    // attached with whatever keys were added.
                    parameters.Add("ChangePassword", ChangePassword);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.ChangePassword, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    // No code check here: callers must test ResponseInfo.Code to know whether the
                    // password was changed.
                    result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@2");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Last step of the address lookups GetCountries, GetStates, GetCounties and GetDistricts;
        /// here id is the county id. fordeliveryzone is true only for AddressTypeEnum.Delivery, and
        /// ForDeliveryAddress is forwarded as given.
        /// </summary>
        internal static async Task<TaskResponse> GetDistricts(int id, AddressTypeEnum type, bool ForDeliveryAddress)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                bool forDeliveryZone = type == AddressTypeEnum.Delivery;
                try
                {

                    parameters.Add("fordeliveryzone", forDeliveryZone);
                    parameters.Add("countyid", id);
                    parameters.Add("ForDeliveryAddress", ForDeliveryAddress);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.GetDeliveryZoneDistrictURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    JObject jObject = JObject.Parse(resultString);

                    // Only the Districts property of the reply is used. If it is missing, GetValue
                    // returns null and ToString throws, which the catch reports as a failure.
                    var districtToken = jObject.GetValue("Districts");

                    if (string.IsNullOrEmpty(districtToken.ToString())) return result;

                    // An empty array still deserializes to an empty list and is returned as
                    // success, because "[]" is not an empty string.
                    var districts = JsonConvert.DeserializeObject<List<BaseItemModel>>(districtToken.ToString());

                    result = new TaskResponse(true, districts, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@4");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Here id is the state or province id; only the Counties array of the reply is turned into
        /// BaseItemModel items.
        /// </summary>
        internal static async Task<TaskResponse> GetCounties(int id, AddressTypeEnum type, bool ForDeliveryAddress)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                bool forDeliveryZone = type == AddressTypeEnum.Delivery;
                try
                {

                    parameters.Add("fordeliveryzone", forDeliveryZone);
                    parameters.Add("stateprovinceid", id);
                    parameters.Add("ForDeliveryAddress", ForDeliveryAddress);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.GetDeliveryZoneCountyURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    JObject jObject = JObject.Parse(resultString);

                    var countiesToken = jObject.GetValue("Counties");

                    if (string.IsNullOrEmpty(countiesToken.ToString())) return result;

                    var initObject = JsonConvert.DeserializeObject<List<BaseItemModel>>(countiesToken.ToString());

                    result = new TaskResponse(true, initObject, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@3");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// The caller builds the whole body. The reply is deserialized straight into one
        /// BaseItemModel and returned as success without checking any code.
        /// </summary>
        internal static async Task<TaskResponse> GetDeliveryZone(Newtonsoft.Json.Linq.JObject parameters)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;
                var response = await RequestByUrlWithPostType(WebApiUrl.GetSelectDeliveryZoneURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var initObject = JsonConvert.DeserializeObject<BaseItemModel>(resultString);

                    result = new TaskResponse(true, initObject, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@5");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Here id is the country id; only the StateProvinces array of the reply is read.
        /// </summary>
        internal static async Task<TaskResponse> GetStates(int id, AddressTypeEnum type, bool ForDeliveryAddress)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                bool forDeliveryZone = type == AddressTypeEnum.Delivery;
                try
                {

                    parameters.Add("fordeliveryzone", forDeliveryZone);
                    parameters.Add("countryid", id);
                    parameters.Add("ForDeliveryAddress", ForDeliveryAddress);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.GetDeliveryZoneStateURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    JObject jObject = JObject.Parse(resultString);

                    var statesToken = jObject.GetValue("StateProvinces");

                    if (string.IsNullOrEmpty(statesToken.ToString())) return result;

                    var initObject = JsonConvert.DeserializeObject<List<BaseItemModel>>(statesToken.ToString());

                    result = new TaskResponse(true, initObject, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@2");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends fixed flags, fordeliveryzone true and ForDeliveryAddress false, and reads only the
        /// Countries array of the reply.
        /// </summary>
        internal static async Task<TaskResponse> GetCountries(AddressTypeEnum type)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var forDeliveryAddress = false;
                var forDeliveryZone = true;
                try
                {
                    parameters.Add("fordeliveryzone", forDeliveryZone);
                    parameters.Add("ForDeliveryAddress", forDeliveryAddress);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.GetDeliveryZoneCountryURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    JObject jObject = JObject.Parse(resultString);

                    var countriesToken = jObject.GetValue("Countries");

                    if (string.IsNullOrEmpty(countriesToken.ToString())) return result;

                    var initObject = JsonConvert.DeserializeObject<List<BaseItemModel>>(countriesToken.ToString());

                    result = new TaskResponse(true, initObject, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Posts the credentials under the lowercase keys username and password. On code 1 Data is
        /// the full CheckUserResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> AuthCustomer(string userName, string password)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("username", userName);
                    parameters.Add("password", password);

                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.AuthCheckURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<CheckUserResponseModel>(resultString.ToString());

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }


                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@2");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Loads the customer's settings; on code 1 Data is the whole
        /// CustomerSettingsResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> GetCustomerSetting()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;
                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.CustomerSettings, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<CustomerSettingsResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@2");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Reads registration form data into RegisterInfoResponseModel and returns it on code 1.
        /// </summary>
        internal static async Task<TaskResponse> GetRegisterInfo()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;
                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.RegisterInfo, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    // Deserialization errors are marked handled, so a member that cannot be
                    // converted is skipped and the rest of the model is still filled; explicit
                    // nulls are kept.
                    var responseResult = JsonConvert.DeserializeObject<RegisterInfoResponseModel>(resultString, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Include,
                        Error = delegate (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs earg)
                        {
                            earg.ErrorContext.Handled = true;
                        }
                    });

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@222");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Loads the signed-in customer's data into RegisterInfoResponseModel with the same lenient
        /// settings as GetRegisterInfo. Code 1 returns the model. Code 0 also shows the server
        /// message and signs the user out locally, and any other code is a plain failure.
        /// </summary>
        internal static async Task<TaskResponse> GetCustomerInfo()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;
                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.CustomerInfo, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<RegisterInfoResponseModel>(resultString, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Include,
                        Error = delegate (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs earg)
                        {
                            earg.ErrorContext.Handled = true;
                        }
                    });

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;

                    }
                    else if (responseResult.ResponseInfo.Code == 0)
                    {
                        // The failure result is built first and returned once the alert is
                        // dismissed; the sign-out work runs later on the main thread.
                        result = new TaskResponse(false, responseResult.ResponseInfo.Message);

                        // Awaited, so the user sees the server's message before the sign-out work
                        // is queued.
                        await App.Current.MainPage.DisplayAlert(LocalizationHelper.GetString("Warning"),
                                                        responseResult.ResponseInfo.Message,
                                                        LocalizationHelper.GetString("Ok"));

                        // Queued on the main thread and not awaited. In order, it clears the
                        // analytics user id, unregisters the user, reloads the cart, re-saves the
                        // push token with the current notification settings and restarts the app
                        // shell.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            DependencyService.Get<IFirebaseAnalyticsService>()?.SetUserId(string.Empty);
                            await UserHelper.GetInstance.UnRegisterUser();

                            ShoppingCartHelper.GetInstance.GetShoppingCart(null, true, false);
                            // The token is saved again after unregistering, so the device keeps
                            // receiving notifications as a signed-out user.
                            var notificationSettings = DependencyService.Get<INotificationManager>().GetNotificationSettings();
                            UserHelper.SaveToken(NotificationUtils.GetCurrentToken(), notificationSettings);
                            Utils.StartAppShell();
                        });
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@2222");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends eMail under Email. Any reply that deserializes is success with ResponseInfo as
        /// Data, so callers read the code to know whether the request was accepted.
        /// </summary>
        internal static async Task<TaskResponse> PasswordRecovery(string eMail)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("Email", eMail);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.ResetPassword, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);
                    result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@2");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Saves the customer with a body built by the caller, posting with isSendCustomerId false.
        /// A guest therefore sends CustomerId 0 even with a stored id, while a registered user
        /// still sends their own id.
        /// </summary>
        internal static async Task<TaskResponse> CustomerSave(Newtonsoft.Json.Linq.JObject parameters)
        {
            var result = new TaskResponse();
            try
            {
                var resultString = string.Empty;

                var response = await RequestByUrlWithPostType(WebApiUrl.CustomerSave, parameters, false);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<CustomerSaveResponseModel>(resultString);

                    // Any positive code counts as success, so 1 and 2 both return the model; 0 or
                    // a negative code fails with the server message.
                    if (responseResult.ResponseInfo.Code > 0)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@5");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Caller-built address body. Any reply that deserializes is success, with
        /// SaveAddressResponseModel as Data and no code check.
        /// </summary>
        internal static async Task<TaskResponse> SaveAddress(Newtonsoft.Json.Linq.JObject parameters)
        {
            var result = new TaskResponse();
            try
            {
                var resultString = string.Empty;

                var response = await RequestByUrlWithPostType(WebApiUrl.SaveAddress, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<SaveAddressResponseModel>(resultString);

                    result = new TaskResponse(true, responseResult, msgShown: true);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@5");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Posts with isSendCustomerId false like CustomerSave, but only code 1 counts as success
        /// here.
        /// </summary>
        internal static async Task<TaskResponse> CheckCustomer(Newtonsoft.Json.Linq.JObject parameters)
        {
            var result = new TaskResponse();
            try
            {
                var resultString = string.Empty;

                var response = await RequestByUrlWithPostType(WebApiUrl.CheckCustomer, parameters, false);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<CustomerSaveResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@5");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Fetches one address by AddressId. Any reply that deserializes is returned as success
        /// with AddressDetailResponseModel as Data.
        /// </summary>
        internal static async Task<TaskResponse> GetAddressDetails(int AddressId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("AddressId", AddressId);

                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.GetAddress, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<AddressDetailResponseModel>(resultString);

                    result = new TaskResponse(true, responseResult, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@2");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Loads address form settings; on code 1 Data is AddressSettingsResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> GetAddressSettings()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.GetAddressSettingsURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<AddressSettingsResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }
                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@2989");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Lists the available payment methods; on code 1 Data is PaymentMethodResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> GetAllPaymentMethods()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.GetPaymentMethodURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<PaymentMethodResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }

                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@6");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends the chosen method under the key from Constants.keySelectedPaymentMethod.
        /// ResponseInfo is returned as success without a code check.
        /// </summary>
        internal static async Task<TaskResponse> SavePaymentMethodSelected(string selectedMethod)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add(Constants.keySelectedPaymentMethod, selectedMethod);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.SavePaymentMethodSelectedURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@6");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Caller-built body. The reply is deserialized into PaymentMethodResponseModel and
        /// returned as success without a code check.
        /// </summary>
        internal static async Task<TaskResponse> GetRewardAmount(Newtonsoft.Json.Linq.JObject parameters)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;


                var response = await RequestByUrlWithPostType(WebApiUrl.GetRewardAmount, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<PaymentMethodResponseModel>(resultString.ToString());

                    result = new TaskResponse(true, responseResult, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@6");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Plain GET through the shared client, with no RequestInfo envelope, logging or update
        /// check. On a non-success status it returns the default TaskResponse; only exceptions
        /// produce a failure carrying their message.
        /// </summary>
        public static async Task<TaskResponse> RequestByUrlWithGetType(string url)
        {
            var result = new TaskResponse();

            var resultString = string.Empty;

            try
            {
                var response = await CurrentHttpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    resultString = await response.Content.ReadAsStringAsync();
                    // On success Data is the raw body string, the same shape the POST path
                    // produces.
                    result = new TaskResponse(true, resultString, msgShown: true);
                }
            }
            catch (Exception e)
            {
                result = new TaskResponse(false, e.Message);
            }

            return result;
        }

        /// <summary>
        /// Single transport path for the wrappers above. It adds RequestInfo to the caller's
        /// JObject, which changes that object; JObject.Add throws on an existing name, so posting
        /// the same object twice fails in the outer catch. Success carries the raw body as Data, a
        /// bad status yields a failure holding the status text, and exceptions yield a failure with
        /// msgShown false.
        /// </summary>
        public static async Task<TaskResponse> RequestByUrlWithPostType(string url, JObject parameters, bool isSendCustomerId = true)
        {
            TaskResponse result = new TaskResponse();
            var resultString = string.Empty;
            try
            {
                // Rebuilt on every call, so preference changes such as language or delivery zone
                // take effect on the next request.
                JObject requestInfo = new JObject();
                // If reading a preference or device property throws, the request is still sent
                // with the RequestInfo fields added before the failure.
                try
                {
                    var ApiAppId = DeviceInfo.Platform.ToString().ToUpper(new CultureInfo("en-US")).Substring(0, 1);
                    // Formatted as V:<version> B:<build> from the installed app, fuller than the
                    // build-only header set on the client.
                    var version = string.Concat("V:", VersionTracking.CurrentVersion, " B:", VersionTracking.CurrentBuild);

                    // StoreId is fixed at 1 for every request.
                    requestInfo.Add("StoreId", 1);
                    requestInfo.Add("ApiAppId", ApiAppId);
                    requestInfo.Add("ApiKey", "DENEME");
                    // Language and DeliveryZone are int preferences read at call time.
                    requestInfo.Add("Language", Utils.GetIntPreferences(Constants.keyLanguageId));
                    requestInfo.Add("ClientVersion", version);
                    requestInfo.Add("Process", string.Empty);

                    // Device maker, model and OS version are sent with each request.
                    requestInfo.Add("DeviceManufacturer", DeviceInfo.Manufacturer);
                    requestInfo.Add("DeviceModel", DeviceInfo.Model);
                    requestInfo.Add("DeviceOSVersion", DeviceInfo.VersionString);

                    requestInfo.Add("DeliveryZone", Utils.GetIntPreferences(Constants.keyDeliveryZoneId));
                    // A guest with a temporary id above 0 sends that id when isSendCustomerId is
                    // true; other guests send the keyCurrentCustomerId preference, or 0 when the
                    // flag is false. A registered user always sends their own id. For example, a
                    // guest with temporary id 57 and the flag false gets 0.
                    requestInfo.Add("CustomerId", !UserHelper.GetInstance.IsRegister && UserHelper.GetInstance.GetTemporaryCustomerId() > 0 && isSendCustomerId ?
                        UserHelper.GetInstance.GetTemporaryCustomerId() : !UserHelper.GetInstance.IsRegister ? isSendCustomerId
                                    ? Utils.GetIntPreferences(Constants.keyCurrentCustomerId) : 0 : UserHelper.GetInstance.GetUserCustomerId());


                    // The parent order id is stored as a string preference. Empty gives 0,
                    // otherwise Convert.ToInt32 runs; a non-numeric value throws and ends the
                    // envelope at this point.
                    requestInfo.Add("ParentOrderId", string.IsNullOrEmpty(Utils.GetStringPreferences(Constants.keyAdditionalOrderParentId)) ? 0 : Convert.ToInt32(Utils.GetStringPreferences(Constants.keyAdditionalOrderParentId)));


                    // Unlike CustomerId, this ignores the temporary id and isSendCustomerId:
                    // guests always send the keyCurrentCustomerId preference.
                    requestInfo.Add("CurrentCustomerId", (!UserHelper.GetInstance.IsRegister) ? Utils.GetIntPreferences(Constants.keyCurrentCustomerId) : UserHelper.GetInstance.GetUserCustomerId());



                }
                catch (Exception) { }

                // Attached after the envelope is built, so the posted JSON is the caller's keys
                // plus RequestInfo in one object.
                parameters.Add("RequestInfo", requestInfo);
                string jsonString = JsonConvert.SerializeObject(parameters);
                try
                {
                    // A null client from CurrentHttpClient throws here and is caught just below.
                    var response = await CurrentHttpClient.PostAsync(url, new StringContent(jsonString, Encoding.UTF8, "application/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        resultString = await response.Content.ReadAsStringAsync();

                        result = new TaskResponse(true, resultString, msgShown: true);
                    }
                    else
                    {
                        // Failure text looks like "StatusCode: 500", a newline, then
                        // "ReasonPhrase: Internal Server Error"; msgShown is false.
                        result = new TaskResponse(false, "StatusCode: " + ((int)response.StatusCode).ToString() + "\n" + "ReasonPhrase: " + response.ReasonPhrase, msgShown: false);

                        // Only the first failure pushes the warning popup; later failures while it
                        // is open just return their result.
                        if (!isResponseFailedWarningShown)
                        {
                            ShowResponseFailedWindow(response);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Network errors and the client timeout land here. The outer catch covers
                    // errors before sending, such as a null parameters object or a RequestInfo key
                    // already present.
                    result = new TaskResponse(false, e.Message, null, false);

                }
            }
            catch (Exception e)
            {
                result = new TaskResponse(false, e.Message, null, false);
            }
            // Runs for every outcome. CheckResponseForUpdate contains no await, so it completes
            // before the result is returned even though its task is not awaited.
            CheckResponseForUpdate(result);
            return result;
        }

        /// <summary>
        /// Scans a successful body for ResponseInfo.Code -999 and, the first time it appears, shows
        /// the update popup. Bodies that do not deserialize are ignored, as are failures without
        /// string data.
        /// </summary>
        public static async Task CheckResponseForUpdate(TaskResponse response)
        {
            var result = (string)response.Data;

            if (!string.IsNullOrEmpty(result))
            {
                try
                {
                    var deserializeResponse = JsonConvert.DeserializeObject<BaseResponInfoModel>(result);
                    // -999 is checked before the flag, but the popup is pushed at most once
                    // because the flag stays set afterwards.
                    if (deserializeResponse.ResponseInfo.Code == -999 && !isUpdateWarningShown)
                    {
                        ShowUpdateReqiredWindow();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Sets the flag before pushing, so failures that finish meanwhile see it at once. It then
        /// pushes a modal with a localized message, the status enum name such as
        /// InternalServerError, and an animation file; OK runs ResponseFailOk_Clicked.
        /// </summary>
        static async void ShowResponseFailedWindow(HttpResponseMessage response)
        {
            isResponseFailedWarningShown = true;
            string responseError = LocalizationHelper.GetString("UnableProcessTransaction") + Environment.NewLine + "StatusCode: " + response.StatusCode.ToString();

            await App.Current.MainPage.Navigation.PushModalAsync(new CustomPopUp(CustomPopUp.PopupTypeEnum.Animation, CustomPopUp.HeaderType.Warning, responseError,
                                         null, null, null, "weareworkingonit.json", LocalizationHelper.GetString("Ok"), null, null, ResponseFailOk_Clicked, null, null, true));
        }

        /// <summary>
        /// Clears the flag so the next failed request can show the popup again.
        /// </summary>
        static async void ResponseFailOk_Clicked(object sender, EventArgs e)
        {
            isResponseFailedWarningShown = false;
        }

        /// <summary>
        /// Marks the update popup as shown for the rest of the process, then pushes a modal whose
        /// title starts with the current version and build; its button runs ForceToUpdate.
        /// </summary>
        static async void ShowUpdateReqiredWindow()
        {
            isUpdateWarningShown = true;
            var version = string.Concat("V:", VersionTracking.CurrentVersion, " B:", VersionTracking.CurrentBuild);


            await App.Current.MainPage.Navigation.PushModalAsync(new CustomPopUp(CustomPopUp.PopupTypeEnum.Basic, CustomPopUp.HeaderType.Success,
                                         version + " " + LocalizationHelper.GetString("NeedToUpdateTitle"), LocalizationHelper.GetString("NeedToUpdateDescription"),
                                         null, null, null, LocalizationHelper.GetString("Update"), null, null, ForceToUpdate, null, null, false));
        }

        /// <summary>
        /// Opens the store page matching Device.RuntimePlatform; on any platform other than iOS and
        /// Android the button does nothing.
        /// </summary>
        private static async void ForceToUpdate(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                await Utils.OpenBrowser(ConstantHelper.IosStoreUrl);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                await Utils.OpenBrowser(ConstantHelper.AndroidStoreUrl);
            }
        }

        /// <summary>
        /// Sends list.Id as ShoppingListId and list.Description as ShoppingListName. On code 1 Data
        /// is ResponseInfo.
        /// </summary>
        internal static async Task<TaskResponse> SaveShoppingList(ShoppingListModel list)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("ShoppingListId", list.Id);
                    parameters.Add("ShoppingListName", list.Description);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.SaveShoppingListURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);
                        if (responseResult.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@5");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Lists the available languages; on code 1 Data is the whole LanguageResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> GetLanguages()
        {
            var result = new TaskResponse();
            var currentLanguage = CultureInfo.CurrentUICulture;

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.GetLanguagesURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<LanguageResponseModel>(resultString.ToString());

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@5");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Loads delivery time slots; on code 1 Data is DeliveryTimesResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> GetDeliveryTimes()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                // Only for this one App.AppCustomer value does the body carry IgnoreYear, and it
                // is sent as the string "true", not a JSON boolean.
                if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zalmera)
                {
                    try
                    {
                        parameters.Add("IgnoreYear", "true");
                    }
                    catch (Exception) { }
                }

                var response = await RequestByUrlWithPostType(WebApiUrl.GetDeliveryTimesURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<DeliveryTimesResponseModel>(resultString.ToString());

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;

                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@5");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Lists shipping addresses. Code failures are created with msgShown true, where most
        /// wrappers omit that argument.
        /// </summary>
        internal static async Task<TaskResponse> GetShippingAddresses()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.GetShippingAddressesURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<ShippingAddressResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message, msgShown: true);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetShippingAddresses for invoice addresses, including msgShown true on code
        /// failures.
        /// </summary>
        internal static async Task<TaskResponse> GetInvoiceAddresses()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.GetInvoiceAddressesURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<InvoiceAddressResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message, msgShown: true);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends the address under the lowercase key selectedaddressid. ResponseInfo is returned as
        /// success without a code check.
        /// </summary>
        internal static async Task<TaskResponse> SaveBillingAddress(long AddressId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                Newtonsoft.Json.Linq.JObject parameters = new Newtonsoft.Json.Linq.JObject();
                try
                {
                    parameters.Add("selectedaddressid", AddressId);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.SaveBillingInfoAddressesURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Same key as SaveBillingAddress plus IsFastDelivery, which defaults to false;
        /// ResponseInfo is returned without a code check.
        /// </summary>
        internal static async Task<TaskResponse> SaveDeliveryAddress(long AddressId, bool isFastDelivery = false)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                Newtonsoft.Json.Linq.JObject parameters = new Newtonsoft.Json.Linq.JObject();
                try
                {
                    parameters.Add("selectedaddressid", AddressId);
                    parameters.Add("IsFastDelivery", isFastDelivery);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.SaveShippingAddress, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// selectedTime goes to SelectedDayIndex and selectedHour to SelectedDeliveryTimeId. The
        /// reply's ResponseInfo is returned without a code check.
        /// </summary>
        internal static async Task<TaskResponse> SaveDeliveryTime(int selectedTime, int selectedHour)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                Newtonsoft.Json.Linq.JObject parameters = new Newtonsoft.Json.Linq.JObject();
                try
                {
                    parameters.Add("SelectedDayIndex", selectedTime);
                    parameters.Add("SelectedDeliveryTimeId", selectedHour);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.SaveDeliveryTimeSelectedURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    result = new TaskResponse(true, responseResult.ResponseInfo, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Builds the body with ConfirmOrderModel.SetConfirmObject given three empty strings, and
        /// posts to the same endpoint as OrderConfirm below. Code 1 returns the
        /// OrderConfirmResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> CheckoutOrderConfirm()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                var response = await RequestByUrlWithPostType(WebApiUrl.OrderConfirm, ConfirmOrderModel.SetConfirmObject("", "", ""));

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<OrderConfirmResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message, msgShown: true);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Posts a caller-built body to a caller-given URL. Here code 0 is success and any other
        /// code a failure, unlike the code-1 rule of the other order calls; both results use
        /// msgShown true.
        /// </summary>
        internal static async Task<TaskResponse> MasterPassCheckoutOrderConfirm(string url, Newtonsoft.Json.Linq.JObject parameters)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                var response = await RequestByUrlWithPostType(url, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<OrderConfirmResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 0)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message, msgShown: true);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends orderId as a string under OrderId. On code 1 Data is CheckOrderResponseModel, and
        /// code failures use msgShown true.
        /// </summary>
        internal static async Task<TaskResponse> CheckOrder(string orderId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("OrderId", orderId);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.CheckOrder, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<CheckOrderResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;

                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message, msgShown: true);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// UseReward defaults to false. On code 1 Data is only the OrderDetail member of
        /// GetOrderSummaryModel.
        /// </summary>
        internal static async Task<TaskResponse> GetOrderSummary(bool UseReward = false)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;
                JObject parameters = new JObject();
                try
                {
                    parameters.Add("UseReward", UseReward);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.GetOrderSummary, parameters);
                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<GetOrderSummaryModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult.OrderDetail, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// The caller supplies the whole confirmation body; code 1 returns the
        /// OrderConfirmResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> OrderConfirm(Newtonsoft.Json.Linq.JObject parameters)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                var response = await RequestByUrlWithPostType(WebApiUrl.OrderConfirm, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<OrderConfirmResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@111");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends the chosen packing id and returns the whole BaseResponInfoModel as success without
        /// checking its code.
        /// </summary>
        internal static async Task<TaskResponse> SetTransferPackingChoose(int TransferPackingId)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("TransferPackingId", TransferPackingId);

                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.SetTransferPackingChoose, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    result = new TaskResponse(true, responseResult, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Picked for long ids. Any reply that deserializes is success with ResponseInfo as Data,
        /// unlike the int overload, which requires code 1.
        /// </summary>
        internal static async Task<TaskResponse> DeleteShoppingList(long shoppingListId)
        {
            var result = new TaskResponse();


            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("ShoppingListId", shoppingListId);
                }
                catch (Exception) { }


                var response = await RequestByUrlWithPostType(WebApiUrl.DeleteShoppingListURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;
                    var initObject = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);
                    result = new TaskResponse(true, initObject.ResponseInfo, msgShown: true);
                    return result;

                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1211");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Caller-built body; on code 1 Data is ResponseInfo, otherwise the server's message is
        /// returned.
        /// </summary>
        internal static async Task<TaskResponse> CheckSMSCode(Newtonsoft.Json.Linq.JObject parameters)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;


                var response = await RequestByUrlWithPostType(WebApiUrl.CheckSMSCode, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    BaseResponInfoModel deserializeResponse = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    if (deserializeResponse.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, deserializeResponse.ResponseInfo, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, deserializeResponse.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@5");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same handling as CheckSMSCode, against the ResendSMSCode endpoint.
        /// </summary>
        internal static async Task<TaskResponse> ResendSMSCode(Newtonsoft.Json.Linq.JObject parameters)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;


                var response = await RequestByUrlWithPostType(WebApiUrl.ResendSMSCode, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (string.IsNullOrEmpty(resultString)) return result;

                    BaseResponInfoModel deserializeResponse = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    if (deserializeResponse.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, deserializeResponse.ResponseInfo, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, deserializeResponse.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@5");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Lists order cancellation reasons; on code 1 Data is the whole
        /// OrderCancelReasonsResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> GetCancelReasons()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();


                var response = await RequestByUrlWithPostType(WebApiUrl.GetOrderCancelReasons, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<OrderCancelReasonsResponseModel>(resultString);

                    if (responseResult.ResponseInfo.Code == 1)
                    {
                        result = new TaskResponse(true, responseResult, msgShown: true);
                        return result;
                    }
                    result = new TaskResponse(false, responseResult.ResponseInfo.Message);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Submits a cancellation for OrderId with ReasonId. reasonDescription defaults to a single
        /// space, and the reply is returned as success without a code check.
        /// </summary>
        internal static async Task<TaskResponse> SetOrderCancelReasonChoose(int OrderId, int ReasonId, string reasonDescription = " ")
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {

                    parameters.Add("OrderId", OrderId);
                    parameters.Add("ReasonId", ReasonId);
                    parameters.Add("ReasonDescription", reasonDescription);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.SubmitOrderCancel, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (string.IsNullOrEmpty(resultString)) return result;

                    var responseResult = JsonConvert.DeserializeObject<BaseResponInfoModel>(resultString);

                    result = new TaskResponse(true, responseResult, msgShown: true);
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Success is decided by the model's Sucess flag rather than ResponseInfo.Code, and a
        /// failure message comes from its top-level Message.
        /// </summary>
        internal static async Task<TaskResponse> DeleteUserUpdatedGenericAttribude(string cellPhone)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("CellPhone", cellPhone);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.DeleteUserUpdatedGenericAttribude, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }


                        // The body is parsed, serialized back, and read as
                        // CheckMasterPassResponseModel, the shape these phone-number calls share.
                        var deserializeResponse = JsonConvert.DeserializeObject<CheckMasterPassResponseModel>(responseResult.ToString());

                        if (deserializeResponse.Sucess)
                        {
                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, deserializeResponse.Message);
                        return result;

                    }

                    result = response;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@893244");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same Sucess-flag handling as DeleteUserUpdatedGenericAttribude, posted to the
        /// CustomerUnlink endpoint.
        /// </summary>
        internal static async Task<TaskResponse> CustomerUnlinkOnMasterpass(string cellPhone)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("CellPhone", cellPhone);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.CustomerUnlink, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }


                        var deserializeResponse = JsonConvert.DeserializeObject<CheckMasterPassResponseModel>(responseResult.ToString());

                        if (deserializeResponse.Sucess)
                        {
                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, deserializeResponse.Message);
                        return result;
                    }

                    result = response;
                    return result;
                }
                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@234899234");

                result = new TaskResponse(false, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same Sucess-flag handling again for this endpoint; the catch uses named arguments, which
        /// is the same (success, msg) call as elsewhere.
        /// </summary>
        internal static async Task<TaskResponse> ReGeneredMasterpasTlvToken(string cellPhone)
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();
                try
                {
                    parameters.Add("CellPhone", cellPhone);
                }
                catch (Exception) { }

                var response = await RequestByUrlWithPostType(WebApiUrl.ReGeneredMasterpasTlvToken, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;

                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }

                        var deserializeResponse = JsonConvert.DeserializeObject<CheckMasterPassResponseModel>(responseResult.ToString());

                        if (deserializeResponse.Sucess)
                        {
                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, deserializeResponse.Message);
                        return result;
                    }

                    result = response;
                    return result;
                }
                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@234234");

                result = new TaskResponse(success: false, msg: ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Loads slider campaigns. The parsed JObject is not reused: after parsing succeeds, the
        /// original string is deserialized into CampaignResponseModel.
        /// </summary>
        internal static async Task<TaskResponse> GetCampaigns()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.SliderCampaignsURL, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        // Malformed JSON throws here, so only well-formed bodies reach
                        // deserialization.
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }

                        var deserializeResponse = JsonConvert.DeserializeObject<CampaignResponseModel>(resultString);

                        if (deserializeResponse.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, deserializeResponse.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@545454");

                result = new TaskResponse(success: false, msg: ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same parse-then-deserialize handling as GetCampaigns, into SettingsResponseModel; on
        /// code 1 Data is the full settings model.
        /// </summary>
        internal static async Task<TaskResponse> GetAllSettings()
        {
            var result = new TaskResponse();

            try
            {
                var resultString = string.Empty;

                JObject parameters = new JObject();

                var response = await RequestByUrlWithPostType(WebApiUrl.GetAllsettings, parameters);

                if (response.IsSucceed)
                {
                    resultString = (string)response.Data;
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        var responseResult = JObject.Parse(resultString);
                        if (responseResult == null)
                        {
                            return result;
                        }
                        var deserializeResponse = JsonConvert.DeserializeObject<SettingsResponseModel>(resultString);

                        if (deserializeResponse.ResponseInfo.Code == 1)
                        {
                            result = new TaskResponse(true, deserializeResponse, msgShown: true);
                            return result;
                        }
                        result = new TaskResponse(false, deserializeResponse.ResponseInfo.Message);
                        return result;
                    }
                    result = response;
                    return result;
                }

                result = response;
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@545454");

                result = new TaskResponse(success: false, msg: ex.Message);
            }
            return result;
        }
    }
}
