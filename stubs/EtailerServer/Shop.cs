// Stands in for the store's catalog, customer, address, cart, checkout, order and shopping-list routes (001's WebApiUrl "api/…" paths).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;

namespace EtailerServer
{
    public static partial class Server
    {
        sealed class Sms { public string Id, Phone, Code; public int Action, Cust; public DateTime Expires; public bool Verified; }
        static readonly Dictionary<string, Sms> Smss = new Dictionary<string, Sms>();

        static Sms SendSms(string phone, int action, int cust)
        {
            var s = new Sms { Id = Guid.NewGuid().ToString(), Phone = phone, Action = action, Cust = cust };
            Smss[s.Id] = s;
            Resend(s);
            return s;
        }
        static void Resend(Sms s)
        {
            s.Code = Code6(); s.Verified = false; s.Expires = DateTime.Now.AddSeconds((int)Data["Sms"]["ValiditySeconds"]);
            // The verification code is only printed to this stub server's console, so nothing is
            // texted to the phone; a client under test can read the code there and send it back
            // through checksmscode, while the store's real service delivers the code to the
            // customer's phone.
            Print("[sms " + s.Phone + "] Your verification code: " + s.Code);
        }

        static void MapShop()
        {
            // directory
            Func<Ctx, JObject, bool> served = (x, d) => (!x.Bo("fordeliveryzone") || (int)d["Zone"] > 0) && (!x.Bo("ForDeliveryAddress") || (int)d["Zone"] == x.Zone);
            Func<IEnumerable<JObject>, List<BaseItemModel>> items = l => l.GroupBy(o => (int)o["Id"]).Select(g => new BaseItemModel { Id = g.Key, Name = (string)g.First()["Name"] }).ToList();
            On("api/directory/countries", x => new { ResponseInfo = Info(), Countries = items(Places().Where(t => served(x, t.D)).Select(t => t.C)) });
            On("api/directory/stateprovinces", x => new { ResponseInfo = Info(), StateProvinces = items(Places().Where(t => (int)t.C["Id"] == x.I("countryid") && served(x, t.D)).Select(t => t.S)) });
            On("api/directory/counties", x => new { ResponseInfo = Info(), Counties = items(Places().Where(t => (int)t.S["Id"] == x.I("stateprovinceid") && served(x, t.D)).Select(t => t.K)) });
            On("api/directory/districts", x => new { ResponseInfo = Info(), Districts = items(Places().Where(t => (int)t.K["Id"] == x.I("countyid") && served(x, t.D)).Select(t => t.D)) });
            On("api/directory/selectdeliveryzone", x =>
            {
                var d = Places().FirstOrDefault(t => (int)t.D["Id"] == x.I("districtid") && (int)t.K["Id"] == x.I("countyid")).D;
                var z = d == null ? null : ZoneJ((int)d["Zone"]);
                if (z == null) throw Refuse("We do not deliver to this district yet.");
                return new { Id = (int)z["Id"], Name = (string)z["Name"], ResponseInfo = Info() };
            });
            On("api/directory/getzones", x => Ok(new DeliveryZonesResponseModel { DeliveryZoneList = Data["Zones"].Select(z => ZoneModel((JObject)z, x)).OrderByDescending(z => z.IsCurrentZone).ToList() }));

            // catalog and content
            On("api/catalog/categories", x => Ok(new CategoriesResponseModel
            {
                Categories = Data["Categories"].Where(c => (int)c["ParentId"] == x.I("ParentId")).Select(c => new CategoryModel
                { Id = (int)c["Id"], ParentId = (int)c["ParentId"], Name = (string)c["Name"], ImageUrl = "https://img.shop.example/category/" + c["Id"] + ".jpg" }).ToList()
            }));
            On("api/catalog/productsearch", Search);
            On("api/catalog/getproductbyid", x => Ok(new ProductInfoResponseModel { Product = PM(P(x.I("ProductId")) ?? throw Refuse("The product was not found.")) }));
            On("api/catalog/getproductbybarcode", x => Ok(new ProductInfoResponseModel { Product = PM(Products.Values.FirstOrDefault(p => p.Barcode == x.S("Barcode")?.Trim()) ?? throw Refuse("No product has the barcode " + x.S("Barcode") + ".")) }));
            On("api/catalog/getwidgetcontent", x => Ok(new WidgetZoneResponseModel
            {
                ContentList = (Data["Widgets"][x.S("WidgetZone") ?? ""] ?? new JArray()).Select(w => new ContentListModel
                {
                    Sliders = (w["Sliders"] ?? new JArray()).ToObject<List<SlideModel>>(), ContentType = (string)w["ContentType"], Title = (string)w["Title"],
                    CarouselId = (int?)w["CarouselId"] ?? 0, TotalCount = w["Products"]?.Count() ?? 0,
                    Products = (w["Products"] ?? new JArray()).Take((int)Data["WidgetPageSize"]).Select(i => PM(P((int)i))).ToList(),
                }).ToList()
            }));
            On("api/catalog/getwidgetcontentall", x =>
            {
                var w = Data["Widgets"].Values().SelectMany(z => z).FirstOrDefault(c => (int?)c["CarouselId"] == x.I("CarouselId")) ?? throw Refuse("Unknown carousel.");
                var paging = (JObject)x.B["PagingInfo"] ?? new JObject();
                int size = Math.Max(1, x.Int(paging, "PageSize")), page = x.Int(paging, "PageNumber");
                return Ok(new WidgetContentByCarouselIdResponseModel
                {
                    Products = w["Products"].Skip(page * size).Take(size).Select(i => PM(P((int)i))).ToList(),
                    ContentType = (string)w["ContentType"], Title = (string)w["Title"], CarouselId = (int)w["CarouselId"], TotalCount = w["Products"].Count(),
                });
            });
            On("api/catalog/getslidercampaigns", x => Ok(new CampaignResponseModel { Campaigns = Data["Campaigns"].ToObject<List<CampaignModel>>() }));
            On("api/common/getallsettings", x => Ok(new SettingsResponseModel { Settings = Data["Settings"].ToObject<List<SettingsModel>>() }));
            On("api/common/getlanguages", x => Ok(new LanguageResponseModel { Languages = Data["Languages"].ToObject<List<LanguageModel>>() }));

            // customer
            On("api/customer/authcustomer", x =>
            {
                string user = Dec(x.S("username")), pw = Dec(x.S("password"));
                var c = Customers.Values.FirstOrDefault(k => !k.Guest && user != null && (Same(k.Info.Email, user) || Same(k.Info.Username, user)));
                if (c == null || pw == null || Dec(c.Pw) != pw) throw Refuse("The e-mail address or password is wrong.");
                var g = x.C;
                if (g.Guest)
                {
                    foreach (var l in g.Cart)
                    {
                        var mine = c.Cart.FirstOrDefault(m => m.P == l.P);
                        if (mine == null) c.Cart.Add(l); else mine.Q = Math.Min(mine.Q + l.Q, Math.Max(P(l.P).Stock, mine.Q));
                    }
                    g.Cart.Clear();
                    c.Coupon = c.Coupon ?? g.Coupon;
                }
                return Ok(new CheckUserResponseModel { UserID = c.Id, Name = c.Info.FirstName, Surname = c.Info.LastName, Phone = c.Info.Fax });
            });
            On("api/customer/customerinfo", x =>
            {
                if (x.Missing) throw Refuse("Your account was not found. Please log in again.");
                var r = Data["Register"].ToObject<RegisterInfoResponseModel>();
                r.CustomerInfo = Profile(x.C.Info);
                return Ok(r);
            });
            On("api/customer/newcustomerregisterinfo", x =>
            {
                var r = Data["Register"].ToObject<RegisterInfoResponseModel>();
                r.CustomerInfo = Profile(new CustomerModel { CustomerType = 1 });
                return Ok(r);
            });
            On("api/customer/customersettings", x => Ok(new CustomerSettingsResponseModel { CustomerSettings = Data["CustomerSettings"].ToObject<CustomerSettingsModel>() }));
            On("api/customer/checkcustomerisvalid", x =>
            {
                var (self, m) = CheckProfile(x);
                bool sms = (bool)Data["Sms"]["OnRegister"] && (self == null || Digits(self.Info.Fax) != Digits(m.Fax));
                var r = Ok(new CustomerSaveResponseModel { CustomerId = self?.Id ?? 0, SmsValidationEnable = sms, SmsValidityTime = (int)Data["Sms"]["ValiditySeconds"] });
                if (sms) r.CustomerGuid = SendSms(Digits(m.Fax), 0, x.C.Id).Id;
                return r;
            });
            On("api/customer/customersave", x =>
            {
                var (self, m) = CheckProfile(x);
                string phone = Digits(m.Fax);
                if ((bool)Data["Sms"]["OnRegister"] && self == null) // the app saves a registered customer's profile without an SMS step
                {
                    var v = Smss.FirstOrDefault(k => k.Value.Action == 0 && k.Value.Verified && k.Value.Phone == phone);
                    if (v.Value == null) throw Refuse("The mobile phone number is not verified yet.");
                    Smss.Remove(v.Key);
                }
                m.Password = null; m.Fax = phone; m.Phone = Digits(m.Phone);
                if (self != null)
                {
                    m.Id = self.Id;
                    if (!(bool)Data["CustomerSettings"]["AllowUsersToChangeUsernames"]) m.Username = self.Info.Username;
                    self.Info = m;
                    return Ok(new CustomerSaveResponseModel { CustomerId = self.Id }, "Your details have been saved.");
                }
                var c = new Cust { Id = ++NextId, Guest = false, Pw = CryptionHelper.Encrypt(x.Str((JObject)x.B["CustomerInfo"], "Password")), Info = m };
                m.Id = c.Id;
                Customers[c.Id] = c;
                return Ok(new CustomerSaveResponseModel { CustomerId = c.Id }, "Your account has been created.", 4);
            });
            On("api/customer/changepassword", x =>
            {
                var c = x.Registered;
                var cp = (JObject)x.B["ChangePassword"] ?? new JObject();
                string old = x.Str(cp, "OldPassword"), now = x.Str(cp, "NewPassword") ?? "";
                if (Dec(c.Pw) != old) throw Refuse("The current password is wrong.");
                if (now.Length < (int)Data["CustomerSettings"]["PasswordMinLength"]) throw Refuse("The new password must have at least " + Data["CustomerSettings"]["PasswordMinLength"] + " characters.");
                if (now == old) throw Refuse("The new password must differ from the current one.");
                c.Pw = CryptionHelper.Encrypt(now);
                return Done("Your password has been changed.");
            });
            On("api/customer/passwordrecoverysettings", x => Ok(new PasswordRecoverySettingsResponseModel { SmsValidationEnable = (bool)Data["Sms"]["OnPasswordRecovery"], SmsValidityTime = (int)Data["Sms"]["ValiditySeconds"] }));
            On("api/customer/sendsmsforpaswordrecovery", x =>
            {
                var c = ByEmail(x.S("Email"));
                if (string.IsNullOrEmpty(c.Info.Fax)) throw Refuse("No mobile phone number is registered for this account.");
                return Ok(new PasswordRecoverySmsResponseModel { CustomerGuid = SendSms(c.Info.Fax, 1, c.Id).Id });
            });
            On("api/customer/checksmscode", x =>
            {
                if (!Smss.TryGetValue(x.S("CustomerGuid") ?? "", out var s)) throw Refuse("The verification request was not found.");
                if (DateTime.Now > s.Expires) throw Refuse("The code has expired. Ask for a new one.");
                if (s.Code != x.S("SmsCode")) throw Refuse("The code is wrong.");
                s.Verified = true;
                return Done("Success");
            });
            On("api/customer/resendsmscode", x =>
            {
                if (!Smss.TryGetValue(x.S("CustomerGuid") ?? "", out var s)) throw Refuse("The verification request was not found.");
                Resend(s);
                return Done();
            });
            On("api/customer/passwordrecovery", x =>
            {
                var c = ByEmail(x.S("Email"));
                if ((bool)Data["Sms"]["OnPasswordRecovery"])
                {
                    var v = Smss.FirstOrDefault(k => k.Value.Action == 1 && k.Value.Cust == c.Id && k.Value.Verified);
                    if (v.Value == null) throw Refuse("Verify the code sent to your phone first.");
                    Smss.Remove(v.Key);
                }
                string pw = "R" + Code6() + "x";
                c.Pw = CryptionHelper.Encrypt(pw);
                // The new password is only printed to this stub server's console, so no e-mail is
                // sent; the store's real service mails it to the customer's address, which is what
                // the message returned to the app says.
                Print("[email " + c.Info.Email + "] Password recovery: your new password is " + pw);
                return Done("A new password has been sent to " + c.Info.Email + ".");
            });
            On("api/customer/permanentdeletecustomer", x =>
            {
                var c = x.Registered;
                if (!x.Bo("confirmation")) throw Refuse("Please confirm the deletion.");
                Customers.Remove(c.Id);
                foreach (var a in Accounts.Values) a.Links.Remove(c.Id);
                return Done("Your account has been deleted.");
            });

            // orders
            On("api/customer/orders", x => Ok(new OrdersResponseModel
            {
                Orders = Orders.Values.Where(o => o.Cust == x.C.Id && o.State == 1).OrderByDescending(o => o.D.OrderDate).Select(o => new OrderListModel
                {
                    Id = (int)o.D.OrderId, OBParentOrderId = o.Parent > 0 ? o.Parent.ToString() : null, OrderStatusEnum = o.D.OrderStatusId, CreatedOn = o.D.OrderDate,
                    TotalAmount = o.D.ShoppingCart.OrderTotal, OrderTotal = o.D.ShoppingCart.FormattedOrderTotal, AdditionalOrderEnabled = CanAdd(o), OrderStatus = o.D.OrderStatus,
                }).ToList()
            }));
            On("api/customer/orderdetails", x => { var o = Mine(x, x.L("OrderId")); Status(o, o.D.OrderStatusId); return Ok(new OrderDetailResponseModel { OrderDetail = o.D }); });
            On("api/customer/getordercancelreasons", x => Ok(new OrderCancelReasonsResponseModel { ReasonList = Data["CancelReasons"].ToObject<List<CancelReason>>() }));
            On("api/customer/submitordercancel", x =>
            {
                var o = Mine(x, x.L("OrderId"));
                var reason = Data["CancelReasons"].FirstOrDefault(r => (int)r["Id"] == x.I("ReasonId")) ?? throw Refuse("Choose a cancellation reason.");
                if ((bool)reason["IsDescriptionRequired"] && string.IsNullOrWhiteSpace(x.S("ReasonDescription"))) throw Refuse("Please describe the reason.");
                if (o.D.OrderStatusId != 10 && o.D.OrderStatusId != 20) throw Refuse("This order can no longer be cancelled.");
                Status(o, 40);
                foreach (var i in o.D.ShoppingCart.Items) P((int)i.ProductId).Stock += (decimal)i.Quantity;
                return Done("Your order has been cancelled.");
            });
            On("api/shoppingcart/reorder", x =>
            {
                var c = x.C;
                int added = 0;
                foreach (var i in Mine(x, x.L("OrderId")).D.ShoppingCart.Items)
                {
                    var p = P((int)i.ProductId);
                    var l = c.Cart.FirstOrDefault(m => m.P == p.Id);
                    decimal q = Math.Min((decimal)i.Quantity + (l?.Q ?? 0), p.Max > 0 ? Math.Min(p.Max, p.Stock) : p.Stock);
                    if (q < p.Min1 || q <= (l?.Q ?? 0)) continue;
                    if (l == null) c.Cart.Add(l = new Line { Id = ++NextId, P = p.Id });
                    l.Q = q; added++;
                }
                if (added == 0) throw Refuse("None of the products of this order are in stock.");
                return Done(added + " product(s) added to your cart.");
            });
            On("api/checkout/additionalorder", x =>
            {
                if (!CanAdd(Mine(x, x.L("OrderId")))) throw Refuse("Products can no longer be added to this order.");
                return Done();
            });

            // shopping lists
            On("api/customer/getcustomershoppinglist", x => Ok(new ShoppingListResponseModel { ShoppingList = x.Registered.Lists.Select(l => ListModel(l, false)).ToList() }));
            On("api/customer/getshoppinglistdetails", x => Ok(new ShoppingListDetailResponseModel { ShoppingList = ListModel(List(x), true) }));
            On("api/customer/savecustomershoppinglist", x =>
            {
                var c = x.Registered;
                string name = x.S("ShoppingListName")?.Trim();
                if (string.IsNullOrEmpty(name)) throw Refuse("Enter a name for the list.");
                if (c.Lists.Any(l => l.Id != x.I("ShoppingListId") && Same(l.Description, name))) throw Refuse("You already have a list named " + name + ".");
                if (x.I("ShoppingListId") > 0) List(x).Description = name;
                else c.Lists.Add(new ShoppingListModel { Id = ++NextId, Description = name, Products = new List<ShoppingListDetailModel>() });
                return Done();
            });
            On("api/customer/shoppinglistdelete", x => { x.Registered.Lists.Remove(List(x)); return Done(); });
            On("api/customer/deleteshoppinglistdetail", x =>
            {
                var ids = x.B["SelectedListDetails"]?.Select(t => (int)t).ToList() ?? new List<int>();
                if (List(x).Products.RemoveAll(d => ids.Contains(d.Id)) == 0) throw Refuse("The product is not in this list.");
                return Done();
            });
            On("api/customer/addproducttoshoppinglist", x =>
            {
                var l = List(x);
                var p = P(x.I("ProductId")) ?? throw Refuse("The product was not found.");
                if (l.Products.Any(d => d.ProductId == p.Id)) throw Refuse(p.Name + " is already in " + l.Description + ".");
                l.Products.Add(new ShoppingListDetailModel { Id = ++NextId, ProductId = p.Id });
                return Done(p.Name + " was added to " + l.Description + ".");
            });
            On("api/customer/addtocartshoppinglistdetail", x =>
            {
                var ids = x.B["SelectedListDetails"]?.Select(t => (int)t).ToList() ?? new List<int>();
                int n = 0;
                foreach (var d in List(x).Products.Where(d => ids.Contains(d.Id)))
                {
                    var p = P(d.ProductId);
                    if (p.Stock < p.Min1 || x.C.Cart.Any(l => l.P == p.Id)) continue;
                    x.C.Cart.Add(new Line { Id = ++NextId, P = p.Id, Q = p.Min1 }); n++;
                }
                return new { ResponseInfo = Info(n > 0 ? 1 : 0, n > 0 ? n + " product(s) added to your cart." : "No product could be added to the cart."), Count = n };
            });

            // addresses
            On("api/address/addresssettings", x => new { ResponseInfo = Info(), AddressSettings = Data["AddressSettings"] });
            On("api/address/customeraddresses", x => Ok(new CustomerAddressesResponseModel { Addresses = x.C.Addresses }));
            On("api/address/getaddress", x => Ok(new AddressDetailResponseModel { Address = x.I("AddressId") == 0 ? new AddressModel { FirstName = x.C.Info.FirstName, LastName = x.C.Info.LastName, Email = x.C.Info.Email } : Addr(x.C, x.I("AddressId")) }));
            On("api/address/saveaddress", SaveAddress);
            On("api/address/removeaddress", x =>
            {
                var c = x.C;
                c.Addresses.Remove(Addr(c, x.I("AddressId")));
                if (c.Billing == x.I("AddressId")) c.Billing = 0;
                if (c.Shipping == x.I("AddressId")) c.Shipping = 0;
                return Done();
            });

            // cart
            On("api/shoppingcart/addtocart", AddToCart);
            On("api/shoppingcart/customershoppingcart", x =>
            {
                var parent = x.Parent > 0 && Orders.TryGetValue(x.Parent, out var o) ? o : null;
                if (x.Parent > 0 && (parent == null || parent.Cust != x.C.Id || !CanAdd(parent))) return Fail("Products can no longer be added to order " + x.Parent + ".", 2);
                return Ok(new ShoppingCartResponseModel { Cart = CartModel(x, x.C) });
            });
            On("api/shoppingcart/removeitemfromcart", x =>
            {
                if (x.C.Cart.RemoveAll(l => l.Id == x.L("ShoppingCartId")) == 0) throw Refuse("The product is no longer in your cart.");
                return Done();
            });
            On("api/shoppingcart/clearcart", x => { x.C.Cart.Clear(); x.C.Coupon = null; return Done(); });
            On("api/shoppingcart/applydiscountcoupon", x =>
            {
                var k = Data["Coupons"].FirstOrDefault(c => Same((string)c["Code"], x.S("DiscountCouponCode")?.Trim())) ?? throw Refuse("The coupon code is not valid.");
                x.C.Coupon = (string)k["Code"];
                return Done("The coupon has been applied.");
            });
            On("api/shoppingcart/removediscountcoupon", x => { x.C.Coupon = null; return Done(); });
            On("api/shoppingcart/settransferpackingchoose", x =>
            {
                if (x.I("TransferPackingId") != 0 && !Data["TransferPackagingOptions"].Any(o => (int)o["Id"] == x.I("TransferPackingId"))) throw Refuse("Unknown packaging option.");
                x.C.Packing = x.I("TransferPackingId");
                return Done();
            });
            On("api/checkout/savecustomerordernote", x => { x.C.Note = string.IsNullOrWhiteSpace(x.S("OrderNote")) ? null : x.S("OrderNote").Trim(); return Ok(new OrderNoteResponseModel { OrderNote = x.C.Note }); });
            On("api/checkout/getcustomerordernote", x => Ok(new OrderNoteResponseModel { OrderNote = x.C.Note }));

            // checkout
            On("api/checkout/billinginfos", x => new InvoiceAddressResponseModel { ResponseInfo = Info(), Addresses = x.C.Addresses, SelectedAddressId = x.C.Billing, InvoiceReceipt = x.C.Billing == -1 });
            On("api/checkout/savebillinginfo", x =>
            {
                int id = x.I("selectedaddressid");
                if (id != -1) Addr(x.C, id);
                x.C.Billing = id;
                return Done();
            });
            On("api/checkout/shippingaddressinfos", x =>
            {
                var z = Zone(x);
                return new ShippingAddressResponseModel
                {
                    ResponseInfo = Info(), Addresses = x.C.Addresses.Where(a => InZone(a, x)).ToList(), SelectedAddressId = x.C.Shipping,
                    MagazadanAl = (bool)z["PickUp"], EveTeslim = (bool)z["HomeDelivery"], FastDelivery = (bool)z["FastDelivery"],
                    FastDeliveryWarning = (string)Data["FastDeliveryWarning"], FastDeliveryDescription = (string)Data["FastDeliveryDescription"],
                };
            });
            On("api/checkout/saveshippingaddress", x =>
            {
                var z = Zone(x);
                int id = x.I("selectedaddressid");
                if (id == -1 && !(bool)z["PickUp"]) throw Refuse("Pickup from the store is not offered here.");
                if (id != -1 && !InZone(Addr(x.C, id), x)) throw Refuse("This address is outside your delivery zone.");
                if (x.Bo("IsFastDelivery") && (id == -1 || !(bool)z["FastDelivery"])) throw Refuse("Fast delivery is not offered here.");
                x.C.Shipping = id; x.C.Fast = x.Bo("IsFastDelivery");
                return Done();
            });
            On("api/checkout/deliverabledays", x => Ok(new DeliveryTimesResponseModel
            {
                Times = Enumerable.Range(0, (int)Data["DeliveryDays"]).Select(i => new TimeModel
                {
                    Id = i, Date = DateTime.Today.AddDays(i).ToString(x.S("IgnoreYear") == "true" ? "d MMMM dddd" : "d MMMM yyyy dddd", Cul),
                    Hours = Data["DeliveryHours"].Select(h => new HourModel { Id = (int)h["Id"], TimePeriod = (string)h["TimePeriod"], Available = Free(x, DateTime.Today.AddDays(i), (int)h["Id"]) }).ToList(),
                }).ToList(),
                SelectedDayIndex = x.C.Hour > 0 ? (int)(x.C.Day - DateTime.Today).TotalDays : 0, SelectedDeliveryTimeId = x.C.Hour, StartDeliveryDelay = (int)Data["DeliveryDelayHours"],
            }));
            On("api/checkout/savedeliverytime", x =>
            {
                int day = x.I("SelectedDayIndex"), hour = x.I("SelectedDeliveryTimeId");
                if (day < 0 || day >= (int)Data["DeliveryDays"] || !Data["DeliveryHours"].Any(h => (int)h["Id"] == hour)) throw Refuse("Choose a delivery time.");
                if (!Free(x, DateTime.Today.AddDays(day), hour)) throw Refuse("This delivery time is no longer available.");
                x.C.Day = DateTime.Today.AddDays(day); x.C.Hour = hour;
                return Done();
            });
            On("api/checkout/paymentmethods", x => Ok(new PaymentMethodResponseModel
                {
                    PaymentMethods = Data["PaymentMethods"].Select(m => new PaymentMethodModel
                    {
                        PaymentMethodSystemName = (string)m["PaymentMethodSystemName"], Name = (string)m["Name"], IsOnline = (bool)m["IsOnline"],
                        Fee = (decimal)m["Fee"] > 0 ? "+" + F((decimal)m["Fee"]) : "", Selected = (string)m["PaymentMethodSystemName"] == x.C.Payment,
                    }).ToList(),
                    TreeDRequired = (bool)Data["TreeDRequired"], UseCreditCardRewardPoints = (bool)Data["UseCreditCardRewardPoints"], GarantiPayAndroidPackageName = (string)Data["GarantiPay"]["AndroidPackageName"], GarantiPayIOSDeepLink = (string)Data["GarantiPay"]["IOSDeepLink"],
                }));
            On("api/checkout/savepaymentmethods", x =>
            {
                x.C.Payment = (string)(Method(x.S("SelectedPaymentMethod")) ?? throw Refuse("Choose a payment method."))["PaymentMethodSystemName"];
                return Done();
            });
            On("api/checkout/ordersummary", x =>
            {
                if (x.C.Cart.Count == 0) throw Refuse("Your cart is empty.");
                x.C.UseReward = x.Bo("UseReward");
                return Ok(new GetOrderSummaryModel { OrderDetail = Summary(x, x.C) });
            });
            On("api/checkout/orderconfirm", Confirm);
            On("api/checkout/checkorder", CheckOrder);
            // The bank's bonus points on the card, by its first digits
            On("api/checkout/getreward", x => Ok(new PaymentMethodResponseModel { PaymentMethods = new List<PaymentMethodModel>(),
                RewardAmount = (double?)Data["CardRewardPoints"].FirstOrDefault(r => (Digits(Dec(x.S("CreditCardNumber"))) ?? "").StartsWith((string)r["Prefix"]))?["Points"] ?? 0 }));
        }

        static bool Same(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        static string Digits(string s) => s == null ? null : Regex.Replace(s, "[^0-9]", "");

        static CustomerModel Profile(CustomerModel info)
        {
            var m = Data["Register"].ToObject<CustomerModel>();
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(info, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), m,
                new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            return m;
        }

        static Cust ByEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) throw Refuse("Enter your e-mail address.");
            return Customers.Values.FirstOrDefault(c => !c.Guest && Same(c.Info.Email, email)) ?? throw Refuse("No account uses the e-mail address " + email + ".");
        }

        /// <summary>The profile the registration page sends, checked; self is the registered customer saving his own profile, else null.</summary>
        static (Cust self, CustomerModel m) CheckProfile(Ctx x)
        {
            var m = (x.B["CustomerInfo"] as JObject ?? throw Refuse("No customer data.")).ToObject<CustomerModel>();
            var self = x.C.Guest ? null : x.C;
            var set = Data["CustomerSettings"];
            if (string.IsNullOrWhiteSpace(m.FirstName) || string.IsNullOrWhiteSpace(m.LastName)) throw Refuse("First and last name are required.");
            if (m.Email == null || !Regex.IsMatch(m.Email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) throw Refuse("A valid e-mail address is required.");
            if (self == null && (m.Password ?? "").Length < (int)set["PasswordMinLength"]) throw Refuse("The password must have at least " + set["PasswordMinLength"] + " characters.");
            if ((bool)set["FaxRequired"] && (Digits(m.Fax) ?? "").Length < 10) throw Refuse("A mobile phone number is required.");
            var consent = m.GdprConsents?.FirstOrDefault(g => g.IsRequired && !g.Accepted);
            if (consent != null) throw Refuse(consent.RequiredMessage);
            var others = Customers.Values.Where(c => !c.Guest && c != self).ToList();
            if (others.Any(c => Same(c.Info.Email, m.Email))) throw Refuse("The e-mail address " + m.Email + " is already registered.", 2);
            if ((bool)set["UserNameEnabled"] && others.Any(c => Same(c.Info.Username, m.Username))) throw Refuse("The user name " + m.Username + " is taken.", 3);
            if (!string.IsNullOrEmpty(Digits(m.Fax)) && others.Any(c => c.Info.Fax == Digits(m.Fax))) throw Refuse("The phone number " + m.Fax + " is already registered.", 5);
            m.Email = m.Email.Trim();
            return (self, m);
        }

        static object Search(Ctx x)
        {
            var cats = x.B["Categories"]?.Select(t => (int)t).ToList() ?? new List<int>();
            var mans = x.B["Manufacturers"]?.Select(t => (int)t).ToList() ?? new List<int>();
            var withSubs = new HashSet<int>(cats);
            foreach (var c in Data["Categories"]) if (withSubs.Contains((int)c["ParentId"])) withSubs.Add((int)c["Id"]);
            string key = x.S("Keywords")?.Trim();
            var c0 = x.C;
            var bought = new HashSet<int>(Orders.Values.Where(o => o.Cust == c0.Id && o.State == 1).SelectMany(o => o.D.ShoppingCart.Items).Select(i => (int)i.ProductId));
            var listed = new HashSet<int>(c0.Lists.SelectMany(l => l.Products).Select(d => d.ProductId));
            var tr = new CultureInfo("tr-TR");
            var found = Products.Values.Where(p =>
                (string.IsNullOrEmpty(key) || tr.CompareInfo.IndexOf(p.Name, key, CompareOptions.IgnoreCase) >= 0 || p.Barcode == key)
                && (cats.Count == 0 || withSubs.Contains(p.Category))
                && (!x.Bo("Promotion") || p.OldPrice > 0) && (!x.Bo("Featured") || p.Featured)
                && (!x.Bo("Purchased") || bought.Contains(p.Id)) && (!x.Bo("Favorite") || listed.Contains(p.Id))).ToList();
            var facets = found;
            found = found.Where(p => (mans.Count == 0 || mans.Contains(p.Manufacturer))
                && (x.D("PriceRangeMin") <= 0 || p.Price >= x.D("PriceRangeMin")) && (x.D("PriceRangeMax") <= 0 || p.Price <= x.D("PriceRangeMax"))).ToList();
            switch (x.I("OrderBy"))
            {
                case 5: found = found.OrderBy(p => p.Name, StringComparer.Create(tr, true)).ToList(); break;
                case 6: found = found.OrderByDescending(p => p.Name, StringComparer.Create(tr, true)).ToList(); break;
                case 10: found = found.OrderBy(p => p.Price).ToList(); break;
                case 11: found = found.OrderByDescending(p => p.Price).ToList(); break;
                case 15: found = found.OrderByDescending(p => p.Id).ToList(); break;
                case 20: found = found.OrderByDescending(p => p.OldPrice > 0 ? (p.OldPrice - p.Price) / p.OldPrice : 0).ToList(); break;
            }
            var paging = x.B["PagingInfo"] as JObject ?? new JObject();
            int size = Math.Max(1, x.Int(paging, "PageSize")), page = Math.Max(1, x.Int(paging, "PageNumber"));
            return Ok(new SearchProductResponseModel
            {
                Products = found.Skip((page - 1) * size).Take(size).Select(PM).ToList(), TotalRecord = found.Count,
                MinPrice = facets.Count > 0 ? (float)facets.Min(p => p.Price) : 0, MaxPrice = facets.Count > 0 ? (float)facets.Max(p => p.Price) : 0,
                Manufacturers = facets.GroupBy(p => p.Manufacturer).Select(g => new FilterItemModel { Id = g.Key, Name = (string)Data["Manufacturers"].First(m => (int)m["Id"] == g.Key)["Name"], ProductCount = g.Count() }).ToList(),
                Categories = facets.GroupBy(p => p.Category).Select(g => new FilterItemModel { Id = g.Key, Name = (string)Data["Categories"].First(m => (int)m["Id"] == g.Key)["Name"], ProductCount = g.Count() }).ToList(),
            });
        }

        static object AddToCart(Ctx x)
        {
            var c = x.C;
            var p = P(x.I("ProductId")) ?? throw Refuse("The product was not found.");
            if (c.Guest && !(bool)Data["GuestAddToCart"]) throw Refuse("Please log in to add products to your cart.");
            decimal q = x.D("Qty");
            var line = c.Cart.FirstOrDefault(l => l.P == p.Id);
            if (q <= 0) c.Cart.Remove(line);
            else
            {
                string u = " " + p.Unit;
                if (!p.Scale && q != Math.Floor(q)) throw Refuse(p.Name + " is sold in whole units.");
                if (q / p.Step1 != Math.Round(q / p.Step1)) throw Refuse(p.Name + " is sold in steps of " + Num(p.Step1) + u + ".");
                if (q < p.Min1) throw Refuse("The minimum quantity of " + p.Name + " is " + Num(p.Min1) + u + ".");
                if (p.Max > 0 && q > p.Max) throw Refuse("You can order at most " + Num(p.Max) + u + " of " + p.Name + ".");
                if (q > p.Stock) throw Refuse(p.Stock <= 0 ? p.Name + " is out of stock." : "Only " + Num(p.Stock) + u + " of " + p.Name + " are in stock.");
                if (line == null) c.Cart.Add(line = new Line { Id = ++NextId, P = p.Id });
                line.Q = q;
                string note = x.S("ProductNote")?.Trim();
                if (x.S("ProductNote") != null) line.Note = string.IsNullOrEmpty(note) ? null : note;
                if (x.I("AlternativeProductOption") > 0) line.Alt = c.Alt = x.I("AlternativeProductOption");
            }
            var cart = CartModel(x, c);
            return Ok(new AddToCartResponseModel { TotalAmount = cart.FormattedSubTotal, TotalProductCount = c.Cart.Count, CustomerId = c.Id });
        }

        static object SaveAddress(Ctx x)
        {
            var c = x.C;
            var a = (x.B["Address"] as JObject ?? throw Refuse("No address data.")).ToObject<AddressModel>();
            var set = Data["AddressSettings"];
            if (string.IsNullOrWhiteSpace(a.FirstName) || string.IsNullOrWhiteSpace(a.LastName)) throw Refuse("First and last name are required.");
            if ((bool)set["StreetAddressRequired"] && string.IsNullOrWhiteSpace(a.Address1)) throw Refuse("The street address is required.");
            var pl = Places().FirstOrDefault(t => (int)t.D["Id"] == (a.DistrictId ?? 0));
            if (pl.D == null || (int)pl.K["Id"] != (a.CountyId ?? 0) || (int)pl.S["Id"] != (a.StateProvinceId ?? 0) || (int)pl.C["Id"] != (a.CountryId ?? 0)) throw Refuse("Choose the country, city, county and district.");
            if (a.IsDeliveryAddress && (int)pl.D["Zone"] == 0) throw Refuse("We do not deliver to " + pl.D["Name"] + ".");
            if ((bool)set["FaxRequired"] && (Digits(a.FaxNumber) ?? "").Length < 10) throw Refuse("A mobile phone number is required.");
            if ((bool)set["PhoneRequired"] && string.IsNullOrEmpty(Digits(a.PhoneNumber))) throw Refuse("A phone number is required.");
            if (a.IsBillingAddress && a.BillingAddressType == 2)
            {
                if (string.IsNullOrWhiteSpace(a.TaxNumber) || string.IsNullOrWhiteSpace(a.TaxOffice)) throw Refuse("The tax number and tax office are required for a company invoice.");
            }
            else if (a.IsBillingAddress && (bool)set["IdentityNumberRequired"] && !Regex.IsMatch(a.IdentityNumber ?? "", "^[0-9]{11}$")) throw Refuse("The identity number must have 11 digits.");
            a.FaxNumber = Digits(a.FaxNumber); a.PhoneNumber = Digits(a.PhoneNumber);
            Names(a);
            if (a.Id > 0) c.Addresses[c.Addresses.IndexOf(Addr(c, a.Id))] = a;
            else { a.Id = ++NextId; c.Addresses.Add(a); }
            return Ok(new SaveAddressResponseModel { AddressId = a.Id });
        }

        static AddressModel Addr(Cust c, int id) => c.Addresses.FirstOrDefault(a => a.Id == id) ?? throw Refuse("The address was not found.");
        static bool InZone(AddressModel a, Ctx x) => Places().Any(t => (int)t.D["Id"] == (a.DistrictId ?? 0) && (int)t.D["Zone"] == Zone(x)["Id"].Value<int>());
        static Order Mine(Ctx x, long id) => Orders.TryGetValue(id, out var o) && o.Cust == x.C.Id && o.State == 1 ? o : throw Refuse("The order was not found.");
        static bool CanAdd(Order o) => o.D.OrderStatusId == 10 && o.Parent == 0 && DateTime.Now - o.D.OrderDate < TimeSpan.FromHours((int)Data["AdditionalOrderHours"]);
        static void Status(Order o, int s)
        {
            o.D.OrderStatusId = s; o.D.OrderStatus = (string)Data["OrderStatuses"][s.ToString()];
            o.D.IsAdditionalOrderAllowed = CanAdd(o); o.D.IsOrderCancelAllowed = s == 10 || s == 20;
        }

        static ShoppingListModel List(Ctx x) => x.Registered.Lists.FirstOrDefault(l => l.Id == x.I("ShoppingListId")) ?? throw Refuse("The shopping list was not found.");
        static ShoppingListModel ListModel(ShoppingListModel l, bool details) => new ShoppingListModel
        {
            Id = l.Id, Description = l.Description, ProductCount = l.Products.Count, FormattedProductCount = l.Products.Count + (l.Products.Count == 1 ? " product" : " products"),
            Products = !details ? null : l.Products.Select(d =>
            {
                var p = P(d.ProductId);
                return new ShoppingListDetailModel { Id = d.Id, ProductId = p.Id, ProductName = p.Name, UnitPrice = F(p.Price), ImageUrl = Img(p.Id, "300"), ProductPicture = new ProductPictureModel { ImageUrl = Img(p.Id, "300") }, DisableBuy = p.Stock < p.Min1 };
            }).ToList(),
        };

        /// <summary>A delivery hour is free when it has capacity left and, today, starts after the preparation delay.</summary>
        static bool Free(Ctx x, DateTime day, int hour)
        {
            var h = Data["DeliveryHours"].First(k => (int)k["Id"] == hour);
            if (day < DateTime.Today || day == DateTime.Today && (int)h["Start"] < DateTime.Now.Hour + (int)Data["DeliveryDelayHours"]) return false;
            return Orders.Values.Count(o => o.State >= 0 && o.Day == day && o.Hour == hour && o.D.OrderStatusId != 40 && o.D.DeliveryZone.Id == Zone(x)["Id"].Value<int>()) < (int)h["Capacity"];
        }
    }
}
