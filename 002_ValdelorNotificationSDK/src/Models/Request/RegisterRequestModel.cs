/*
 * Holds device, app, push-token and customer details for registration; unlike
 * NotificationRequestModel it has no JsonProperty names, so serializers see the property names as
 * written.
 */
namespace Valdelor.NotificationSDK.Models.Request
{
    public class RegisterRequestModel
    {
        public string ApiKey { get; set; }
        public string FromID { get; set; }
        public string Device { get; set; }
        public string OSVersion { get; set; }
        public string PushToken { get; set; }
        public string OldPushToken { get; set; }
        public string DeviceModel { get; set; }
        public string OS { get; set; }
        public bool GPSOpen { get; set; }
        public bool BluetoothOpen { get; set; }
        public string SDKVersion { get; set; }
        public string AppVersion { get; set; }
        public string Data { get; set; }
        
        /// <summary>
        /// Customer contact fields; the properties above describe the device and the app.
        /// </summary>
        public string CustomerName { get; set; }
        public string CustomerSurname { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerTel { get; set; }
    }
}
