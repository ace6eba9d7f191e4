// Stands in for Android.OS.Build, BuildVersionCodes and IBinder: the device's build answers from AndroidStandIn.Host.SdkInt.
namespace Android.OS
{
    public static class Build
    {
        /// <summary>
        /// This is fixed here; Android reports the device's actual manufacturer.
        /// </summary>
        public static string Manufacturer => "unknown";
        public static string Model => System.Environment.MachineName;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)AndroidStandIn.Host.SdkInt;
            public static string Release => AndroidStandIn.Host.SdkInt switch { >= 33 => (AndroidStandIn.Host.SdkInt - 20).ToString(), 31 or 32 => "12", 30 => "11", 29 => "10", 28 => "9", 27 => "8.1", _ => "8.0" };
        }
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, O = 26, S = 31, Tiramisu = 33 }

    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }
}
