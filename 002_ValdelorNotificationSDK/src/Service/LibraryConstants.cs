/*
 * Preference keys under which the SDK stores its push token, its registration flag and its server
 * config, each with the "NotificationSDK." prefix.
 */
namespace Valdelor.NotificationSDK.Service
{
    /// <summary>
    /// Keys of the SDK's stored values; they differ from the app's own keys.
    /// </summary>
    public static class LibraryConstants
    {
        public static string keyCurrentPushToken = "NotificationSDK.CurrentPushToken";
        /// <summary>
        /// Set to true only after a successful RegisterDevice call.
        /// </summary>
        public static string IsTokenRegister = "NotificationSDK.IsTokenRegister";
        /// <summary>
        /// The endpoint and the key are read again on every request, so a new stored config takes
        /// effect on the next call.
        /// </summary>
        public static string keyConfigApiEndpoint = "NotificationSDK.ConfigApiEndpoint";
        public static string keyConfigApiKey = "NotificationSDK.ConfigApiKey";
        public static string keyConfigVersion = "NotificationSDK.ConfigVersion";
        public static string keyConfigFromId = "NotificationSDK.ConfigFromId";
        public static string keyConfigSenderId = "NotificationSDK.ConfigSenderId";
        public static string keyConfigSettingList = "NotificationSDK.ConfigSettingList";
    }
}
