// Stands in for AndroidX.Core.Content's ContextCompat: the app's resources here keep ids only, no colour values.
using Android.Content;
using Android.Content.Res;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
    }
}
