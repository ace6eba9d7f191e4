// Stands in for Android.Webkit.CookieManager: the WebView's cookie store, which the host's WebView fetches with.
using System.Net;

namespace Android.Webkit
{
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        public CookieContainer Cookies { get; private set; } = new CookieContainer();
        public void RemoveAllCookie() => Cookies = new CookieContainer();
    }
}
