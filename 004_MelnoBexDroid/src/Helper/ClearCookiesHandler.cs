/*
 * Removes every cookie held by the WebView CookieManager singleton when shared code calls
 * ClearAllCookies through DependencyService.
 */
using Android.Webkit;
using Valdelor.Etailer.Interfaces;
using MelnoBex.Droid.Helper;
using Xamarin.Forms;

[assembly: Dependency(typeof(ClearCookiesHandler))]
namespace MelnoBex.Droid.Helper
{
    public class ClearCookiesHandler : IClearCookies
    {
        public void ClearAllCookies()
        {
            var cookieManager = CookieManager.Instance;
            cookieManager.RemoveAllCookie();
        }
    }
}
