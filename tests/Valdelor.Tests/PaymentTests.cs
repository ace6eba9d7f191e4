/*
 * Drives the checkout's payment step through the app against the server reached via the extern
 * alias. Every test begins with one item in the cart and tomorrow's 15:00 - 18:00 slot, except the
 * wallet-move test, which logs in as a second customer. Small helpers reach the payment methods
 * list, fill card forms and approve. Tests then assert on the screen text that Do and WaitFor
 * return. Tests that change shared statics (installed packages, the server's approval flag and its
 * printer) restore them in finally, so those changes do not outlive the test.
 */
extern alias server;
using System;
using System.Text.RegularExpressions;
using Xunit;
using Srv = server::EtailerServer.Server;

namespace Valdelor.Tests
{
    public class PaymentTests
    {
        // Logged in as the seeded customer with one Beyaz Peynir in an otherwise empty cart, through address and tomorrow's delivery hour (today's may be past), on the payment methods.
        static AppRun AtPaymentMethods()
        {
            var app = AppRun.AtAddressStep();
            app.Do("tap Şair Nefi");
            app.Do("tap Devam Et");
            app.TomorrowAt("15:00 - 18:00");
            return app;
        }

        /// <summary>
        /// Ticks both agreement boxes, approves and confirms the follow-up dialog; it leaves the
        /// app wherever the chosen payment goes, so callers wait for that page themselves.
        /// </summary>
        static void Approve(AppRun app)
        {
            app.Do("toggle chkContrat");
            app.Do("toggle chkDisclosure");
            app.Do("tap btnApprove");
            app.WaitFor("[Devam Et]");
            app.Do("answer Devam Et");
        }

        // Back from the approve page when the payment methods page removed itself: the delivery hour again.
        static void HourAgain(AppRun app, string until = "TokenFlex")
        {
            app.Do("back");
            app.TomorrowAt("15:00 - 18:00", until);
        }

        // Owner and number by position: the card picture above them repeats their placeholders as labels.
        static void Card(AppRun app, string number, string date, int owner = 12, int step = 2)
        {
            app.Do($"type #{owner} Deniz Yılmaz");
            app.Do($"type #{owner + step} " + number);
            app.Do("type AA/YY " + date);
            app.Do("type CVVEntry 123");
        }

        [Fact]
        public void PaymentMethodsGoOnByKind()
        {
            using var app = AtPaymentMethods();
            // Here position 1 is cash at the door, 3 the online card, 4 MasterPass and 5 Sodexo;
            // each one opens its own page or goes straight to approve.
            app.Do("select payment_method_list 1");
            Assert.Contains("lblPaymentMethod: Kapıda Nakit Ödeme", app.WaitFor("CheckoutOrderApprovePage"));
            HourAgain(app);
            app.Do("select payment_method_list 3");
            app.WaitFor("CreditCardPage");
            Card(app, "4111111111111111", "0830");
            app.Do("tap ContinueButton");
            Assert.Contains("lblPaymentMethod: Kredi Kartı ile Online Ödeme", app.WaitFor("CheckoutOrderApprovePage"));
            // Going back from approve after the card or Sodexo lands on the methods list again,
            // unlike cash at the door, which needed HourAgain.
            app.Do("back");
            app.Do("select payment_method_list 5");
            app.WaitFor("PromotionCardPage");
            app.Do("type CellPhoneInput 5321234567");
            app.Do("type CodeInput 123");
            // A three-digit code is refused with the minimum-length message and the page stays;
            // 123456 passes.
            Assert.Contains("Kod en az 6 karakter", app.Do("tap Devam Et"));
            app.Do("type CodeInput 123456");
            app.Do("tap Devam Et");
            Assert.Contains("lblPaymentMethod: Sodexo", app.WaitFor("CheckoutOrderApprovePage"));
            app.Do("back");
            app.Do("select payment_method_list 4");
            Assert.Contains("Başka Kartla Öde", app.WaitFor("MasterPassPage"));
        }

        [Fact]
        public void ApproveAtTheDoorShowsTheSummaryUsesRewardPointsAndCompletes()
        {
            using var app = AtPaymentMethods();
            app.Do("select payment_method_list 1");
            var s = app.WaitFor("lblTotalRowValue");
            Assert.Contains("lblDeliveryAddressText: Şair Nefi Sok. No:5 D:3", s);
            Assert.Contains("lblDeliveryInfoSummary:", s);
            // 8000.0 points are shown as worth 400,00 ₺, enough that using them brings this cart's
            // total row to 0,00 ₺.
            Assert.Contains("UseRewardDescription: 8000.0 puanınız var (400,00 ₺)", s);
            Assert.Contains("lblTotalRowValue: 0,00 ₺", app.Do("toggle UseRewardCheckBox"));
            Approve(app);
            Assert.Contains("Sipariş numaranız:", app.WaitFor("OrderCompletedPage"));
        }

        [Fact]
        public void OnlineCardOffersItsBonusPointsAndEndsOnTheUnpaidResult()
        {
            using var app = AtPaymentMethods();
            app.Do("select payment_method_list 3");
            app.WaitFor("CreditCardPage");
            Card(app, "5555555555554444", "0830");
            // Two passes: each Continue offers the card's 40 bonus points, and accepting leads to
            // approve; the second pass starts from a reopened card page that kept the date as
            // 08/30, so only the CVV is typed again.
            for (int i = 0; i < 2; i++)
            {
                Assert.Contains("40 bonus puan var", app.Do("tap ContinueButton"));
                app.Do("answer Puanları Kullan");
                app.WaitFor("CheckoutOrderApprovePage");
                // Stopping on the second pass keeps the app on approve for the payment below.
                if (i == 1) break;
                app.Do("back");
                app.Do("select payment_method_list 3");
                Assert.Contains("\"08/30\" (AA/YY)", app.WaitFor("CreditCardPage"));
                app.Do("type CVVEntry 123");
            }
            Approve(app);
            // The result page offers btnTryAgain, so the order ended unpaid, and Ana Sayfa from
            // there leads to HomePage.
            Assert.Contains("btnTryAgain", app.WaitFor("CreditCardResultPage"));
            Assert.Contains("== HomePage", app.Do("tap Ana Sayfa"));
        }

        [Fact]
        public void GarantiPayWaitsForTheBankAppAndChecksTheOrderOnResume()
        {
            var installed = AndroidStandIn.Host.InstalledPackages;
            try
            {
                using var app = AtPaymentMethods();
                Assert.DoesNotContain("GarantiPay", app.Screen);
                installed.Add("com.garanti.bonusapp");
                // Returning through the delivery hour rebuilds the methods list, now with
                // GarantiPay at position 5, where Sodexo sits in the other tests.
                HourAgain(app, "GarantiPay");
                app.Do("select payment_method_list 5");
                app.WaitFor("lblPaymentMethod: GarantiPay");
                // With the package removed before approval, approving stops at an alert, and
                // answering it must not leave the busy indicator running.
                installed.Clear();
                Approve(app);
                app.WaitFor("[Tamam]");
                Assert.DoesNotContain("indicator: running", app.Do("answer Tamam"));
                // Once the package is back, approval goes on to the page that waits for the bank
                // app.
                installed.Add("com.garanti.bonusapp");
                app.Do("tap btnApprove");
                app.WaitFor("[Devam Et]");
                app.Do("answer Devam Et");
                app.WaitFor("WaitingForPaymentPage");
                // Reads the GarantiOrderNumber preference on the UI thread; n is returned right
                // after Send, so the read must have run by then.
                Func<string> kept = () => { string n = null; AndroidStandIn.UiThread.Send(() => n = Valdelor.Etailer.Helpers.Utils.GetStringPreferences("GarantiOrderNumber")); return n; };
                Assert.NotEmpty(kept());
                // With payments approved on the server, the sleep and resume cycle makes the app
                // check the pending order, and finishing it should empty the saved number.
                Srv.PaymentsApproved = true;
                app.Do("sleep");
                app.Do("resume");
                Assert.Contains("Sipariş numaranız:", app.WaitFor("OrderCompletedPage"));
                Assert.Empty(kept());
            }
            finally { installed.Clear(); Srv.PaymentsApproved = false; }
        }

        // The last MasterPass code the server texted, with its phone; Listen answers the printer to put back.
        static string code, codePhone;
        /// <summary>
        /// Wraps Srv.Print so every line still reaches the previous printer, while lines matching
        /// the sms pattern store phone and code; tests keep the returned printer and restore it in
        /// finally, and read code only after waiting for the SMS page.
        /// </summary>
        static Action<string> Listen()
        {
            var print = Srv.Print;
            Srv.Print = line => { var m = Regex.Match(line, "sms (\\d+)\\] MasterPass code: (\\d+)"); if (m.Success) (codePhone, code) = (m.Groups[1].Value, m.Groups[2].Value); print(line); };
            return print;
        }

        [Fact]
        public void MasterPassRegistersWithOtpWrongThenRightListsRemovesAndPaysWithoutSaving()
        {
            var print = Listen();
            try
            {
                using var app = AtPaymentMethods();
                app.Do("select payment_method_list 4");
                app.WaitFor("Başka Kartla Öde");
                // Registers two cards the same way; only the first is given a wrong code.
                foreach (var (name, number) in new[] { ("Kart1", "5555555555554444"), ("Kart2", "4111111111111111") })
                {
                    app.Do("tap Başka Kartla Öde");
                    app.WaitFor("MasterPassCreditCardPage");
                    app.Do("type #1 " + name);
                    Card(app, number, "0330", 2, 1);
                    app.Do("tap Devam Et");
                    app.WaitFor("MasterPassSmsValidationPage");
                    if (name == "Kart1")
                    {
                        // 000000 is refused with an alert carrying 1409, and the SMS page stays
                        // for another try with the texted code.
                        app.Do("type PINView 000000");
                        Assert.Contains("1409", app.WaitFor("alert"));
                        app.Do("answer Tamam");
                        app.WaitFor("MasterPassSmsValidationPage");
                    }
                    app.Do("type PINView " + code);
                    // Each registered card is listed as its name followed by " · ".
                    app.WaitFor(name + " · ");
                }
                // Kaldır removes one card after a confirmation; the list then holds one item,
                // Kart2 masked as 411111******1111.
                app.Do("tap Kaldır");
                app.WaitFor("alert");
                app.Do("answer Tamam");
                var s = app.WaitFor("1 items");
                Assert.Contains("Kart2 · 411111******1111", s);
                Assert.DoesNotContain("Kart1 · ", s);
                // Selecting the remaining listed card and going on with it makes MasterPass the
                // method shown on approve.
                app.Do("select #3 1");
                app.Do("tap Seçili Kartla Devam Et");
                Assert.Contains("lblPaymentMethod: MasterPass", app.WaitFor("CheckoutOrderApprovePage"));
                app.Do("back");
                app.WaitFor("TokenFlex");
                app.Do("select payment_method_list 4");
                app.WaitFor("Kart2 · ");
                app.Do("tap Başka Kartla Öde");
                app.WaitFor("MasterpassCheckBox");
                // After this toggle the new card goes straight to approve, with no SMS page as in
                // registration.
                app.Do("toggle MasterpassCheckBox");
                Card(app, "4111111111111111", "0330", 2, 1);
                app.Do("tap Devam Et");
                app.WaitFor("CheckoutOrderApprovePage");
                Approve(app);
                app.WaitFor("CreditCardResultPage");
                Assert.Contains("== BasketPage", app.Do("tap btnTryAgain")); // this app runs the old web service flow: card data cleared, back to the root
            }
            finally { Srv.Print = print; }
        }

        [Fact]
        public void MasterPassLinksThePhonesWalletAndMovesItToAChangedPhone()
        {
            var print = Listen();
            try
            {
                // A second customer with a phone on the profile; delivery is switched to store
                // pickup without an invoice before choosing the hour.
                using var app = AppRun.AtAddressStep("ali@shop.example", "Ali12345");
                app.Do("tap Mağazadan Teslim Al");
                app.Do("tap Fatura istemiyorum");
                app.Do("tap Devam Et");
                app.TomorrowAt("15:00 - 18:00");
                app.Do("select payment_method_list 4");
                // The methods page offers to link the wallet for the profile phone 5369998877;
                // linking takes the texted code and lists the card Bankam.
                Assert.Contains("Label: 5369998877", app.WaitFor("Kartlarımı Bağla"));
                app.Do("tap Kartlarımı Bağla");
                app.WaitFor("MasterPassSmsValidationPage");
                app.Do("type PINView " + code);
                app.WaitFor("Bankam · 540061******0006");
                app.Do("tab Ana Sayfa");
                app.Do("tap btnRegistredUserProfile");
                app.Do("tap Profil Bilgileri");
                app.WaitFor("btnSaveCustomer");
                // Field #16 on the profile form holds the phone; a birth date is picked as well
                // before saving.
                app.Do("type #16 5361112233");
                app.Do("pick DateTimePickerView 1990-05-01");
                app.Do("tap btnSaveCustomer");
                app.Do("tab Sepetim");
                app.Do("back");
                app.WaitFor("TokenFlex");
                app.Do("select payment_method_list 4");
                // With the phone changed, opening MasterPass asks to move the wallet; the code
                // goes to 5361112233, as the captured codePhone shows, and the same card returns.
                app.WaitFor("[Evet]");
                app.Do("answer Evet");
                app.WaitFor("MasterPassSmsValidationPage");
                Assert.Equal("5361112233", codePhone);
                app.Do("type PINView " + code);
                app.WaitFor("Bankam · 540061******0006");
            }
            finally { Srv.Print = print; }
        }

        [Fact]
        public void CardChecksLuhnExpiryAndCvvInTurn()
        {
            using var app = AtPaymentMethods();
            app.Do("select payment_method_list 3");
            app.WaitFor("CreditCardPage");
            // Each Continue shows only the first failing check, so adding one field at a time
            // walks the order: owner, number, Luhn (…1112 fails, …1111 passes), format, expiry
            // (0124 is past), month range (13 and 00 refused as format), then CVV.
            foreach (var (command, refusal) in new[] {
                ("", "Lütfen kart sahibinin adını girin."), ("type #12 Deniz", "Lütfen kart numarasını girin."),
                ("type #14 4111111111111112", "Kart numarası geçersiz."), ("type #14 4111111111111111", "AA/YY biçiminde"),
                ("type AA/YY 0124", "Kartın son kullanma tarihi geçmiş."), ("type AA/YY 1330", "AA/YY biçiminde"), ("type AA/YY 0030", "AA/YY biçiminde"), ("type AA/YY 0830", "Lütfen CVV kodunu girin.") })
            {
                if (command != "") app.Do(command);
                Assert.Contains(refusal, app.Do("tap ContinueButton"));
                // Each refusal is an alert that has to be dismissed before the next attempt.
                app.Do("answer Tamam");
            }
            app.Do("type CVVEntry 123");
            app.Do("tap ContinueButton");
            Assert.Contains("lblPaymentMethod: Kredi Kartı ile Online Ödeme", app.WaitFor("CheckoutOrderApprovePage"));
        }

        [Fact]
        public void EachShownAgreementIsRequiredAndARefusedPaymentLeavesApproveUsable()
        {
            using var app = AtPaymentMethods();
            // Position 6 is TokenFlex; unlike Sodexo, a five-digit code is accepted here.
            app.Do("select payment_method_list 6");
            app.WaitFor("PromotionCardPage");
            app.Do("type CellPhoneInput 5321234567");
            app.Do("type CodeInput 12345");
            app.Do("tap Devam Et");
            app.WaitFor("lblPaymentMethod: TokenFlex");
            // Approving with no ticks names the contract first, then after chkContrat the
            // disclosure form, so each shown agreement is demanded in turn.
            app.Do("tap btnApprove");
            app.WaitFor("mesafeli satış sözleşmesini onaylayın");
            app.Do("answer Tamam");
            // SellingAgreement opens the agreement text, and Kapat hides it again.
            Assert.Contains("Satıcı ile alıcı arasındaki sözleşmedir.", app.Do("tap SellingAgreement"));
            Assert.DoesNotContain("Satıcı ile alıcı", app.Do("tap Kapat"));
            app.Do("toggle chkContrat");
            app.Do("tap btnApprove");
            app.WaitFor("ön bilgilendirme formunu onaylayın");
            app.Do("answer Tamam");
            app.Do("toggle chkDisclosure");
            // The payment is refused twice in a row; the second pass shows approve still works
            // after a refusal.
            for (int i = 0; i < 2; i++)
            {
                app.Do("tap btnApprove");
                app.WaitFor("[Devam Et]");
                app.Do("answer Devam Et");
                app.WaitFor("did not approve the payment");
                app.Do("answer Tamam");
            }
        }
    }
}
