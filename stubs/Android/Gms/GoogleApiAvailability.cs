// Stands in for Android.Gms.Common: Google Play services are available on this device.
namespace Android.Gms.Common
{
    public static class ConnectionResult { public const int Success = 0; }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// This always returns Success in this stub, whereas Google's check inspects the services
        /// installed on the device.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Content.Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}
