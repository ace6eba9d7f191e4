/*
 * UI tests of the catalog side: start-up and zone choice, home sliders, categories, product lists,
 * search, voice and barcode entry, campaigns and deep links, all run through AppRun against the
 * in-process store server. Lists load after a delay, so helpers wrap the wait. Go waits for given
 * text, List polls until a given product is first, and Names pulls product names out of a screen's
 * numbered items so whole lists can be compared in order. One test lowers a private page size by
 * reflection and fires the list's threshold event on the UI thread, putting the size back in a
 * finally block.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Valdelor.Etailer.Views.Etailer;
using Xamarin.Forms;
using Xunit;

namespace Valdelor.Tests
{
    public class CatalogTests
    {
        // Runs the command, then waits until the screen shows the text (lists load after a short delay).
        static string Go(AppRun app, string command, string text)
        {
            app.Do(command);
            return app.WaitFor(text);
        }

        // The product names of the numbered list items on the last screen, in order.
        static string[] Names(string screen) => Regex.Matches(screen, @"#\d+   \d+\. (?:\S+\.jpg · )?([^·\n]+) ·").Select(m => m.Groups[1].Value.Trim()).ToArray();

        // Runs the command, then waits until the first product of the list is the given one; answers the names.
        static string[] List(AppRun app, string command, string first)
        {
            app.Do(command);
            // Polls the live screen every 50 ms. After 30 s it returns whatever names it has, so
            // the caller's assertion fails on the real list instead of hanging. Writing into
            // app.Screen keeps later checks on this poll's text.
            for (var sw = System.Diagnostics.Stopwatch.StartNew(); ; System.Threading.Thread.Sleep(50))
            {
                var names = Names(app.Screen = app.Host.Screen());
                if (names.FirstOrDefault() == first || sw.ElapsedMilliseconds > 30000) return names;
            }
        }

        static AppRun Search(string text)
        {
            var app = AppRun.AtHome();
            app.Do("tab Ara");
            // Waits for the result count line, which ends in "ürün".
            Go(app, "type searchBar " + text, "ürün\n");
            return app;
        }

        [Fact]
        public void StartWithAStoredZoneOpensTheShellWithCampaigns()
        {
            string dir;
            // The first run stores the zone in its data folder, and the second run on that folder
            // opens the tabbed home without the tutorial or zone steps.
            using (var app = AppRun.AtHome()) dir = app.DataDir;
            using (var app = new AppRun(dir))
                Assert.Contains("tabs: *Ana Sayfa | Kategoriler | Sepetim | Kampanyalar | Ara", app.WaitFor("== HomePage"));
        }

        [Fact]
        public void NoConnectionAtStartAndWhileTheShellRuns()
        {
            string dir;
            using (var app = new AppRun())
            {
                app.WaitFor("TutorialPage");
                // The network is switched off while the first run is still on the tutorial. The
                // second run on that folder starts on the no-connection page, stays there on back,
                // and reaches the tutorial once the network returns, since that run never chose a
                // zone.
                app.Do("network off");
                dir = app.DataDir;
            }
            using (var app = new AppRun(dir))
            {
                Assert.Contains("== NoConnectionPage", app.Screen);
                Assert.Contains("== NoConnectionPage", app.Do("back"));
                Go(app, "network on", "== TutorialPage");
            }
            using (var app = AppRun.AtHome())
            {
                // After a zone change the new Shell alone answers.
                app.Do("tap lblDeliveryZone");
                // Picks the first state, county and district again; the three selections are sent
                // without waiting, and the wait for HomePage follows.
                app.Do("tap btnSaveCustomer");
                for (int i = 0; i < 3; i++) app.Do("select listView 1");
                app.WaitFor("== HomePage");
                Assert.Contains("== NoConnectionPage", app.Do("network off"));
                var s = app.Do("network on");
                // After the network returns, the screen must be home with no unhandled exception
                // reported.
                Assert.Contains("== HomePage", s);
                Assert.DoesNotContain("[unhandled]", s);
            }
        }

        [Fact]
        public void ZoneSkipsTheOnlyCountryAndHomeShowsTheZoneAndDeliveryTime()
        {
            using var app = new AppRun();
            app.WaitFor("TutorialPage");
            app.Do("tap SkipButton");
            // The tap leads straight to the state list, passing over the country step. The second
            // state's counties begin with Çankaya, and the first county and district give the
            // label "Çankaya, Kızılay".
            Assert.Contains("== DeliveryZoneStatePage", app.Do("tap btnSaveCustomer"));
            Assert.Contains("1. Çankaya", Go(app, "select listView 2", "DeliveryZoneCountyPage"));
            Go(app, "select listView 1", "DeliveryZoneDistrictPage");
            app.Do("select listView 1");
            Assert.Contains("lblDeliveryZone: Çankaya, Kızılay", app.WaitFor("lblNearestDelivery: "));
            // The nearest delivery is one word followed by an hh:mm - hh:mm range.
            Assert.Matches(@"lblNearestDelivery: \S+ \d\d:\d\d - \d\d:\d\d", app.Screen);
        }

        [Fact]
        public void HomeSlidersRecentlyViewedSeeAllAndHeaderButtons()
        {
            using var app = AppRun.AtHome();
            // Each slide image opens a page with the given label; back returns home.
            var slides = new[] { ("meyve.jpg", "Label: Meyve\n"), ("muz.jpg", "Label: Muz\n"), ("peynir.jpg", "Label: Peynir\n"), ("ova.jpg", "Label: Ova süt\n") };
            foreach (var (image, text) in slides)
            {
                Go(app, "tap " + image, text);
                app.Do("back");
            }
            // The slides leave exactly one recently viewed item, Muz, and Temizle removes the
            // whole section.
            Assert.Matches(@"RecentlyViewedProductListView: 1 items\n#\d+ +1\. [^\n]*Muz", app.WaitFor("RecentlyViewedProductListView: 1 items"));
            Assert.DoesNotContain("RecentlyViewedProductListView", app.Do("tap Temizle"));
            // The promotions' see-all list holds 9 products, among them Süzme Yoğurt 1 kg.
            Assert.Contains("Süzme Yoğurt 1 kg", Go(app, "tap PromotionsListViewSeeAll", "TotalResultLabel: 9 ürün"));
            app.Do("back");
            // A brand's list keeps the brand as its heading when the filters are cleared.
            Go(app, "tap ova.jpg", "10 ürün");
            app.Do("tap filter");
            // Toggling the promotion filter on and off and then applying must keep the brand's
            // label as the heading, with the same 10 products.
            app.Do("toggle chkPromotion_Selection");
            app.Do("toggle chkPromotion_Selection");
            Assert.Contains("Label: Ova süt\n", Go(app, "tap ShowProdutcsButton", "10 ürün"));
            app.Do("back");
            // Each header control opens its page, and back returns home.
            foreach (var (target, page) in new[] { ("btnUnregistredUserProfile", "ProfilePage"), ("lblDeliveryZone", "PreDeliveryZonePage"), ("Teslimat Seçeneği Seçin", "DeliveryTimeSummaryPage"), ("notification", "NotificationListViewPage") })
            {
                Assert.Contains("== " + page, app.Do("tap " + target));
                app.Do("back");
            }
        }

        [Fact]
        public void CategoriesOpenTheListWithSubCategoryChips()
        {
            using var app = AppRun.AtHome();
            // The first of three categories opens 10 products with the chips Meyve and Sebze. Item
            // 2 of the chip list (#7) narrows the list to five vegetables, checked in the order
            // shown.
            Assert.Contains("CategoriesViewList: 3 items", app.Do("tab Kategoriler"));
            var s = Go(app, "select CategoriesViewList 1", "10 ürün");
            Assert.Contains("1. Meyve", s);
            Assert.Contains("2. Sebze", s);
            Assert.Equal(new[] { "Domates", "Salatalık", "Patates", "Kuru Soğan", "Maydanoz" }, Names(Go(app, "select #7 2", "5 ürün")));
        }

        [Fact]
        public void ProductListSortsFiltersSwitchesLayoutAndAddsToCart()
        {
            using var app = AppRun.AtHome();
            app.Do("tab Kategoriler");
            Go(app, "select CategoriesViewList 1", "10 ürün");
            // "Önerilen" opens the sort choice. List polls because the old order stays on screen
            // until the sorted page arrives, so Go could not wait on text that is already present.
            app.Do("tap Önerilen");
            Assert.Equal("Maydanoz", List(app, "answer Fiyat (artan)", "Maydanoz").First());
            // #2 opens the sort choice again, and descending price puts Çilek, Muz and Elma first.
            app.Do("tap #2");
            Assert.Equal(new[] { "Çilek 500 g", "Muz", "Elma Amasya" }, List(app, "answer Fiyat (azalan)", "Çilek 500 g").Take(3));
            app.Do("tap filter");
            // In the filter, #10 opens the brand options, and the second option becomes the brand
            // in SelectedBrandsLabel. With promotions on, only two products remain.
            app.Do("tap #10");
            app.Do("select OptionsListView 2");
            app.Do("tap Filtreyi Uygula");
            Assert.Contains("SelectedBrandsLabel: Yeşil Bahçe", app.Screen);
            app.Do("toggle chkPromotion_Selection");
            Assert.Equal(new[] { "Çilek 500 g", "Muz" }, Names(Go(app, "tap ShowProdutcsButton", "2 ürün")));
            app.Do("tap filter");
            // Clearing the filter and toggling promotions back gives all 10 products again.
            app.Do("tap ClearToolbarItem");
            app.Do("toggle chkPromotion_Selection");
            Assert.Equal(10, Names(Go(app, "tap ShowProdutcsButton", "10 ürün")).Length);
            // Span1 switches the layout, and its button then shows Span2.png. Adding item #13 puts
            // a 1 badge on the basket tab and a quantity stepper on the line.
            Assert.Contains("ImageButton: Span2.png", app.Do("tap Span1"));
            Assert.Contains("tabs: Ana Sayfa | *Kategoriler | 1 ", app.Do("tap #13/Sepete Ekle"));
            Assert.Contains("- · 1 · +", app.Screen);
        }

        [Fact]
        public void MinimumQuantityIsAskedOnAddAndDeleteIsAskedBelowIt()
        {
            using var app = Search("unu");
            // Item #9 has a minimum of 2: adding asks to add 2, and "-" from 2 asks to delete,
            // which removes the line and brings back the add button. Opening the item then starts
            // its page at quantity 2.
            Assert.Contains("alert \"Bilgi\": Bu ürün en az 2 adet alınabilir. 2 adet eklensin mi?", app.Do("tap #9/Sepete Ekle"));
            Assert.Contains("Tam Buğday Unu 1 kg · Değirmen · 42,90 ₺ · - · 2 · +", app.Do("answer Evet"));
            Assert.Contains("alert \"Bu ürün en az 2 adet alınabilir.\"", app.Do("tap #9/-"));
            Assert.Contains("[toast Ürün sepetinizden çıkarıldı.]", app.Do("answer Evet"));
            Assert.Contains("Tam Buğday Unu 1 kg · Değirmen · 42,90 ₺ · Sepete Ekle", app.Screen);
            app.Do("select #7 2");
            Assert.Contains("Label: 2\n", app.WaitFor("CartProgressButton: Sepete Ekle"));
        }

        [Fact]
        public void PagingShowsEveryProductOnce()
        {
            // SearchPageSize is a private static field of the app's Constants type. Setting it to
            // 4 makes the first page of the 10-product category hold 4 items.
            var size = typeof(Valdelor.Etailer.App).Assembly.GetType("Valdelor.Etailer.Services.Constants").GetField("SearchPageSize", BindingFlags.NonPublic | BindingFlags.Static);
            size.SetValue(null, 4);
            // The finally block sets the field back to 50 even when an assertion fails, because a
            // changed static would stay for later tests.
            try
            {
                using var app = AppRun.AtHome();
                app.Do("tab Kategoriler");
                Assert.Equal(4, Names(Go(app, "select CategoriesViewList 1", "10 ürün")).Length);
                app.Do("");
                // The user scrolls to the end of the list (the host shows every item at once).
                AndroidStandIn.UiThread.Send(() => ((ItemsView)typeof(ProductListPage).GetField("ProductListView", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Shell.Current.CurrentPage)).SendRemainingItemsThresholdReached());
                // After the threshold load, the list must hold 10 items with each name once, so
                // the second page neither repeats nor skips the first four.
                var names = Names(app.WaitFor("CollectionView: 10 items"));
                Assert.Equal(10, names.Distinct().Count());
            }
            finally { size.SetValue(null, 50); }
        }

        [Fact]
        public void ProductDetailStepsAddsWithSubstituteSharesMagnifiesAndAsksAGuestToLogIn()
        {
            using var app = Search("elma");
            // Selecting the first result opens Elma Amasya; "+" steps it to 1.1, and the second
            // substitute option sets "Beni arayın" before the add.
            Assert.Contains("Label: Elma Amasya", app.Do("select #7 1"));
            Assert.Contains("Label: 1.1", app.Do("tap +"));
            app.Do("tap AlternativeProductOptionsButton");
            app.Do("select cvContent 2");
            Assert.Contains("[toast Ürün sepetinize eklendi.]", app.Do("tap CartProgressButton"));
            Assert.Contains("AlternativeProductOptionsButton: Beni arayın", app.WaitFor("CartProgressButton: Sepeti Güncelle"));
            // "-" goes back to 1, and the update gives its own toast. Share passes the product
            // name, and magnify shows product 101's 800 image.
            Assert.Contains("Label: 1\n", app.Do("tap -"));
            Assert.Contains("[toast Sepetiniz güncellendi.]", app.Do("tap CartProgressButton"));
            Assert.Contains("[share Elma Amasya -- ", app.Do("tap shareImageButton"));
            Assert.Contains("ItemImageView: https://img.shop.example/product/101_800.jpg", app.Do("tap magnifyImageButton"));
            app.Do("tap close.png");
            // A guest adding to a shopping list is sent to login.
            Assert.Contains("== LoginPage", app.Do("tap Alışveriş Listesine Ekle"));
        }

        [Fact]
        public void SearchNeedsTwoLettersAndKeepsAHistory()
        {
            using var app = AppRun.AtHome();
            app.Do("tab Ara");
            // One letter raises an alert asking for at least 2. "unu" finds two products and
            // becomes history item 1; rerunning it from history gives the same two, and clearing
            // empties the history.
            Assert.Contains("Arama için lütfen en az 2 karakter girin.", app.Do("type searchBar u"));
            app.Do("answer Tamam");
            Assert.Equal(new[] { "Buğday Unu 5 kg", "Tam Buğday Unu 1 kg" }, Names(Go(app, "type searchBar unu", "2 ürün")));
            Assert.Contains("1. unu", app.Do("back"));
            Go(app, "select localHistoryListView 1", "2 ürün");
            app.Do("back");
            Assert.Contains("localHistoryListView: 0 items", app.Do("tap Geçmişi Temizle"));
        }

        [Fact]
        public void VoiceSearchWithAndWithoutAutomaticSearch()
        {
            using var app = AppRun.AtHome();
            app.Do("tab Ara");
            // At first, saying "Süt" goes straight to two results. After the settings switch is
            // toggled and #8 tapped, speech only fills lblResult, and tapping it runs the search.
            // Empty speech gives the not-understood message.
            Assert.Contains("== SpeakToSearchPage", app.Do("tap microphone_gray"));
            Assert.Equal(new[] { "Günlük Süt 1 L", "Laktozsuz Süt 1 L" }, Names(Go(app, "say Süt", "2 ürün")));
            app.Do("back");
            app.Do("tap microphone_gray");
            app.Do("tap settings.png");
            app.Do("toggle AutomaticSearchSwitch");
            app.Do("tap #8");
            Assert.Contains("lblResult: peynir", app.Do("say peynir"));
            Assert.Equal(5, Names(Go(app, "tap lblResult", "5 ürün")).Length);
            app.Do("back");
            app.Do("tap microphone_gray");
            Assert.Contains("Sesiniz anlaşılamadı.", app.Do("say "));
        }

        [Fact]
        public void BarcodeScanManualEntryCancelAndAnUnknownCode()
        {
            using var app = AppRun.AtHome();
            app.Do("tab Ara");
            // A scanned code opens its product, and the pencil lets the code be typed instead.
            // İptal returns to search, while an unknown code raises an alert naming it and then
            // returns to search.
            Assert.Contains("Scanner zxing: scanning", app.Do("tap barcode_scan"));
            Assert.Contains("Label: Günlük Süt 1 L", app.Do("scan 8690000002110"));
            app.Do("back");
            app.Do("tap barcode_scan");
            app.Do("tap edit_pencil");
            Assert.Contains("Label: Tam Buğday Unu 1 kg", app.Do("type EntryTextView 8690000003254"));
            app.Do("back");
            app.Do("tap barcode_scan");
            Assert.Contains("== SearchPage", app.Do("tap İptal"));
            app.Do("tap barcode_scan");
            Assert.Contains("alert \"Bilgi\": No product has the barcode 1234567890123.", app.Do("scan 1234567890123"));
            Assert.Contains("== SearchPage", app.Do("answer Tamam"));
        }

        [Fact]
        public void CampaignsOpenByTheirEntity()
        {
            using var app = AppRun.AtHome();
            Assert.Contains("CampaignsViewList: 4 items", app.Do("tab Kampanyalar"));
            // Each of the four campaigns opens what its entity points to: a product page, a
            // 10-product list, a Makarna page, or a 5-product list.
            foreach (var (n, text) in new[] { (1, "Label: Muz\n"), (2, "10 ürün"), (3, "Label: Makarna"), (4, "5 ürün") })
            {
                Go(app, "select CampaignsViewList " + n, text);
                app.Do("back");
            }
        }

        [Fact]
        public void AppLinkAndPushExtraDataNavigate()
        {
            using var app = AppRun.AtHome();
            // The server URL loses its trailing slash, so "/product?P=101" joins it cleanly and
            // opens product 101.
            var url = Environment.GetEnvironmentVariable("ETAILER_REST_URL").TrimEnd('/');
            Go(app, "link " + url + "/product?P=101", "Label: Elma Amasya");
            // Each push with ShowPopup "0" follows its ExtraData type straight to the product,
            // category, search or manufacturer view.
            foreach (var (extra, text) in new[] { ("product=102", "Label: Muz\n"), ("category=22", "5 ürün"), ("search=makarna", "Label: Makarna"), ("manufacturer=4", "Spagetti 500 g") })
                Go(app, "push {\"Title\":\"T\",\"Message\":\"M\",\"ExtraData\":\"" + extra + "\",\"ShowPopup\":\"0\"}", text);
            // Anything these pushes posted sits in the host's static Posted list, which all runs
            // share, so it is emptied under its lock.
            lock (AndroidStandIn.Host.Posted) AndroidStandIn.Host.Posted.Clear();
        }
    }
}
