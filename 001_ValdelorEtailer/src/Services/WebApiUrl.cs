/*
 * Holds the endpoint addresses the app calls, each built by appending a relative path to
 * ConstantHelper.RestUrl. The fields are static, so every string is concatenated once, when
 * WebApiUrl is first used, and then shared by all callers. Changing RestUrl after that leaves
 * these values as they were. The fields are public and not readonly, so any code can reassign one
 * at run time. Most paths sit under "api/" grouped by area, while those from CheckMasterPass
 * onward start with their own top-level segments.
 */
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Services
{
    public static class WebApiUrl
    {

        /// <summary>
        /// String concatenation adds no separator, so each path depends on RestUrl ending with the
        /// slash it needs. If RestUrl ends in "/", AuthCheckURL ends in
        /// "/api/customer/authcustomer" with one slash at the join.
        /// </summary>
        public static string AuthCheckURL = ConstantHelper.RestUrl + "api/customer/authcustomer";
        public static string SearchProductURL = ConstantHelper.RestUrl + "api/catalog/productsearch";

        /// <summary>
        /// The directory group names the zone levels from countries through state provinces and
        /// counties to districts, plus a selection endpoint. These fields are only addresses, so
        /// the order in which they are requested is set by their callers.
        /// </summary>
        public static string GetDeliveryZoneCountryURL = ConstantHelper.RestUrl + "api/directory/countries";
        public static string GetDeliveryZoneStateURL = ConstantHelper.RestUrl + "api/directory/stateprovinces";
        public static string GetDeliveryZoneCountyURL = ConstantHelper.RestUrl + "api/directory/counties";
        public static string GetDeliveryZoneDistrictURL = ConstantHelper.RestUrl + "api/directory/districts";
        public static string GetSelectDeliveryZoneURL = ConstantHelper.RestUrl + "api/directory/selectdeliveryzone";

        public static string GetCategoryURL = ConstantHelper.RestUrl + "api/catalog/categories";
        public static string RemoveCustomerAddress = ConstantHelper.RestUrl + "api/address/removeaddress";

        /// <summary>
        /// Cart endpoints share the "api/shoppingcart/" prefix. Paths are sent with exactly the
        /// casing written here.
        /// </summary>
        public static string AddToCartURL = ConstantHelper.RestUrl + "api/shoppingcart/addtocart";
        public static string GetShoppingCartURL = ConstantHelper.RestUrl + "api/shoppingcart/customershoppingcart";
        public static string DeleteShoppingCartItemURL = ConstantHelper.RestUrl + "api/shoppingcart/RemoveItemFromCart";
        public static string DeleteShoppingCartAllItemURL = ConstantHelper.RestUrl + "api/shoppingcart/ClearCart";

        public static string ApplyDiscountCouponURL = ConstantHelper.RestUrl + "api/shoppingcart/applydiscountcoupon";

        public static string ReOrder = ConstantHelper.RestUrl + "api/shoppingcart/reorder";

        public static string GetAddressSettingsURL = ConstantHelper.RestUrl + "api/address/addresssettings";

        /// <summary>
        /// Checkout addresses come in get and save pairs under "api/checkout/", with billing here
        /// and shipping just below.
        /// </summary>
        public static string GetInvoiceAddressesURL = ConstantHelper.RestUrl + "api/checkout/billinginfos";
        public static string SaveBillingInfoAddressesURL = ConstantHelper.RestUrl + "api/checkout/savebillinginfo";

        public static string GetShippingAddressesURL = ConstantHelper.RestUrl + "api/checkout/ShippingAddressInfos";
        public static string SaveShippingAddress = ConstantHelper.RestUrl + "api/checkout/SaveShippingAddress";

        /// <summary>
        /// Pairs with ApplyDiscountCouponURL above, and references must use the field name exactly
        /// as spelled.
        /// </summary>
        public static string DeleteDicountCouponURL = ConstantHelper.RestUrl + "api/shoppingcart/removediscountcoupon";

        /// <summary>
        /// Delivery days and payment methods each have a get and a save endpoint, followed by the
        /// order summary and confirmation addresses.
        /// </summary>
        public static string GetDeliveryTimesURL = ConstantHelper.RestUrl + "api/checkout/DeliverableDays";

        public static string SaveDeliveryTimeSelectedURL = ConstantHelper.RestUrl + "api/checkout/SaveDeliveryTime";

        public static string GetPaymentMethodURL = ConstantHelper.RestUrl + "api/checkout/PaymentMethods";
        public static string SavePaymentMethodSelectedURL = ConstantHelper.RestUrl + "api/checkout/SavePaymentMethods";

        public static string GetOrderSummary = ConstantHelper.RestUrl + "api/checkout/OrderSummary";

        public static string OrderConfirm = ConstantHelper.RestUrl + "api/checkout/OrderConfirm";

        /// <summary>
        /// Order history and details use the customer prefix rather than the checkout one.
        /// </summary>
        public static string OrderList = ConstantHelper.RestUrl + "api/customer/orders";

        public static string OrderDetails = ConstantHelper.RestUrl + "api/customer/orderDetails";

        public static string CustomerInfo = ConstantHelper.RestUrl + "api/customer/CustomerInfo";

        public static string CustomerSettings = ConstantHelper.RestUrl + "api/customer/customersettings";

        public static string CustomerLastOrderDeliveryInfoURL = ConstantHelper.RestUrl + "api/Directory/CustomerLastOrderDeliveryZoneInfo";
        public static string RegisterInfo = ConstantHelper.RestUrl + "api/customer/NewCustomerRegisterInfo";

        public static string CustomerSave = ConstantHelper.RestUrl + "api/customer/CustomerSave";

        public static string ChangePassword = ConstantHelper.RestUrl + "api/customer/ChangePassword";


        /// <summary>
        /// Address listing, single fetch and save sit under "api/address/", alongside
        /// RemoveCustomerAddress declared earlier.
        /// </summary>
        public static string CustomerAddresses = ConstantHelper.RestUrl + "api/address/CustomerAddresses";

        public static string GetAddress = ConstantHelper.RestUrl + "api/address/GetAddress";

        public static string SaveAddress = ConstantHelper.RestUrl + "api/address/SaveAddress";

        public static string ResetPassword = ConstantHelper.RestUrl + "api/customer/Passwordrecovery";

        /// <summary>
        /// Crash reports go to a separate logging route.
        /// </summary>
        public static string CrashLogUrl = ConstantHelper.RestUrl + "api/logging/CrashLogging";

        /// <summary>
        /// Products can be fetched by id, fetched by barcode, or resolved from a barcode to an id
        /// only.
        /// </summary>
        public static string GetProductInfoURL = ConstantHelper.RestUrl + "api/catalog/GetProductById";

        public static string GetProductInfoByBarcodeURL = ConstantHelper.RestUrl + "api/catalog/GetProductByBarcode";
        public static string GetProductIdByBarcodeURL = ConstantHelper.RestUrl + "api/catalog/GetProductIdByBarcode";

        public static string SaveOrderNoteURL = ConstantHelper.RestUrl + "api/Checkout/SaveCustomerOrderNote";
        public static string GetOrderNoteURL = ConstantHelper.RestUrl + "api/Checkout/GetCustomerOrderNote";

        public static string GetZoneListURL = ConstantHelper.RestUrl + "api/Directory/GetZones";
        /// <summary>
        /// By its path this field addresses the common contact-message route, and the path, not the
        /// name, decides which route is called.
        /// </summary>
        public static string SendZoneListURL = ConstantHelper.RestUrl + "api/Common/SendContactMessage";

        /// <summary>
        /// Seven shopping-list endpoints share the "api/Customer/" prefix and cover listing,
        /// details, save, deletion, and moving items to the cart.
        /// </summary>
        public static string GetShoppingListURL = ConstantHelper.RestUrl + "api/Customer/GetCustomerShoppingList";
        public static string GetShoppingListDetailURL = ConstantHelper.RestUrl + "api/Customer/GetShoppingListDetails";
        public static string SaveShoppingListURL = ConstantHelper.RestUrl + "api/Customer/SaveCustomerShoppingList";
        public static string DeleteShoppingListURL = ConstantHelper.RestUrl + "api/Customer/ShoppingListDelete";
        public static string DeleteShoppingListItemsURL = ConstantHelper.RestUrl + "api/Customer/DeleteShoppingListDetail";
        public static string AddToCartShoppingListItemsURL = ConstantHelper.RestUrl + "api/Customer/AddToCartShoppingListDetail";
        public static string AddProductToShoppingListItemsURL = ConstantHelper.RestUrl + "api/Customer/AddProductToShoppingList";

        public static string CheckCustomer = ConstantHelper.RestUrl + "api/customer/CheckCustomerIsValid";

        public static string CheckOrder = ConstantHelper.RestUrl + "api/checkout/CheckOrder";

        public static string GetRewardAmount = ConstantHelper.RestUrl + "api/checkout/GetReward";

        public static string SetTransferPackingChoose = ConstantHelper.RestUrl + "api/shoppingcart/SetTransferPackingChoose";

        public static string GetLanguagesURL = ConstantHelper.RestUrl + "api/common/GetLanguages";

        /// <summary>
        /// SMS code checking, sending for password recovery, resending, and recovery settings all
        /// sit under "api/customer/".
        /// </summary>
        public static string CheckSMSCode = ConstantHelper.RestUrl + "api/customer/CheckSMSCode";

        public static string SendSmsForPaswordRecovery = ConstantHelper.RestUrl + "api/customer/SendSmsForPaswordRecovery";

        public static string ResendSMSCode = ConstantHelper.RestUrl + "api/customer/ResendSMSCode";

        public static string PasswordRecoverySettings = ConstantHelper.RestUrl + "api/customer/PasswordRecoverySettings";

        /// <summary>
        /// WidgetContent and AllWidgetContent differ only in the trailing "all" of their catalog
        /// path.
        /// </summary>
        public static string WidgetContent = ConstantHelper.RestUrl + "api/catalog/getwidgetcontent";

        public static string AdditionalOrder = ConstantHelper.RestUrl + "api/checkout/additionalorder";

        public static string AllWidgetContent = ConstantHelper.RestUrl + "api/catalog/getwidgetcontentall";

        public static string GetOrderCancelReasons = ConstantHelper.RestUrl + "/api/customer/getordercancelreasons";
        public static string SubmitOrderCancel = ConstantHelper.RestUrl + "/api/customer/submitordercancel";

        public static string PermanentlyDeleteUserAcoountURL = ConstantHelper.RestUrl + "api/customer/permanentdeletecustomer";

        public static string SliderCampaignsURL = ConstantHelper.RestUrl + "api/catalog/getslidercampaigns";

        public static string GetAllsettings = ConstantHelper.RestUrl + "api/common/GetAllsettings";

        /// <summary>
        /// From here on the paths skip "api/" and join a controller-style segment to an action, so
        /// CheckMasterPass ends in "checkmasterpassmobile/checkmasterpass".
        /// </summary>
        public static string CheckMasterPass = ConstantHelper.RestUrl + "checkmasterpassmobile/checkmasterpass";

        public static string RegisterMasterPass = ConstantHelper.RestUrl + "registerMasterpassMobile/RegisterMasterpass";

        public static string OtpFormMasterPass = ConstantHelper.RestUrl + "OtpFormMasterpassMobile/OtpFormMasterpass";

        public static string CardLinkMasterpass = ConstantHelper.RestUrl + "CardToLinkMasterpassMobile/CardToLinkMasterpass";
        public static string CardListMasterpass = ConstantHelper.RestUrl + "CardListMasterpassMobile/CardListMasterpass";
        public static string DeleteCardFromMasterpass = ConstantHelper.RestUrl + "DeleteCardMasterpassMobile/DeleteCardMasterpass";

        public static string PurchaseMasterpass = ConstantHelper.RestUrl + "PurchaseMasterpassMobile/PurchaseMasterpass";

        /// <summary>
        /// This field and the next three share the PaymentMasterPass segment, written with
        /// differing capitalisation.
        /// </summary>
        public static string MasterpassOrderConfirm = ConstantHelper.RestUrl + "PaymentMasterPass/SuccessPurchaseForMobile";

        public static string ReGeneredMasterpasTlvToken = ConstantHelper.RestUrl + "PaymentMasterpass/ReGeneredMasterpasTlvToken";

        public static string DeleteUserUpdatedGenericAttribude = ConstantHelper.RestUrl + "PaymentMasterpass/DeleteUserUpdatedGenericAttribude";

        public static string CustomerUnlink = ConstantHelper.RestUrl + "PaymentMasterPass/CustomerUnlink";

        /// <summary>
        /// The final route is written entirely in lower case, with segment
        /// "updateusermasterpassmobile" and action "updateuser".
        /// </summary>
        public static string UpdateUserMasterpassMobilePhone = ConstantHelper.RestUrl + "updateusermasterpassmobile/updateuser";
    }
}
