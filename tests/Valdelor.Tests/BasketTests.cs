/*
 * End-to-end tests of the basket and checkout flow: each one drives a running app through AppRun's
 * text commands and asserts on the screen text that each command returns. Private helpers build
 * the starting state. Basket gives a guest on the basket tab, LoggedIn gives the seeded customer
 * with an emptied cart, and Order carries an AppRun.AtAddressStep run through delivery time,
 * payment and approval to the completed page. Products are found by name and addressed through the
 * "#N" item id the host prints, so ids are read from the current screen each time.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Valdelor.Tests
{
    public class BasketTests
    {
        // Taps "Sepete Ekle" on the first product line naming the product (home lists).
        static void Add(AppRun app, string name)
        {
            // Waits until the name is on screen, then takes the item id N from the first line
            // shaped like "#N  k. ...name". When nothing matches, N is empty and the command
            // becomes "tap #/Sepete Ekle".
            var n = Regex.Match(app.WaitFor(name), @"#(\d+) +\d+\. [^\n]*" + name).Groups[1].Value;
            app.Do($"tap #{n}/Sepete Ekle");
        }

        /// <summary>
        /// Same lookup as Add, but on the current Screen without waiting, so it only finds lines
        /// already shown by the last command.
        /// </summary>
        static string Line(AppRun app, string name) => Regex.Match(app.Screen, @"#(\d+) +\d+\. [^\n]*" + name).Groups[1].Value;

        // A fresh guest with the given products in the basket tab.
        static AppRun Basket(params string[] names)
        {
            // Each call starts its own app on a new data folder.
            var app = AppRun.AtHome();
            foreach (var name in names) Add(app, name);
            app.Do("tab Sepetim");
            // Waiting for the list view rather than the tab means the lines are on screen before
            // Line reads it.
            app.WaitFor("ShoppingCartItemListView");
            return app;
        }

        static AppRun LoggedIn(params string[] names)
        {
            // Starts from the seeded customer's cart emptied by AppRun, so earlier orders don't
            // change the totals asserted here.
            var app = AppRun.SeededCustomerWithEmptyCart();
            foreach (var name in names) Add(app, name);
            app.Do("tab Sepetim");
            app.WaitFor("Devam Et");
            return app;
        }

        // A cash order from the address step; answers the completed page's text.
        static string Order(AppRun app)
        {
            // Picks the seeded address by its text, then tomorrow's 15:00 - 18:00 slot and the
            // first listed payment method.
            app.Do("tap Şair Nefi");
            app.Do("tap Devam Et");
            app.TomorrowAt("15:00 - 18:00");
            app.Do("select payment_method_list 1");
            app.WaitFor("btnApprove");
            // Both agreement boxes are toggled before approval; approval then raises a dialog that
            // is answered with "Devam Et".
            app.Do("toggle chkContrat");
            app.Do("toggle chkDisclosure");
            app.Do("tap btnApprove");
            app.WaitFor("[Devam Et]");
            app.Do("answer Devam Et");
            // Returns the completed page's screen so callers can read the order number from it.
            return app.WaitFor("OrderCompletedPage");
        }

        [Fact]
        public void BasketTabShowsLinesTotalsAndBadgeAndTakesChanges()
        {
            using var app = Basket("Elma Amasya", "Günlük Süt");
            // Totals trace: 102,30 becomes 73,79 when Süt (32,50) goes and Elma rises by 0.1 kg at
            // 39,90 per kg (+3,99), since 102,30 − 32,50 + 3,99 = 73,79.
            Assert.Contains("2 items", app.Screen);
            Assert.Contains("*2 102,30 ₺", app.Screen);
            Assert.Contains("Ücretsiz teslimat için sepetinize 327,60 ₺", app.Screen);
            // "+" on a kg-sold line steps by 0.1, so 1 kg becomes 1.1 kg and the price 1.1 × 39,90
            // = 43,89.
            app.Do($"tap #{Line(app, "Elma")}/+");
            Assert.Contains("1.1 · kg", app.Screen);
            app.WaitFor("43,89 ₺");
            // Removing a line asks for confirmation first.
            app.Do($"tap #{Line(app, "Günlük Süt")}/close.png");
            app.Do("answer Tamam");
            Assert.Contains("1 items", app.WaitFor("*1 73,79 ₺"));
            // Selecting the remaining line opens its product page; back returns to the basket.
            app.Do($"select ShoppingCartItemListView 1");
            Assert.Contains("Elma Amasya", app.WaitFor("ProductDetailPage"));
            app.Do("back");
            // The bin empties the whole basket after confirmation, leaving the empty view whose
            // button leads home.
            app.Do("tap recycling_bin.png");
            app.Do("answer Tamam");
            Assert.Contains("Gösterilecek ürün yok.", app.WaitFor("Alışverişe Devam Et"));
            Assert.Contains("== HomePage", app.Do("tap Alışverişe Devam Et"));
        }

        [Fact]
        public void BelowTheMinimumAsksToDeleteAndNoKeepsTheSavedAmount()
        {
            using var app = Basket("Elma Amasya");
            var line = $"tap #{Line(app, "Elma")}/-";
            // Five steps of −0.1 take the 1 kg line to 0.5 kg, shown as 0.5 × 39,90 = 19,95. The
            // sixth step would go under the 0.5 kg minimum and raises the alert.
            for (int i = 0; i < 5; i++) app.Do(line);
            app.WaitFor("19,95 ₺");
            Assert.Contains("alert \"Bu ürün en az 0.5 kg alınabilir.\"", app.Do(line));
            // "Hayır" keeps 0.5 kg rather than the attempted 0.4 kg; a later "Evet" removes the
            // line.
            app.Do("answer Hayır");
            Assert.Contains("0.5 · kg", app.Screen);
            app.Do(line);
            app.Do("answer Evet");
            app.WaitFor("Gösterilecek ürün yok.");
        }

        [Fact]
        public void CouponIsRefusedWhenUnknownAndAppliedThenRemoved()
        {
            using var app = Basket("Beyaz Peynir");
            // An unknown code is refused. HOSGELDIN takes 25,00 off, turning 319,80 into 294,80,
            // and tapping the coupon again offers removal, which restores 319,80.
            app.Do("tap coupon.png");
            Assert.Contains("The coupon code is not valid.", app.Do("answer XYZ"));
            app.Do("answer Tamam");
            app.Do("tap coupon.png");
            app.Do("answer HOSGELDIN");
            Assert.Contains("25,00 ₺", app.WaitFor("294,80 ₺"));
            Assert.Contains("İndirim Tutarı", app.Do("tap coupon.png"));
            app.Do("answer Kaldır");
            app.WaitFor("319,80 ₺");
        }

        [Fact]
        public void NotesAreSavedAndAnEmptyOrderNoteClearsIt()
        {
            using var app = Basket("Günlük Süt");
            // The line's note icon saves a line note and reports a cart update. The page's note
            // icon saves the order note, and an empty answer is still reported as saved.
            app.Do($"tap #{Line(app, "Günlük Süt")}/write_note.png");
            Assert.Contains("toast Sepetiniz güncellendi", app.Do("answer Soğuk olsun"));
            app.Do("tap write_note.png");
            Assert.Contains("Sipariş notunuz kaydedildi", app.Do("answer Zile basmayın"));
            app.Do("tap write_note.png");
            Assert.Contains("Sipariş notunuz kaydedildi", app.Do("answer"));
        }

        [Fact]
        public void CheckoutSendsAGuestToLoginAndTheServerWarningBlocks()
        {
            // The guest run is disposed before the next run starts; runs share process-wide
            // environment variables, and tests in this assembly run one at a time.
            using (var guest = Basket("Günlük Süt"))
                Assert.Contains("LoginPage", guest.Do("tap Devam Et"));
            using var app = LoggedIn("Günlük Süt");
            // Süt alone (32,50) is under the 100,00 minimum, so the warning stops checkout. Adding
            // Beyaz Peynir passes the minimum and leads through the packaging choice to the
            // address page.
            Assert.Contains("The minimum order amount is 100,00 ₺.", app.Do("tap Devam Et"));
            app.Do("answer Tamam");
            app.Do("tab Ana Sayfa");
            Add(app, "Beyaz Peynir");
            app.Do("tab Sepetim");
            app.WaitFor("2 items");
            app.Do("tap Devam Et");
            app.WaitFor("Bez çanta");
            app.Do("select cvContent 2");
            app.WaitFor("CheckoutOrderAddressPage");
        }

        [Fact]
        public void AddressStepNeedsSelectionsAndOffersPickupNoInvoiceAndFastDelivery()
        {
            using var app = AppRun.AtAddressStep();
            Assert.Contains("Mağazadan Teslim Al", app.Screen);
            Assert.Contains("Hızlı Teslimat", app.Screen);
            Assert.DoesNotContain("Fatura istemiyorum", app.Screen);
            // Continuing with nothing chosen raises an alert. Choosing store pickup reveals the
            // unchecked no-invoice box, and ticking it lets checkout reach the delivery time page.
            Assert.Contains("alert", app.Do("tap Devam Et"));
            app.Do("answer Tamam");
            app.Do("tap Mağazadan Teslim Al");
            Assert.Contains("CheckBox: off", app.WaitFor("Fatura istemiyorum"));
            app.Do("tap Fatura istemiyorum");
            app.Do("tap Devam Et");
            app.WaitFor("DeliveryTimeSummaryPage");
        }

        [Fact]
        public void AddressAddedFromTheAddressStepComesBackSelected()
        {
            // Uses the second seeded customer; the address saved from the step comes back as item
            // 2 and already switched on.
            using var app = AppRun.AtAddressStep("ali@shop.example", "Ali12345");
            app.Do("tap add_green");
            app.WaitFor("AddCustomerAddressPage");
            app.Do("type #4 İş");
            app.Do("type #29 Bahariye Cad. No:10");
            app.Do("tap Kaydet");
            Assert.Contains("2. on · İş · Bahariye Cad. No:10", app.WaitFor("CheckoutOrderAddressPage"));
            app.Do("tap Devam Et");
            app.WaitFor("DeliveryTimeSummaryPage");
        }

        [Fact]
        public void DeliveryHourIsSavedAndCapacityModeOnlyShows()
        {
            using (var app = AppRun.AtAddressStep())
            {
                app.Do("tap Şair Nefi");
                app.Do("tap Devam Et");
                // The chosen 18:00 - 21:00 slot shows in the payment step's summary. The profile's
                // zone capacity view lists slots, but tapping one only reaches the delivery
                // summary page.
                app.TomorrowAt("18:00 - 21:00");
                app.Do("select payment_method_list 1");
                Assert.Contains("18:00 - 21:00", app.WaitFor("lblDeliveryInfoSummary"));
                app.Do("tab Ana Sayfa");
                app.Do("tap btnRegistredUserProfile");
                app.Do("tap Bölge Kapasitesi");
                app.WaitFor("3. 15:00");
                Assert.Contains("DeliveryTimeSummaryPage", app.Do("tap 15:00 - 18:00"));
            }
        }

        [Fact]
        public void OrderIsCompletedListedAndManagedFromItsDetail()
        {
            using var app = AppRun.AtAddressStep();
            // The order number read here is later matched against the detail's lblOrderNumber.
            var number = Regex.Match(Order(app), @"Sipariş numaranız: (\d+)").Groups[1].Value;
            Assert.Contains("== HomePage", app.Do("tap Alışverişe Devam Et"));
            // Placing the order leaves the basket empty.
            Assert.Contains("Gösterilecek ürün yok.", app.Do("tab Sepetim"));
            app.Do("tab Ana Sayfa");
            app.Do("tap btnRegistredUserProfile");
            app.Do("tap Siparişlerim");
            Assert.Matches(@"\[\S+ *\d*\]", app.WaitFor("Sipariş alındı"));
            app.Do("select list_shopping_list 1");
            Assert.Contains("lblOrderNumber: " + number, app.WaitFor("Beyaz Peynir"));
            app.Do("tap Mağazayı Ara");
            // Calling the store asks first and then dials the store's number; reordering copies
            // the order's items into the basket.
            Assert.Contains("[dial 02161234567]", app.Do("answer Tamam"));
            app.Do("tap Tekrar Sipariş");
            Assert.Contains("Siparişteki ürünler sepetinize eklendi", app.Do("answer Tamam"));
            app.Do("tap Siparişi İptal Et");
            app.Do("select cvContent 3");
            app.Do("type editorArea ab");
            // A two-character cancel reason is refused as under three characters. The second try
            // with a longer reason cancels, and the order list shows it as cancelled.
            Assert.Contains("en az 3 karakter", app.Do("tap positiveButton"));
            app.Do("answer Tamam");
            app.Do("tap Siparişi İptal Et");
            app.Do("select cvContent 3");
            app.Do("type editorArea Adres değişti");
            app.Do("tap positiveButton");
            app.WaitFor("Siparişiniz iptal edildi");
            app.Do("answer Tamam");
            Assert.Contains("İptal edildi", app.WaitFor("OrdersPage"));
        }

        [Fact]
        public void AdditionalOrderKeepsTheParentAndGoesStraightToPayment()
        {
            using var app = AppRun.AtAddressStep();
            Order(app);
            app.Do("tap Alışverişe Devam Et");
            app.Do("tap btnRegistredUserProfile");
            app.Do("tap Siparişlerim");
            app.WaitFor("Sipariş alındı");
            app.Do("select list_shopping_list 1");
            app.WaitFor("btnAdditionalOrder");
            // An additional order sends the customer home, and the basket then offers to cancel
            // it. After packaging, a notice says the items join the earlier order, and address and
            // time are skipped on the way to payment.
            app.Do("tap btnAdditionalOrder");
            app.WaitFor("== HomePage");
            Add(app, "Günlük Süt");
            app.Do("tab Sepetim");
            Assert.Contains("Ek Siparişi İptal Et", app.WaitFor("32,50 ₺"));
            app.Do("tap Devam Et");
            app.WaitFor("Plastik poşet");
            app.Do("select cvContent 1");
            app.WaitFor("önceki siparişinize eklenecek");
            app.Do("answer Devam Et");
            app.WaitFor("TokenFlex");
        }

        [Fact]
        public void ShoppingListsAreAddedRenamedFilledAndEmptied()
        {
            // The seeded customer with an emptied basket and no products added.
            using var app = LoggedIn();
            app.Do("tab Ana Sayfa");
            app.Do("tap btnRegistredUserProfile");
            app.Do("tap Alışveriş Listesi");
            Assert.Contains("Diğer seçenekler için öğeyi kaydırın.", app.WaitFor("ShoppingListPage"));
            // close.png closes the hint checked above before a list named Haftalık is added.
            app.Do("tap close.png");
            app.Do("tap +");
            app.Do("answer Haftalık");
            app.WaitFor("Haftalık · 0 ürün");
            app.Do("tab Ana Sayfa");
            app.Do("tap barcode_scan");
            // Scanning a product barcode and adding it to the list raises the list's count from 0
            // to 1 ürün.
            app.Do("scan 2000000001019");
            Assert.Contains("toast Ürün alışveriş listesine eklendi", app.Do("tap Alışveriş Listesine Ekle"));
            app.Do("back");
            app.Do("tap btnRegistredUserProfile");
            app.Do("tap Alışveriş Listesi");
            app.WaitFor("Haftalık · 1 ürün");
            app.Do("select list_shopping_list 1");
            app.WaitFor("Elma Amasya");
            app.Do("tap close.png");
            // edit_text renames the list. The product's "#4" buttons add it to the basket, then
            // remove it: once on the detail page and again after going back.
            app.Do("tap edit_text");
            Assert.Contains("Hafta sonu", app.Do("answer Hafta sonu"));
            Assert.Contains("1 39,90 ₺", app.Do("tap #4/Sepete Ekle"));
            app.Do("select list_shopping_list_detail 1");
            app.WaitFor("ProductDetailPage");
            app.Do("back");
            Assert.Contains("0 items", app.Do("tap #4/Kaldır"));
            app.Do("back");
            Assert.Contains("0 items", app.Do("tap #4/Kaldır"));
        }
    }
}
