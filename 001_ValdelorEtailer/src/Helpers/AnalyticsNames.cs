namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// Event names the analytics service logs.
    /// </summary>
    public static class EventName
    {
        public const string AddToCart = "add_to_cart";
        public const string CampaignDetails = "campaign_details";
        public const string ScreenView = "screen_view";
        public const string Search = "search";
        public const string ViewItem = "view_item";
    }

    /// <summary>
    /// Parameter names the analytics events carry.
    /// </summary>
    public static class ParameterName
    {
        public const string ItemId = "item_id";
        public const string ItemName = "item_name";
        public const string ScreenClass = "screen_class";
        public const string ScreenName = "screen_name";
        public const string SearchTerm = "search_term";
    }
}
