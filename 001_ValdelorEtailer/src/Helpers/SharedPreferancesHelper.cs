/*
 * Holds the key strings under which customer, delivery-zone, search-history, reward, badge and
 * guest-cart values are stored. The class has no behaviour. The fields are static but not
 * readonly, so any assignment changes the key for every reader. Values are saved under these exact
 * strings, so changing one leaves data already stored under the old key out of reach.
 */
using Valdelor.Etailer.Models;

namespace Valdelor.Etailer.Helpers
{
    public class SharedPreferancesHelper
	{
		public SharedPreferancesHelper()
		{
		}

        public static string DELIVERY_ZONE_ID_KEY = "DeliveryZoneId";
        public static string DELIVERY_ZONE_NAME_KEY = "DeliveryZoneName";

        public static string CUSTOMER_ID_KEY = "CustomerId";
        public static string CUSTOMER_EPOSTA_KEY = "CustomerEposta";
        public static string CUSTOMER_NAME_KEY = "CustomerName";
        public static string CUSTOMER_SURNAME_KEY = "CustomerSurName";
        public static string CUSTOMER_PHONE_KEY = "CustomerPhone";

        public static string DELIVERY_ZONE_DISTRICT_NAME_KEY = "DistrictName";
        public static string DELIVERY_ZONE_COUNTY_NAME_KEY = "CountyName";
        /// <summary>
        /// The key for the city name is stored as "StateName".
        /// </summary>
        public static string DELIVERY_ZONE_CITY_NAME_KEY = "StateName";

        public static string PRODUCT_SEARCH_HISTORY_KEY = "ProductSearchHistory1";
        public static string ENTRY_DONE_KEY = "EntryDone";
        public static string REWARD_AMOUNT = "RewardAmount";
        public static string USE_REWARD_AMOUNT = "UseRewardAmount";
        public static string BADGE_COUNT = "BadgeCount";
        public static string GUEST_ADDTOCART_ENABLED = "GuestAddToCartEnable";

    }
}
