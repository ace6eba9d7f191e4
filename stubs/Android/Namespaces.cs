// Stands in for namespaces the head's code imports but calls nothing from (Android.Media, Java.Util, Xamarin.Forms.PancakeView.Droid).
namespace Android.Media { static class Namespace { } }
namespace Java.Util { static class Namespace { } }
namespace Xamarin.Forms.PancakeView.Droid { static class Namespace { } }
