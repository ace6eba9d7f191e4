extern alias server;
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valdelor.Tests
{
    /// <summary>
    /// Starts the app through MainActivity as the host does, on a fresh data folder (or a given one),
    /// against one store server running in the test process, and drives it with the host's commands.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        static readonly Lazy<string> ServerUrl = new Lazy<string>(() => server::EtailerServer.Server.StartAsync().GetAwaiter().GetResult().Url);

        public readonly AndroidHost.Host Host = new AndroidHost.Host();
        public readonly string DataDir;
        public string Screen;

        public AppRun(string dataDir = null, params string[] extras)
        {
            Environment.SetEnvironmentVariable("ETAILER_REST_URL", ServerUrl.Value);
            DataDir = dataDir ?? Directory.CreateTempSubdirectory("etailer-test").FullName;
            Environment.SetEnvironmentVariable("ETAILER_DATA_DIR", DataDir);
            Screen = Host.Start(extras);
        }

        public string Do(string command) => Screen = Host.Execute(command);

        public string WaitFor(string text) => Screen = Host.WaitFor(text);

        // A fresh guest past the tutorial and the delivery zone (İstanbul, Kadıköy, Moda), on HomePage.
        public static AppRun AtHome()
        {
            var app = new AppRun();
            app.WaitFor("TutorialPage");
            app.Do("tap SkipButton");
            app.Do("tap btnSaveCustomer");
            foreach (var next in new[] { "DeliveryZoneCountyPage", "DeliveryZoneDistrictPage", "== HomePage" })
            {
                app.Do("select listView 1");
                app.WaitFor(next);
            }
            return app;
        }

        // A customer logged in from Home, back on HomePage.
        public static AppRun LoggedIn(string email, string password)
        {
            var app = AtHome();
            app.Do("tap btnUnregistredUserProfile");
            app.Do("tap Giriş Yap");
            app.Do("type #3 " + email);
            app.Do("type #6 " + password);
            app.Do("tap #8");
            app.WaitFor("btnRegistredUserProfile");
            return app;
        }

        // A seeded customer (Deniz by default) logged in, with the cart left from earlier tests emptied, back on HomePage.
        public static AppRun SeededCustomerWithEmptyCart(string email = "deniz@shop.example", string password = "Deniz123")
        {
            var app = LoggedIn(email, password);
            app.Do("tab Sepetim");
            if (app.WaitFor("BasketPage").Contains("recycling_bin") && app.Do("tap recycling_bin.png").Contains("alert"))
                app.Do("answer Tamam");
            app.Do("tab Ana Sayfa");
            return app;
        }

        // That customer with one Beyaz Peynir, the first packaging chosen: the checkout's address step, its list loaded.
        public static AppRun AtAddressStep(string email = "deniz@shop.example", string password = "Deniz123")
        {
            var app = SeededCustomerWithEmptyCart(email, password);
            app.WaitFor("Beyaz Peynir");
            app.Do("tap #25/Sepete Ekle");
            app.Do("tab Sepetim");
            app.WaitFor("Devam Et");
            app.Do("tap Devam Et");
            app.WaitFor("Plastik poşet");
            app.Do("select cvContent 1");
            app.WaitFor("Mağazadan Teslim Al");
            return app;
        }

        // On the delivery time page: tomorrow's hour (today's may be past), then the payment methods, until they show the text.
        public void TomorrowAt(string hour, string until = "TokenFlex")
        {
            WaitFor("4. 18:00");
            Do("tap #7");
            Do("tap " + hour);
            WaitFor(until);
        }

        public void Dispose() => Host.Dispose();
    }
}
