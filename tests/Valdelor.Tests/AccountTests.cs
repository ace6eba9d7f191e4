/*
 * End-to-end tests of the login, registration, profile, address and contact screens. Each test
 * opens the app through AppRun, drives it with text commands such as tap, type, pick, toggle,
 * select, answer and back, and asserts on the text a command returns or on Screen. Lines the
 * server prints are gathered in Sent, so a test can read back an SMS code or a mailed password
 * with Last. Profile and LoggedIn open the profile menu as a guest or as a given user. Registered
 * signs up a new user through the form and the SMS code. Push places a page directly on the Shell
 * stack.
 */
extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Views.Etailer;
using Xamarin.Forms;
using Xunit;
using Srv = server::EtailerServer.Server;

namespace Valdelor.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Shared by every test in the class and never cleared, so it holds the server output of
        /// all earlier tests in this process; a lookup must be keyed on something unique to its
        /// test, such as the random phone number in Registered.
        /// </summary>
        static readonly List<string> Sent = new List<string>();
        /// <summary>
        /// The static constructor runs once, before the first test here, so the handler is added
        /// only once; the lock keeps Print from adding lines while Last is reading the list.
        /// </summary>
        static AccountTests() => Srv.Print += s => { lock (Sent) Sent.Add(s); };

        /// <summary>
        /// Matches every collected line against pattern and returns group 1 of the latest match.
        /// With no match, Last throws InvalidOperationException and the test fails. For a line
        /// "[sms 5312345678] your code: 4821" and the pattern used in Registered, it returns
        /// "4821".
        /// </summary>
        static string Last(string pattern) { lock (Sent) return Sent.Select(s => Regex.Match(s, pattern)).Last(m => m.Success).Groups[1].Value; }

        /// <summary>
        /// Opens the profile menu from home by tapping whichever profile button the home screen
        /// shows, registered or unregistered, so it works whether or not the run starts logged in.
        /// </summary>
        static AppRun Profile()
        {
            var app = AppRun.AtHome();
            app.Do(app.Screen.Contains("btnRegistredUserProfile") ? "tap btnRegistredUserProfile" : "tap btnUnregistredUserProfile");
            return app;
        }

        /// <summary>
        /// Starts logged in with the given credentials and opens the profile menu, so callers can
        /// tap its rows straight away.
        /// </summary>
        static AppRun LoggedIn(string user, string password)
        {
            var app = AppRun.LoggedIn(user, password);
            app.Do("tap btnRegistredUserProfile");
            return app;
        }

        /// <summary>
        /// Builds and pushes the page inside the UI-thread callback. This does not go through Do,
        /// so callers wait with WaitFor or reread Host.Screen() before checking the page.
        /// </summary>
        static void Push(Func<Page> page) => AndroidStandIn.UiThread.Send(() => Shell.Current.Navigation.PushAsync(page()));

        /// <summary>
        /// Asserts on the text the command itself returns, not on an earlier Screen.
        /// </summary>
        static void Has(AppRun app, string command, string text) => Assert.Contains(text, app.Do(command));

        // Registration through the form and the SMS code; ends logged in on HomePage.
        static AppRun Registered(string email)
        {
            // The upper bound of Random.Next is exclusive, so the suffix runs from 10000000 to
            // 99999998 and the phone always has ten digits starting with 53, e.g. 5312345678. A
            // fresh number on each call keeps the SMS lookup below from matching codes sent for
            // other registrations.
            string phone = "53" + Random.Shared.Next(10000000, 99999999);
            var app = Profile();
            app.Do("tap Giriş Yap");
            app.Do("tap Üye Ol");
            // Fills the fields in the order RegistrationRefusesEachInvalidField checks them, then
            // sets toggle #32, which the last refusal there asks for.
            foreach (var c in new[] { "type #3 Ayşe", "type #6 Kaya", "type #9 " + email, "type #12 Ayse1234", "type #16 Ayse1234",
                "type #24 " + phone, "pick DateTimePickerView 1990-05-01", "pick spnJob 2", "toggle #32" })
                app.Do(c);
            // A valid form leads to the SMS check page instead of a refusal.
            Has(app, "tap btnSaveCustomer", "CheckSmsValidationPage");
            // A wrong code goes in first to see it refused; its alert must be answered before the
            // real code is typed.
            Has(app, "type PINView 000000", "The code is wrong.");
            app.Do("answer Tamam");
            // Types the code the server printed for this phone; the success message shows that the
            // account was created.
            Has(app, "type PINView " + Last(@"\[sms " + phone + @"\] .*code: (\d+)"), "Üyeliğiniz oluşturuldu.");
            // Registration ends on home with the registered-user profile button, which callers
            // such as EditProfileSavesThenDeleteAccountLogsOut then tap.
            app.WaitFor("btnRegistredUserProfile: AK");
            return app;
        }

        [Fact]
        public void LogInRefusesEmptyFieldsAndAWrongPasswordThenLogsIn()
        {
            using var app = Profile();
            app.Do("tap Giriş Yap");
            // #8 is the login button on this page; with both fields empty, the user-name refusal
            // comes first.
            Has(app, "tap #8", "Lütfen kullanıcı adınızı girin.");
            app.Do("answer Tamam");
            app.Do("type #3 deniz@shop.example");
            // With a user name but no password, the refusal comes as an alert titled Bilgi.
            Has(app, "tap #8", "alert \"Bilgi\"");
            app.Do("answer Tamam");
            app.Do("type #6 wrong1");
            // The output of tapping #7 lists the #6 entry with its plain text, which confirms the
            // field holds wrong1.
            Has(app, "tap #7", "#6 Entry: \"wrong1\"");
            Has(app, "tap #8", "The e-mail address or password is wrong.");
            app.Do("answer Tamam");
            app.Do("type #6 Deniz123");
            app.Do("tap #8");
            app.WaitFor("UserName: Deniz Yılmaz"); // after a refusal the login returns to the profile
            Assert.Contains("Çıkış Yap", app.Screen);
        }

        [Fact]
        public void GuestContinuesFromTheBasketWithoutLogIn()
        {
            using var app = AppRun.AtHome();
            app.Do("tap #24/Sepete Ekle");
            app.Do("tab Sepetim");
            Has(app, "tap Devam Et", "Üye Olmadan Devam Et");
            // Continuing as a guest stays on the basket page instead of opening the login page.
            Assert.Contains("== BasketPage", app.Do("tap Üye Olmadan Devam Et"));
        }

        [Fact]
        public void RegisterWithSmsCodeWrongThenRightLogsIn()
        {
            // The random six-hex-digit part of the e-mail keeps repeated runs from being refused
            // as already registered, the refusal that the last step of
            // RegistrationRefusesEachInvalidField expects for a used address.
            using var app = Registered("kayit" + Guid.NewGuid().ToString("N")[..6] + "@shop.example");
        }

        [Fact]
        public void RegistrationRefusesEachInvalidField()
        {
            using var app = Profile();
            app.Do("tap Giriş Yap");
            app.Do("tap Üye Ol");
            // Each pair fixes the field the previous refusal named and expects the next refusal,
            // so the pairs follow the order in which the form validates; reordering them breaks
            // the test.
            foreach (var (command, refusal) in new[] {
                ("", "Ad zorunludur."), ("type #3 Ayşe", "Soyad zorunludur."), ("type #6 Kaya", "E-posta zorunludur."),
                ("type #9 ayse", "E-posta. Biçim hatalı."), ("type #9 deniz@shop.example", "Şifre zorunludur."),
                ("type #12 abc", "Şifreniz en az 6 karakter olmalıdır."), ("type #12 Ayse1234", "Şifre (tekrar) zorunludur."),
                ("type #16 Ayse12", "Şifreler eşleşmiyor."), ("type #16 Ayse1234", "Cep Telefonu zorunludur."),
                ("type #24 532", "Cep Telefonu en az 15 karakter olmalıdır."), ("type #24 5329876543", "Doğum Tarihi zorunludur."),
                ("pick DateTimePickerView 1990-05-01", "Kişisel veri onayı zorunludur.") })
            {
                // The empty command saves the untouched form first.
                if (command != "") app.Do(command);
                Has(app, "tap btnSaveCustomer", refusal);
            }
            app.Do("answer Tamam");
            // With this toggle set, every field is valid, but the e-mail typed earlier belongs to
            // an existing account, so the save is refused as a duplicate.
            app.Do("toggle #32");
            Has(app, "tap btnSaveCustomer", "is already registered");
        }

        [Fact]
        public void EditProfileSavesThenDeleteAccountLogsOut()
        {
            using var app = Registered("sil" + Guid.NewGuid().ToString("N")[..6] + "@shop.example");
            app.Do("tap btnRegistredUserProfile");
            // The form opens filled with the registered first name.
            Has(app, "tap Profil Bilgileri", "\"Ayşe\"");
            // The contracts link opens the contract text in a web viewer; back returns to the
            // form.
            Has(app, "tap contractsLabel", "WebViwer: Üyelik sözleşmesi metni.");
            app.Do("back");
            app.Do("type #3 Ayşegül");
            app.Do("pick DateTimePickerView 1990-05-01");
            Has(app, "tap btnSaveCustomer", "Bilgileriniz kaydedildi.");
            app.Do("tap Profil Bilgileri");
            // Reopening the form shows the saved name, so the edit was kept after the page closed.
            app.WaitFor("\"Ayşegül\"");
            Has(app, "tap Hesabımı Sil", "Hesabınız kalıcı olarak silinecek.");
            // Confirming shows the server's deletion message; after it is answered, home shows the
            // guest profile button.
            Has(app, "answer Evet", "Your account has been deleted.");
            app.Do("answer Tamam");
            app.WaitFor("btnUnregistredUserProfile");
        }

        [Fact]
        public void ResetPasswordChecksTheEmailAndSendsItAfterTheSmsCode()
        {
            using var app = Profile();
            app.Do("tap Giriş Yap");
            app.Do("tap Şifremi Unuttum");
            // With the e-mail field #2 empty, the refusal is the required-field message.
            Has(app, "tap SubmitButton", "zorunludur.");
            app.Do("type #2 ece");
            Has(app, "tap SubmitButton", "Biçim hatalı.");
            app.Do("type #2 ece@shop.example");
            // A well-formed address of an existing account leads to the SMS check.
            Has(app, "tap SubmitButton", "CheckSmsValidationPage");
            // The code comes from the SMS the server sent to the phone stored for that account,
            // and the success text says the password was sent by e-mail.
            Assert.Contains("adresine gönderildi.", app.Do("type PINView " + Last(@"\[sms 5337654321\] .*code: (\d+)")));
            // The server's mail to that address carries the new password; only its first letter is
            // checked.
            Assert.StartsWith("R", Last(@"\[email ece@shop.example\] .*password is (\w+)"));
        }

        [Fact]
        public void ChangePasswordRefusesBadInputThenLogsInAgain()
        {
            using var app = LoggedIn("can@shop.example", "Can12345");
            app.Do("tap Şifre Değiştir");
            // Refusals come in validation order; the last pair types the current password again as
            // the new one.
            foreach (var (command, refusal) in new[] {
                ("", "Mevcut Şifre zorunludur."), ("type #3 Can12345", "Yeni Şifre zorunludur."), ("type #7 Can12345", "Yeni Şifre (tekrar) zorunludur."),
                ("type #11 Can99999", "Şifreler eşleşmiyor."), ("type #11 Can12345", "Yeni şifre mevcut şifreden farklı olmalıdır.") })
            {
                if (command != "") app.Do(command);
                Has(app, "tap Kaydet", refusal);
                // Only some refusals come as alerts, so an alert is answered only when the screen
                // shows one.
                if (app.Screen.Contains("alert")) app.Do("answer Tamam");
            }
            app.Do("type #7 Can45678");
            app.Do("type #11 Can45678");
            // A successful change leaves the user on LoginPage, where the new password is then
            // used to log in.
            Has(app, "tap Kaydet", "Şifreniz değiştirildi.");
            Assert.Contains("LoginPage", app.Screen);
            app.Do("type #3 can@shop.example");
            app.Do("type #6 Can45678");
            app.Do("tap #8");
            app.WaitFor("UserName: Can Öztürk");
        }

        [Fact]
        public void ProfileMenuOpensEachRowAndLogsOut()
        {
            // As a guest, the menu offers login and hides the orders row.
            using (var guest = Profile())
            {
                Assert.Contains("Giriş Yap", guest.Screen);
                Assert.DoesNotContain("Siparişlerim", guest.Screen);
            }
            using var app = LoggedIn("deniz@shop.example", "Deniz123");
            // Each row must open the named page; back returns to the menu for the next row.
            foreach (var (row, page) in new[] { ("Siparişlerim", "OrdersPage"), ("Profil Bilgileri", "UserRegistrationPage"),
                ("Şifre Değiştir", "ChangePasswordPage"), ("Adreslerim", "CustomerAddressPage"), ("Alışveriş Listesi", "ShoppingListPage"),
                ("Teslimat Bölgesi Seçin", "PreDeliveryZonePage"), ("Bölge Kapasitesi", "DeliveryTimeSummaryPage"),
                ("İletişim Formu", "ContactFormPage"), ("Bildirimler", "NotificationListViewPage") })
            {
                Has(app, "tap " + row, "== " + page);
                app.Do("back");
            }
            Has(app, "tap Yardım", "== TutorialPage");
            app.Do("back");
            // Logging out asks for confirmation; after Evet, home shows the guest profile button.
            Has(app, "tap Çıkış Yap", "Çıkış yapmak istediğinize emin misiniz?");
            app.Do("answer Evet");
            app.WaitFor("btnUnregistredUserProfile");
        }

        [Fact]
        public void AddressesAddWithValidationAndDelete()
        {
            using var app = LoggedIn("deniz@shop.example", "Deniz123");
            app.Do("tap Adreslerim");
            // The account starts with one address, listed as 1. Ev.
            app.WaitFor("1. Ev");
            app.Do("tap +");
            app.WaitFor("T.C. Kimlik No");
            // Refusals come one per save, in field order: title, address, identity number, then
            // the identity number's 11-character minimum.
            Has(app, "tap Kaydet", "Adres Başlığı zorunludur.");
            app.Do("type #4 İş");
            Has(app, "tap Kaydet", "Adres zorunludur.");
            app.Do("type #35 Bahariye Cad. No:10");
            Has(app, "tap Kaydet", "T.C. Kimlik No zorunludur.");
            app.Do("type #23 123");
            Has(app, "tap Kaydet", "T.C. Kimlik No en az 11 karakter olmalıdır.");
            app.Do("type #23 10000000146");
            Has(app, "tap Kaydet", "Adresiniz eklendi.");
            app.WaitFor("2. İş");
            // Deleting asks for confirmation; after Tamam, the list is back to one item without
            // the new address.
            Has(app, "tap #5/recycling_bin", "Silmek istediğinize emin misiniz?");
            app.Do("answer Tamam");
            Assert.DoesNotContain("2. İş", app.WaitFor("1 items"));
        }

        [Fact]
        public void InvoiceAddressNeedsIdentityNumberForPersonalAndTaxDataForOrganisation()
        {
            using var app = LoggedIn("deniz@shop.example", "Deniz123");
            // Opens an invoice address form directly; it starts on the personal type, Bireysel.
            Push(() => new AddCustomerAddressPage(0, AddressTypeEnum.Invoice));
            app.WaitFor("Bireysel");
            foreach (var c in new[] { "type #4 Fatura", "type #38 Bahariye Cad. No:10", "type #26 123" }) app.Do(c);
            Has(app, "tap Kaydet", "T.C. Kimlik No en az 11 karakter olmalıdır.");
            // Switching to Kurumsal replaces the identity-number rule with tax-data rules, and
            // #26, which held the identity number, now takes the tax number.
            app.Do("tap Kurumsal");
            Has(app, "tap Kaydet", "Vergi Numarası zorunludur.");
            app.Do("type #26 1234567890");
            Has(app, "tap Kaydet", "Vergi Dairesi zorunludur.");
        }

        [Fact]
        public void ChangeLanguageSwitchesTheTexts()
        {
            using var app = Profile();
            Assert.Contains("Giriş Yap", app.Screen);
            Push(() => new ChangeAppLanguagePage());
            app.WaitFor("English");
            // Item 2 of the language list switches to English and shows an alert.
            Has(app, "select listView 2", "alert");
            app.Do("answer Tamam");
            app.WaitFor("HomePage");
            // The login row in English shows that the texts changed.
            Assert.Contains("Log In", app.Do("tap btnUnregistredUserProfile"));
            Push(() => new ChangeAppLanguagePage());
            app.WaitFor("Türkçe");
            app.Do("select listView 1");
            // The alert is now in English, so it is answered with OK instead of Tamam.
            app.Do("answer OK");
            app.WaitFor("HomePage");
            Assert.Contains("Giriş Yap", app.Do("tap btnUnregistredUserProfile"));
        }

        [Fact]
        public void ContactMailsOnlyForCustomersAndListsTheStoresWithMapAndPhone()
        {
            using (var guest = Profile())
            {
                guest.Do("tap İletişim Formu");
                // A guest gets a toast instead of the e-mail composer.
                Has(guest, "tap Müşteri Hizmetlerine E-posta Gönder", "[toast");
            }
            using var app = LoggedIn("deniz@shop.example", "Deniz123");
            app.Do("tap İletişim Formu");
            // The store list marks the customer's delivery store.
            Assert.Matches("1. Kadıköy Şubesi .*Teslimat mağazanız", app.Screen);
            Has(app, "tap Müşteri Hizmetlerine E-posta Gönder", "[email ");
            Has(app, "tap #6/location", "Map: Dornetec Kadıköy Şubesi");
            Assert.DoesNotContain("Kadıköy Şubesi (", app.Do("tap #7/location"));
            Has(app, "tap #6/outgoing_call", "Bu numarayı aramak istiyor musunuz?");
            Has(app, "answer Tamam", "[dial 02161234567]");
        }

        [Fact]
        public void AboutHelpAndTutorialPages()
        {
            using var app = Profile();
            Has(app, "tap Yardım", "== TutorialPage");
            app.Do("back");
            Push(() => new HelpPage());
            // Push does not refresh Screen, so Screen is reread from the host and stored back
            // before the check.
            Assert.Contains("== HelpPage", app.Screen = app.Host.Screen());
            app.Do("back");
            Push(() => new AboutPage());
            // The About page shows the tracked version, prefixed with V:.
            Assert.Contains("txtTrackVersion: V:", app.Screen = app.Host.Screen());
            Assert.DoesNotContain("#3 ", app.Screen); // this customer names no links
        }
    }
}
