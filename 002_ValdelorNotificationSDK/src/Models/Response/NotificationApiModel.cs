using static Valdelor.NotificationSDK.Enums.Enums;

namespace Valdelor.NotificationSDK.Models.Response
{
    /// <summary>
    /// One notification, as the inbox returns it or as FCM's data map carries it (all strings:
    /// Json.NET reads numbers and enum names or values from strings).
    /// </summary>
    public class NotificationApiModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string MessageDetail { get; set; }
        public string ImageTitle { get; set; }
        public string ImageSummary { get; set; }
        public string ImageURL { get; set; }
        public string TargetURL { get; set; }
        public string NotificationPeriod { get; set; }
        public string ExtraData { get; set; }
        public string IconDrawable { get; set; }
        public PushTypes PushType { get; set; }
        public int ShowPopup { get; set; }
        public int IsRead { get; set; }
        public int IconColor { get; set; }
        public string FormattedStartDate { get; set; }
        public bool IsUnreadLightEnable => IsRead == 0;
    }
}
