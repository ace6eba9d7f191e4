// Stands in for the few app helpers (Utils, ConstantHelper, App…) that 001's model classes call, so the models compile here.
using System.Text.RegularExpressions;
using Valdelor.Etailer.Models;

namespace Valdelor.Etailer
{
    static class App { public static Helpers.ValdelorMobileEtailerCustomerEnum AppCustomer; }
    namespace Resources { static class Unused { } }
    namespace Services { static class Constants { public static string keyCurrentCustomerId = "CurrentCustomerId", keyLanguageCulture = "LanguageCulture"; } }
}

namespace Valdelor.Etailer.Helpers
{
    static class ConstantHelper { public static string CurrentCurrencySymbol => EtailerServer.Server.Currency; public static decimal MultiplierOfScaledProduct => 0.1m; }
    static class LocalizationHelper { public static string GetString(string key) => key; }
    sealed class ShoppingCartHelper
    {
        public static readonly ShoppingCartHelper GetInstance = new ShoppingCartHelper();
        public CheckProductModel IsProductInShoppingCart(long productId) => new CheckProductModel();
    }
    static class Utils
    {
        public static string StripHTML(string s) => s == null ? null : Regex.Replace(s, "<.*?>", string.Empty);
        public static string calculatePercentageDiff(float oldPrice, float price) => oldPrice > price && oldPrice > 0 ? "%" + (int)System.Math.Round((oldPrice - price) * 100 / oldPrice) : null;
        /// <summary>
        /// No preferences are stored here. GetIntPreferences always gives 0 and
        /// GetStringPreferences always gives "tr-TR", whatever the key, and SaveIntPreferences
        /// drops its value.
        /// </summary>
        public static int GetIntPreferences(string key) => 0;
        public static string GetStringPreferences(string key) => "tr-TR";
        public static System.Threading.Tasks.Task SaveIntPreferences(string key, int value) => System.Threading.Tasks.Task.CompletedTask;
    }
}
