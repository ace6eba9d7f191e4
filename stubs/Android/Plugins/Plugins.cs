// Stands in for the Android parts of the plug-ins: CurrentActivity, Permissions, ZXing, ImageCircle, CarouselView, and FFImageLoading initialisers.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();
        public Activity Activity { get; set; }
        public Context AppContext => Application.Context;
        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}

namespace Plugin.Permissions
{
    // Requests of this plug-in are answered at once on this device (CrossPermissions), so no result waits here.
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace ZXing.Net.Mobile.Android
{
    // The scanner's camera permission is asked through Plugin.Permissions on this device, so no result waits here.
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    // The scanner view is played by the host (`scan CODE`); there is no native renderer to register.
    public static class Platform { public static void Init() { } }
}

namespace ImageCircle.Forms.Plugin.Droid
{
    // CircleImage is printed as an Image by the host; there is no native renderer to register.
    public class ImageCircleRenderer { public static void Init() { } }
}

namespace CarouselView.FormsPlugin.Droid
{
    // The carousel is printed from its items by the host; there is no native renderer to register.
    public class CarouselViewRenderer { public static void Init() { } }
}

namespace FFImageLoading.Forms.Platform
{
    // CachedImage is printed as an Image by the host; there is no native renderer to register.
    public class CachedImageRenderer
    {
        public static bool? FastRenderer { get; private set; }
        public static void Init(bool? enableFastRenderer) => FastRenderer = enableFastRenderer;
    }
}
