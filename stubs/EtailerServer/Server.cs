// Stands in for the store's web API that 001's WebApiService and PaymentMethodHelper call: Kestrel on loopback, state in memory seeded from data.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;

namespace EtailerServer
{
    public static partial class Server
    {
        /// <summary>The payment provider stand-in answers unpaid. Only test code sets this, to make it answer paid.</summary>
        public static bool PaymentsApproved;
        /// <summary>Where the SMS gateway, e-mail and wallet OTP stand-ins "send" their texts (the console by default).</summary>
        public static Action<string> Print = Console.WriteLine;
        public static string Currency = "₺";
        public static JObject Data;

        static readonly object Gate = new object();
        static readonly Random Rnd = new Random();
        static readonly Dictionary<string, Func<Ctx, object>> Routes = new Dictionary<string, Func<Ctx, object>>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<int, Cust> Customers;
        static Dictionary<long, Order> Orders;
        static Dictionary<int, Prod> Products;
        static int NextId;
        static CultureInfo Cul = CultureInfo.InvariantCulture;

        public static async Task Main(string[] args)
        {
            var (url, stop) = await StartAsync(args.Select(a => int.TryParse(a, out int n) ? n : 0).FirstOrDefault(n => n > 0));
            Console.WriteLine("Listening on " + url);
            await ((WebApplication)stop).WaitForShutdownAsync();
        }

        /// <summary>Loads data.json afresh and serves on 127.0.0.1 (port 0: a free one). Url ends with '/', as RestUrl does.</summary>
        public static async Task<(string Url, IAsyncDisposable Stop)> StartAsync(int port = 0)
        {
            lock (Gate) Load();
            var b = WebApplication.CreateSlimBuilder();
            b.Logging.ClearProviders();
            b.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            var app = b.Build();
            app.Run(Handle);
            await app.StartAsync();
            return (app.Urls.First().TrimEnd('/') + "/", app);
        }

        static void Load()
        {
            Data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            Currency = (string)Data["Currency"];
            Products = Data["Products"].ToObject<List<Prod>>().ToDictionary(p => p.Id);
            Customers = new Dictionary<int, Cust>();
            Orders = new Dictionary<long, Order>();
            Wallet();
            NextId = 1000;
            foreach (JObject j in Data["Customers"])
            {
                var c = new Cust { Id = (int)j["Id"], Guest = false, Pw = CryptionHelper.Encrypt((string)j["Password"]), Info = j.ToObject<CustomerModel>() };
                c.Info.Password = null; c.Points = (decimal?)j["RewardPoints"] ?? 0;
                c.Addresses = j["Addresses"].ToObject<List<AddressModel>>();
                c.Addresses.ForEach(Names);
                Customers[c.Id] = c;
            }
            if (Routes.Count == 0) { MapShop(); MapWallet(); }
        }

        static async Task Handle(HttpContext h)
        {
            string path = Regex.Replace(h.Request.Path.Value ?? "", "/{2,}", "/").Trim('/');
            if (!Routes.TryGetValue(path, out var route)) { h.Response.StatusCode = 404; return; }
            JObject body = null;
            if (HttpMethods.IsPost(h.Request.Method))
            {
                string s = await new StreamReader(h.Request.Body).ReadToEndAsync();
                try { body = s.Trim().Length > 0 ? JObject.Parse(s) : null; } catch (JsonException) { h.Response.StatusCode = 400; return; }
            }
            var x = new Ctx { H = h, B = body ?? new JObject(), Base = h.Request.Scheme + "://" + h.Request.Host + "/" };
            x.RI = x.B["RequestInfo"] as JObject ?? new JObject();
            string text, type = "application/json; charset=utf-8";
            lock (Gate)
            {
                var lang = Data["Languages"].FirstOrDefault(l => (int)l["Id"] == x.Int(x.RI, "Language")) ?? Data["Languages"][0];
                Cul = new CultureInfo((string)lang["LanguageCulture"]);
                object r;
                try { r = route(x); }
                catch (No n) { r = Fail(n.Message, n.Code); }
                catch (Exception e) { Print("[server] " + path + ": " + e); h.Response.StatusCode = 500; return; }
                if (r is Page p)
                {
                    if (p.Go != null) { h.Response.Redirect(p.Go); return; }
                    text = p.Html; type = "text/html; charset=utf-8";
                }
                else
                {
                    var j = JObject.FromObject(r);
                    foreach (var f in j.Descendants().OfType<JProperty>().Where(f => f.Name.StartsWith("_")).ToList()) f.Remove(); // the app's backing members (_Items) are not the API's
                    if (j["ResponseInfo"] is JObject ri) ri["CurrentCustomerId"] = x.C.Guest ? x.C.Id : 0;
                    text = j.ToString(Formatting.None);
                }
            }
            h.Response.ContentType = type;
            await h.Response.WriteAsync(text);
        }

        static void On(string paths, Func<Ctx, object> f) { foreach (var p in paths.Split('|')) Routes[p] = f; }

        sealed class Page { public string Html, Go; }
        static Page Go(string url) => new Page { Go = url };
        static Page Html(string body) => new Page { Html = "<html><body>" + body + "</body></html>" };

        sealed class No : Exception { public int Code; public No(string m, int code) : base(m) { Code = code; } }
        static No Refuse(string message, int code = 0) => new No(message, code);

        static ResponseInfoModel Info(int code = 1, string msg = "") => new ResponseInfoModel { Code = code, Message = msg };
        static BaseResponInfoModel Fail(string msg, int code = 0) => new BaseResponInfoModel { ResponseInfo = Info(code, msg) };
        static T Ok<T>(T m, string msg = "", int code = 1) where T : BaseResponInfoModel { m.ResponseInfo = Info(code, msg); return m; }
        static BaseResponInfoModel Done(string msg = "") => Fail(msg, 1);

        /// <summary>One request: its body, RequestInfo and the customer it speaks for (a new guest when it names none).</summary>
        sealed class Ctx
        {
            public HttpContext H; public JObject B, RI; public string Base;
            Cust c;
            bool missing;
            public bool Missing => C != null && missing;
            public Cust C => c ?? (c = Resolve());
            public int Zone => Int(RI, "DeliveryZone");
            public long Parent => Int(RI, "ParentOrderId");
            public string S(string k) => Str(B, k);
            public int I(string k) => Int(B, k);
            public long L(string k) => long.TryParse(S(k), out long v) ? v : 0;
            public decimal D(string k) => decimal.TryParse(S(k), NumberStyles.Float, CultureInfo.InvariantCulture, out decimal v) ? Math.Round(v, 3) : 0;
            public bool Bo(string k) => B[k] != null && B[k].Type == JTokenType.Boolean ? (bool)B[k] : bool.TryParse(S(k), out bool v) && v;
            public string Q(string k) => H.Request.Query[k].ToString();
            public string Str(JObject o, string k) => o[k] == null || o[k].Type == JTokenType.Null || o[k] is JContainer ? null : (string)o[k];
            public int Int(JObject o, string k) => int.TryParse(Str(o, k), out int v) ? v : 0;

            Cust Resolve()
            {
                int id = Int(RI, "CustomerId"), cur = Int(RI, "CurrentCustomerId");
                if (id > 0 && Customers.TryGetValue(id, out var x)) return x;
                missing = id > 0;
                if (cur > 0 && Customers.TryGetValue(cur, out x) && x.Guest) return x;
                x = new Cust { Id = ++NextId };
                return Customers[x.Id] = x;
            }

            public Cust Registered => C.Guest ? throw Refuse("Please log in first.") : C;
        }

        sealed class Cust
        {
            public int Id; public bool Guest = true;
            public string Pw, Coupon, Note, Payment, MpPhone;
            public CustomerModel Info = new CustomerModel();
            public List<Line> Cart = new List<Line>();
            public List<AddressModel> Addresses = new List<AddressModel>();
            public List<ShoppingListModel> Lists = new List<ShoppingListModel>();
            public int Billing, Shipping, Packing, Alt, Hour;
            public DateTime Day; public bool Fast, UseReward;
            public decimal Points;
        }
        sealed class Line { public long Id; public int P, Alt; public decimal Q; public string Note; }
        sealed class Order { public OrderDetailModel D; public int Cust, Hour, State; public long Parent; public DateTime Day; public string Kind; }
        sealed class Prod
        {
            public int Id, Category, Manufacturer;
            public string Name, Barcode, Unit;
            public decimal Price, OldPrice, Stock, Min, Step, Max;
            public bool Scale, Featured;
            public decimal Step1 => Step > 0 ? Step : Scale ? 0.1m : 1;
            public decimal Min1 => Min > 0 ? Min : Step1;
        }

        static string F(decimal v) => v.ToString("N2", Cul) + " " + Currency;
        static string Num(decimal v) => v.ToString("0.###", Cul);
        static string Code6() => Rnd.Next(0, 1000000).ToString("D6");
        static string Dec(string s) { try { return CryptionHelper.Decrypt(s); } catch (Exception) { return null; } }
        static string Val(string s) => Dec(s) ?? s;
        static Prod P(int id) => Products.TryGetValue(id, out var p) ? p : null;
        static JObject ZoneJ(int id) => (JObject)Data["Zones"].FirstOrDefault(z => (int)z["Id"] == id);
        static JObject Zone(Ctx x) => ZoneJ(x.Zone) ?? (JObject)Data["Zones"][0];
        static DeliveryZoneModel ZoneModel(JObject z, Ctx x) { var j = (JObject)z.DeepClone(); j["IsCurrentZone"] = (int)z["Id"] == x.Zone; return j.ToObject<DeliveryZoneModel>(); }
        static JObject Method(string name) => (JObject)Data["PaymentMethods"].FirstOrDefault(m => (string)m["PaymentMethodSystemName"] == name);
        static string Img(int id, string kind) => "https://img.shop.example/product/" + id + "_" + kind + ".jpg";
        static IEnumerable<(JObject C, JObject S, JObject K, JObject D)> Places() =>
            from JObject c in Data["Countries"] from JObject s in c["States"] from JObject k in s["Counties"] from JObject d in k["Districts"] select (c, s, k, d);

        static void Names(AddressModel a)
        {
            var pl = Places().FirstOrDefault(t => (int)t.D["Id"] == (a.DistrictId ?? 0));
            if (pl.D == null) return;
            a.CountryName = (string)pl.C["Name"]; a.StateProvinceName = (string)pl.S["Name"]; a.CountyName = (string)pl.K["Name"]; a.DistrictName = (string)pl.D["Name"];
            a.City = a.CityName = a.StateProvinceName;
            a.PhoneCode = a.PhoneNumber;
        }

        static ProductModel PM(Prod p)
        {
            var cat = Data["Categories"].First(c => (int)c["Id"] == p.Category);
            var man = Data["Manufacturers"].First(m => (int)m["Id"] == p.Manufacturer);
            return new ProductModel
            {
                Id = p.Id, Name = p.Name, ImgUrl = Img(p.Id, "300"), ImageUrl = Img(p.Id, "300"), ImageMidUrl = Img(p.Id, "800"),
                Price = (float)p.Price, OldPrice = (float)p.OldPrice, WebPrice = (float)p.Price, CurrencyCode = "TRY", HasPrice = true,
                IsScale = p.Scale, UnitCode = p.Unit, PriceStr = F(p.Price), OldPriceStr = p.OldPrice > 0 ? F(p.OldPrice) : null,
                UnitPrice = F(p.Price) + " / " + p.Unit, CategoryId = p.Category, ShortDescription = p.Stock > 0 ? null : "Out of stock",
                FullDescription = p.Name + " (" + (string)man["Name"] + ")",
                DiscountRate = p.OldPrice > 0 ? (float)Math.Round((p.OldPrice - p.Price) * 100 / p.OldPrice) : 0,
                OrderMinimumQuantity = p.Min1, OrderStep = p.Step1,
                Categories = new List<FilterItemModel> { new FilterItemModel { Id = p.Category, Name = (string)cat["Name"] } },
                Manufacturers = new List<FilterItemModel> { new FilterItemModel { Id = p.Manufacturer, Name = (string)man["Name"] } },
                Ribbons = p.OldPrice > 0 ? new List<Ribbon> { new Ribbon { Active = true, CategoryText = "İndirim", ProductDetailText = "İndirim", Priority = 1 } } : new List<Ribbon>(),
            };
        }

        /// <summary>The customer's cart with its totals, as the cart, the order summary and a placed order show it.</summary>
        static ShoppingCartModel CartModel(Ctx x, Cust c)
        {
            var zone = Zone(x);
            var warnings = new List<string>();
            var opts = Data["AlternativeProductOptions"];
            decimal sub = 0;
            var items = c.Cart.Select(l =>
            {
                var p = P(l.P);
                decimal total = Math.Round(p.Price * l.Q, 2);
                sub += total;
                var w = new List<string>();
                if (l.Q > p.Stock) w.Add(p.Stock <= 0 ? p.Name + " is out of stock." : "Only " + Num(p.Stock) + " " + p.Unit + " of " + p.Name + " in stock.");
                return new ShoppingCartItemModel
                {
                    Id = l.Id, ProductId = p.Id, ProductName = p.Name, ImageURL = Img(p.Id, "300"), ImageMidURL = Img(p.Id, "500"),
                    Quantity = (float)l.Q, UnitPrice = (float)p.Price, SubTotal = (float)total, OBIsScalable = p.Scale, OBProductSaleUnit = p.Unit,
                    OBFormattedSubTotal = F(total), OBFormattedUnitPrice = F(p.Price), OBProductNote = l.Note, Warnings = w,
                    OBAlternativeProductOptionId = l.Alt > 0 ? l.Alt : (int?)null,
                    OBAlternativeProductOption = (string)opts["Options"].FirstOrDefault(o => (int)o["Id"] == l.Alt)?["Name"],
                    OrderStep = p.Step1, OrderMinimumQuantity = p.Min1,
                };
            }).ToList();
            var coupon = Data["Coupons"].FirstOrDefault(k => string.Equals((string)k["Code"], c.Coupon, StringComparison.OrdinalIgnoreCase));
            decimal discount = 0;
            if (coupon != null)
            {
                if (sub >= (decimal)coupon["MinSubTotal"]) discount = Math.Min((decimal)coupon["Amount"], sub);
                else warnings.Add("The coupon " + c.Coupon + " needs a subtotal of " + F((decimal)coupon["MinSubTotal"]) + ".");
            }
            bool additional = x.Parent > 0;
            decimal free = (decimal)zone["FreeShipping"];
            decimal shipping = items.Count == 0 || additional || c.Shipping == -1 || sub >= free ? 0 : (decimal)zone["ShippingFee"];
            decimal fee = (decimal?)Method(c.Payment)?["Fee"] ?? 0;
            decimal packing = (decimal?)Data["TransferPackagingOptions"].FirstOrDefault(o => (int)o["Id"] == c.Packing)?["Price"] ?? 0;
            if (items.Count > 0 && !additional && sub < (decimal)zone["MinOrder"]) warnings.Add("The minimum order amount is " + F((decimal)zone["MinOrder"]) + ".");
            decimal total = sub - discount + shipping + fee + packing;
            // The store's reward points: offered when their worth covers the order, used while the summary asked for it
            decimal worth = Math.Round(c.Points * (decimal)Data["RewardPointsRate"], 2), redeem = Math.Min(worth, total);
            bool enough = !additional && items.Count > 0 && worth >= total;
            if (enough && c.UseReward) total -= redeem;
            return new ShoppingCartModel
            {
                Items = items, Warnings = warnings, SubTotal = (float)sub, FormattedSubTotal = F(sub), FormattedShipping = F(shipping),
                PaymentMethodAdditionalFee = (float)fee, FormattedPaymentMethodAdditionalFee = F(fee), FormattedTax = F(0),
                OrderTotal = (float)total, FormattedOrderTotal = F(total), OrderTotalDiscount = (float)discount, FormattedOrderTotalDiscount = F(discount),
                DiscountCoupons = coupon == null ? new List<DiscountCouponModel>() : new List<DiscountCouponModel> { new DiscountCouponModel { CouponCode = (string)coupon["Code"], Amount = (float)discount } },
                AlternativeProductOptions = new AlternativeProductOptionsModel { Display = true, Message = (string)opts["Message"], OBAlternativeProductOption = c.Alt > 0 ? c.Alt : (int)opts["Default"] },
                TransferPackingOptions = Data["TransferPackagingOptions"].ToObject<List<TransferPackagingOptionModel>>(),
                FreeShippingAmount = free, FormattedFreeShippingAmount = F(free),
                RemainingFreeShippingAmount = Math.Max(0, free - sub), FormattedRemainingFreeShippingAmount = F(Math.Max(0, free - sub)),
                GuestAddToCartEnable = (bool)Data["GuestAddToCart"], TaxRates = new List<TaxeRateModel>(),
                FormattedOrderTotalFriendlyName = "Total", PaymentMethodAdditionalFeeFriendlyName = "Payment fee", FormattedShippingFriendlyName = "Delivery",
                FormattedSubTotalFriendlyName = "Subtotal", OrderTotalDiscountFriendlyName = "Discount",
                RewardPointsEnoughToPayForOrder = enough, CustomerRewardPointsBalance = c.Points, CustomerRewardPointsAmount = F(worth),
                RedeemedRewardPoints = enough && c.UseReward ? Math.Round(redeem / (decimal)Data["RewardPointsRate"]) : 0, RedeemedRewardPointsAmount = "-" + F(redeem),
            };
        }
    }
}
