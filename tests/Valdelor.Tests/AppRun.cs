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

        // A seeded customer (Deniz by default) logged in from Home, with the cart left from earlier tests emptied, back on HomePage.
        public static AppRun SeededCustomerWithEmptyCart(string email = "deniz@shop.example", string password = "Deniz123")
        {
            var app = AtHome();
            app.Do("tap btnUnregistredUserProfile");
            app.Do("tap Giriş Yap");
            app.Do("type #3 " + email);
            app.Do("type #6 " + password);
            app.Do("tap #8");
            app.WaitFor("btnRegistredUserProfile");
            app.Do("tab Sepetim");
            if (app.WaitFor("BasketPage").Contains("recycling_bin") && app.Do("tap recycling_bin.png").Contains("alert"))
                app.Do("answer Tamam");
            app.Do("tab Ana Sayfa");
            return app;
        }

        public void Dispose() => Host.Dispose();
    }
}
