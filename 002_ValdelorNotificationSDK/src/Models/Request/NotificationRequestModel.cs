/*
 * Request body for notification queries, serialized with the short JSON names from the
 * JsonProperty attributes, such as "ak" for ApiKey and "off" for Offset.
 */
using Newtonsoft.Json;

namespace Valdelor.NotificationSDK.Models.Request
{
    public class NotificationRequestModel
    {
        [JsonProperty(PropertyName = "ak")]
        public string ApiKey { get; set; }
        [JsonProperty(PropertyName = "pt")]
        public string PushToken { get; set; }
        [JsonProperty(PropertyName = "fi")]
        public string FromID { get; set; }
        [JsonProperty(PropertyName = "mid")]
        public string MessageId { get; set; }
        /// <summary>
        /// Limit, Offset and IncludeExpired are sent as numbers and a boolean under "lm", "off" and
        /// "ie".
        /// </summary>
        [JsonProperty(PropertyName = "lm")]
        public int Limit { get; set; }
        [JsonProperty(PropertyName = "off")]
        public int Offset { get; set; }
        [JsonProperty(PropertyName = "ie")]
        public bool IncludeExpired { get; set; }
    }
}
