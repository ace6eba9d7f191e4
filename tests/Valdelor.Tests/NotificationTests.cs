/*
 * Tests of push and local notifications, start-up from a notification, and the platform services
 * the Android layer registers, all run through AppRun. Device is an alias for AndroidStandIn.Host,
 * whose static collections (posted notifications, installed packages, granted permissions) and
 * SdkInt are shared by every run. Tests therefore clear those collections before asserting and
 * restore changed values in finally blocks. Push payloads are JSON given to the "push" command,
 * and the assertions pin down which PushType and ShowPopup values post a notification or open the
 * detail page, and how ExtraData is routed.
 */
using System;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Views.InputMethods;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using Device = AndroidStandIn.Host;

namespace Valdelor.Tests
{
    public class NotificationTests
    {
        /// <summary>
        /// Copies the posted list under its lock, so callers inspect a snapshot.
        /// </summary>
        static Android.App.Notification[] Posted() { lock (Device.Posted) return Device.Posted.ToArray(); }

        [Fact]
        public void PushWhileRunningShowsItsDetailOrFollowsItsExtraData()
        {
            using var app = AppRun.AtHome();
            // ShowPopup "1" opens the detail page with the message, and its ExtraData button
            // follows product=211. A ShowPopup "0" push with search=süt goes straight to results.
            var s = app.Do("""push {"Title":"Kampanya","Message":"Süt indirimde","PushType":"Basit","ShowPopup":"1","ExtraData":"product=211"}""");
            Assert.Contains("== NotificationDetailPage", s);
            Assert.Contains("lblMessage: Süt indirimde", s);
            Assert.Contains("Günlük Süt 1 L", app.Do("tap ExtraDataButton"));
            Assert.Contains("#5 Label: Süt", app.Do("""push {"Title":"Ara","ShowPopup":"0","ExtraData":"search=süt"}"""));
        }

        [Fact]
        public void LocalNotificationIsPostedOnTheChannelAndOpensLikeAPush()
        {
            using var app = AppRun.AtHome();
            lock (Device.Posted) Device.Posted.Clear();
            // Posted is cleared first so Single sees only this push, whose notification must carry
            // the app's channel id and the full message as big text. After the detail is closed,
            // opening that notification shows the detail again.
            app.Do($$"""push {"Title":"Uzun","Message":"Tüm metin","PushType":"Interactive","ShowPopup":"1","TargetURL":"{{Environment.GetEnvironmentVariable("ETAILER_REST_URL")}}"}""");
            var n = Posted().Single();
            Assert.Equal(("Valdelor.Etailer.Dornetec", "Tüm metin"), (n.ChannelId, n.BigText));
            app.Do("tap btnClose");
            Assert.Contains("lblTitle: Uzun", app.Do("open-notification 1"));
            app.Do($$"""push {"Title":"Resim","PushType":"Image","ImageTitle":"Büyük","ImageURL":"{{Environment.GetEnvironmentVariable("ETAILER_REST_URL")}}api/directory/countries"}""");
            // Polls up to 10 s for a notification with a non-empty picture and ImageTitle as its
            // big content title, since it may be posted after the command returns.
            Assert.True(SpinWait.SpinUntil(() => Posted().Any(p => p.BigPicture?.ByteCount > 0 && p.BigContentTitle == "Büyük"), 10000));
        }

        [Fact]
        public void StartFromANotificationShowsItsDetailOnce()
        {
            string dir;
            using (var first = AppRun.AtHome()) dir = first.DataDir;
            // The first run stores a zone. The second starts on that folder with a Notification
            // extra and shows its detail; once closed, the detail doesn't return when the home tab
            // is reopened.
            using var app = new AppRun(dir, """Notification={"Title":"Kapalıyken","Message":"Açılışta","ShowPopup":1}""");
            Assert.Contains("lblTitle: Kapalıyken", app.WaitFor("NotificationDetailPage"));
            Assert.Contains("== HomePage", app.Do("tap btnClose"));
            app.Do("tab Sepetim");
            Assert.DoesNotContain("NotificationDetailPage", app.Do("tab Ana Sayfa"));
        }

        [Fact]
        public void NewTokenStopsAtTheHiddenConfigAndTheAppGoesOn()
        {
            using var app = AppRun.AtHome();
            // The token command raises NotSupportedException, which is reported as unhandled while
            // the screen stays on home.
            var s = app.Do("token ABC");
            Assert.Contains("[unhandled] NotSupportedException", s);
            Assert.Contains("== HomePage", s);
        }

        [Fact]
        public void InboxShowsItsEmptyViewAndHomeNoBadge()
        {
            using var app = AppRun.AtHome();
            // With no notifications, home shows no count badge, and both the bell and the
            // profile's list are empty.
            Assert.DoesNotContain("lblNotificationCount", app.Screen);
            Assert.Contains("Bildiriminiz bulunmuyor.", app.Do("tap notification"));
            app.Do("back");
            app.Do("tap btnUnregistredUserProfile");
            Assert.Contains("lstNatifications: 0 items", app.Do("tap Bildirimler"));
        }

        [Fact]
        public void AppHandlerAsksThePackageManagerAndStartsActivities()
        {
            // InstalledPackages is static on the device, so the finally block clears it.
            Device.InstalledPackages.Add("com.whatsapp");
            try
            {
                using var app = AppRun.AtHome();
                Assert.Contains("[start android.intent.action.VIEW whatsapp://send?phone=+905000000000", app.Do("tap btnWatsApp"));
                var handler = DependencyService.Get<IAppHandler>();
                var garanti = new GarantiPayModel { AndroidPackageName = "com.garanti.pay", AndroidClassName = "Pay", GPID = "7" };
                // Both checks must be false while com.garanti.pay is absent, and LaunchApp
                // succeeds once it is added. CloseApplication finishes the activity, which shows
                // on the host's screen.
                Assert.False(handler.IsAppInstalled("com.garanti.pay") || handler.LaunchApp(garanti).Result);
                Device.InstalledPackages.Add("com.garanti.pay");
                Assert.True(handler.LaunchApp(garanti).Result);
                handler.CloseApplication();
                Assert.Contains("[finish]", app.Host.Screen());
            }
            finally { Device.InstalledPackages.Clear(); }
        }

        [Fact]
        public void AnalyticsKeyboardAndTabBarAreServedByDependencyService()
        {
            using var app = AppRun.AtHome();
            // GetInstance(null) gives the analytics instance that records the user id set through
            // the service and a screen_view for HomePage; Events is read under its lock.
            var analytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(null);
            DependencyService.Get<IFirebaseAnalyticsService>().SetUserId("42");
            Assert.Equal("42", analytics.UserId);
            lock (analytics.Events) Assert.Contains(analytics.Events, e => e.Name == "screen_view" && e.Parameters.GetString("screen_class") == "HomePage");
            // The handler is attached around a single tab change, so exactly one change event is
            // counted.
            int changed = 0;
            EventHandler<TabBarEventArgs> count = (s, e) => changed++;
            DependencyService.Get<ITabBarManager>().OnTabBarItemChanged += count;
            app.Do("tab Ara");
            DependencyService.Get<ITabBarManager>().OnTabBarItemChanged -= count;
            Assert.Equal(1, changed);
            var keyboard = (InputMethodManager)Forms.Context.GetSystemService(Context.InputMethodService);
            // Shows the soft keyboard, after which the helper must leave it not accepting text.
            keyboard.ShowSoftInput(null, ShowFlags.Implicit);
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            Assert.False(keyboard.IsAcceptingText);
        }

        [Fact]
        public void NotificationPermissionIsAskedFromApiLevel33()
        {
            // At SdkInt 33 a start requests POST_NOTIFICATIONS, and at 32 nothing is granted; the
            // finally block puts SdkInt back to 33.
            Device.GrantedPermissions.Clear();
            using (var app = new AppRun()) app.WaitFor("TutorialPage");
            Assert.Contains("android.permission.POST_NOTIFICATIONS", Device.GrantedPermissions);
            Device.GrantedPermissions.Clear();
            Device.SdkInt = 32;
            try { using var app = new AppRun(); app.WaitFor("TutorialPage"); }
            finally { Device.SdkInt = 33; }
            Assert.Empty(Device.GrantedPermissions);
        }

        [Fact]
        public void EveryRendererIsRegisteredByItsExportRendererAttribute()
        {
            using var app = new AppRun();
            // An app is started first so registration has run. Each ExportRenderer attribute's
            // first constructor argument, the element type, must map through the registrar to its
            // second argument, the renderer.
            var exports = typeof(MelnoBex.Droid.MainActivity).Assembly.GetCustomAttributesData().Where(a => a.AttributeType == typeof(ExportRendererAttribute)).ToList();
            Assert.NotEmpty(exports);
            foreach (var a in exports) Assert.Equal(a.ConstructorArguments[1].Value, Registrar.Registered.GetHandlerType((Type)a.ConstructorArguments[0].Value));
        }

        // The rules the jobs rest on: PushType fallback, ShowPopup other than 1, the ExtraData split, an unreadable payload.
        [Fact]
        public void UnknownPushTypePostsASimpleNotificationAndOnlyShowPopup1OpensTheDetail()
        {
            using var app = AppRun.AtHome();
            lock (Device.Posted) Device.Posted.Clear();
            // PushType "9" is not a known type, so a simple notification is posted with big text
            // and no picture, despite the ImageURL. ShowPopup "2" does not open the detail.
            var s = app.Do("""push {"Title":"Bilinmeyen","Message":"Metin","PushType":"9","ShowPopup":"2","ImageURL":"http://127.0.0.1:1/x.jpg"}""");
            Assert.Contains("== HomePage", s);
            var n = Posted().Single();
            Assert.Equal(("Metin", null), (n.BigText, n.BigPicture));
        }

        [Fact]
        public void ExtraDataIsSplitIntoALowerCasedTypeAndItsValue()
        {
            using var app = AppRun.AtHome();
            string Push(string extraData) => app.Do("push {\"Title\":\"E\",\"ShowPopup\":\"0\",\"ExtraData\":\"" + extraData + "\"}");
            // A value with a second "=" and the type "url" leave home as it is. The type is
            // matched without case: "Category=3" opens category 3, and "PRODUCT=311" opens product
            // 311, shown by its view_item event.
            Assert.Contains("== HomePage", Push("product=12=1"));
            Assert.Contains("== HomePage", Push("url=abc"));
            Assert.Contains("#5 Label: Temel Gıda", Push("Category=3"));
            app.Do("back");
            Assert.Contains("[analytics view_item {item_id=311", Push("PRODUCT=311"));
        }

        [Fact]
        public void APayloadTheModelCannotReadIsDroppedWithoutACrash()
        {
            using var app = AppRun.AtHome();
            lock (Device.Posted) Device.Posted.Clear();
            // ShowPopup "evet" can't be read, so the push is dropped: no crash, still on home,
            // nothing posted.
            var s = app.Do("""push {"Title":"Bozuk","ShowPopup":"evet"}""");
            Assert.DoesNotContain("[unhandled]", s);
            Assert.Contains("== HomePage", s);
            Assert.Empty(Posted());
        }
    }
}
