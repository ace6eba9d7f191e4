// Stands in for Android.Util.Log: logcat lines go to AndroidStandIn.Host.LogCat.
namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        static int Write(string level, string tag, string msg) { AndroidStandIn.Host.LogCat(level + "/" + tag + ": " + msg); return 0; }
    }
}
