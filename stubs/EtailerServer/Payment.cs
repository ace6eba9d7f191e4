// Stands in for the store's checkout confirmation and its payment provider (card with 3-D Secure, Garanti Pay, Sodexo/TokenFlex, the MasterPass wallet pages): the provider answers unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;

namespace EtailerServer
{
    public static partial class Server
    {
        sealed class Account { public string Phone; public List<Card> Cards = new List<Card>(); public HashSet<int> Links = new HashSet<int>(); }
        sealed class Otp { public string Phone, Code, Kind, NewPhone; public int Cust; public Card Card; public DateTime Expires; }
        static Dictionary<string, Account> Accounts;
        static Dictionary<string, DateTime> Tokens;
        static Dictionary<string, Otp> Otps;
        static Dictionary<string, CheckMasterPassResponseModel> Results;
        static long NextOrder;

        static void Wallet()
        {
            // Wallets that exist at the provider before this store links them (data.json's "MasterPass")
            Accounts = Data["MasterPass"].ToObject<List<Account>>().ToDictionary(a => a.Phone); Tokens = new Dictionary<string, DateTime>(); Otps = new Dictionary<string, Otp>();
            Results = new Dictionary<string, CheckMasterPassResponseModel>(); Smss.Clear(); NextOrder = 1000;
        }

        /// <summary>The payment provider's decision: unpaid unless a test set PaymentsApproved.</summary>
        static bool Charge(Order o, string what)
        {
            // No card, bank or wallet is contacted. This printed line is the only trace of the
            // charge, and its outcome is decided by the PaymentsApproved flag alone.
            Print("[payment provider] " + what + " for order " + o.D.OrderId + " (" + o.D.ShoppingCart.FormattedOrderTotal + "): " + (PaymentsApproved ? "paid" : "not paid"));
            return PaymentsApproved;
        }

        static OrderDetailModel Summary(Ctx x, Cust c)
        {
            Orders.TryGetValue(x.Parent, out var parent);
            var agr = Data["Agreements"];
            var hour = Data["DeliveryHours"].FirstOrDefault(h => (int)h["Id"] == c.Hour);
            Func<int, AddressModel> find = id => c.Addresses.FirstOrDefault(a => a.Id == id);
            var d = new OrderDetailModel
            {
                HasShippingAddress = c.Shipping > 0, ShippingAddress = find(c.Shipping), InvoiceReceipt = c.Billing == -1,
                BillingAddress = find(c.Billing) ?? find(c.Shipping) ?? new AddressModel(),
                ShippingMethodName = c.Shipping == -1 ? "Mağazadan Teslim" : c.Fast ? "Hızlı Teslimat" : "Eve Teslimat",
                DeliveryDate = c.Fast ? (string)Data["FastDeliveryDescription"] : hour == null ? "" : c.Day.ToString("d MMMM yyyy dddd", Cul) + " " + hour["TimePeriod"],
                PaymentMethod = c.Payment, PaymentMethodFriendlyName = (string)Method(c.Payment)?["Name"], OrderNote = c.Note, OrderDate = DateTime.Now,
                ShoppingCart = CartModel(x, c), DeliveryZone = ZoneModel(Zone(x), x),
                obAgreementEnabled = (bool)agr["Enabled"], sellingAgreement = (string)agr["SellingAgreement"], disclosureForm = (string)agr["DisclosureForm"],
                AlternativeProductOption = (string)Data["AlternativeProductOptions"]["Options"].FirstOrDefault(o => (int)o["Id"] == c.Alt)?["Name"],
            };
            if (parent != null)
            {
                d.HasShippingAddress = parent.D.HasShippingAddress; d.ShippingAddress = parent.D.ShippingAddress; d.BillingAddress = parent.D.BillingAddress;
                d.InvoiceReceipt = parent.D.InvoiceReceipt; d.ShippingMethodName = parent.D.ShippingMethodName; d.DeliveryDate = parent.D.DeliveryDate;
            }
            return d;
        }

        static object Confirm(Ctx x)
        {
            var c = x.C;
            Order parent = null;
            if (x.Parent > 0 && (!Orders.TryGetValue(x.Parent, out parent) || parent.Cust != c.Id || parent.State != 1 || !CanAdd(parent)))
                throw Refuse("Products can no longer be added to order " + x.Parent + ".", 2);
            if (c.Cart.Count == 0) throw Refuse("Your cart is empty.");
            var d = Summary(x, c);
            string stop = d.ShoppingCart.Items.SelectMany(i => i.Warnings).Concat(d.ShoppingCart.Warnings.Where(w => w.StartsWith("The minimum"))).FirstOrDefault();
            if (stop != null) throw Refuse(stop);
            if (parent == null)
            {
                if (c.Shipping == 0) throw Refuse("Choose a delivery address.");
                if (c.Billing == 0 && !(bool)Data["AddressSettings"]["DisableBillingAddressCheckoutStep"]) throw Refuse("Choose an invoice address.");
                if (!c.Fast && c.Hour == 0) throw Refuse("Choose a delivery time.");
                if (!c.Fast && !Free(x, c.Day, c.Hour)) throw Refuse("The chosen delivery time is no longer available.");
            }
            var m = Method(c.Payment) ?? throw Refuse("Choose a payment method.");
            string kind = (string)m["Kind"];
            if (kind == "card" || kind == "wallet" && !x.Bo("IsMpCardRegistered"))
                CheckCard(Dec(x.S("CreditCardNumber")), Dec(x.S("CreditCardExpireMonth")), Dec(x.S("CreditCardExpireYear")), Dec(x.S("CreditCardCvv2")), Dec(x.S("CreditCardName")));
            if (kind == "wallet" && x.Bo("IsMpCardRegistered"))
            {
                string phone = Dec(x.S("MpCellPhone")), name = Dec(x.S("MpSelectedCardName"));
                if (!TokenOk(Dec(x.S("MpTLVToken")))) throw Refuse("The MasterPass session has expired. Please try again.");
                if (!Accounts.TryGetValue(phone ?? "", out var acc) || !acc.Links.Contains(c.Id) || !acc.Cards.Any(k => k.Name == name)) throw Refuse("The MasterPass card " + name + " was not found.");
            }
            if (kind == "voucher" && string.IsNullOrEmpty(Dec(x.S(c.Payment == "Payments.TokenFlex" ? "TokenFlexMobileCode" : "TxtCode")))) throw Refuse("Enter the card code.");
            d.OrderId = ++NextOrder;
            var o = new Order { D = d, Cust = c.Id, Parent = x.Parent, Kind = kind, Day = parent?.Day ?? (c.Fast ? DateTime.Today : c.Day), Hour = parent?.Hour ?? (c.Fast ? 0 : c.Hour) };
            var r = Ok(new OrderConfirmResponseModel { OrderNo = d.OrderId.ToString() });
            if (kind == "voucher" || kind == "card" && !x.Bo("TreeD") && !(bool)Data["TreeDRequired"])
            {
                if (!Charge(o, c.Payment)) throw Refuse(kind == "voucher" ? "The card provider did not approve the payment." : "The bank did not approve the payment.");
                Place(o, c);
            }
            else if (kind == "card" || kind == "wallet") r.RedirectHtml = x.Base + "Payment/Secure3D?orderId=" + d.OrderId;
            else if (kind == "garantipay")
            {
                var g = Data["GarantiPay"];
                r.GPID = Guid.NewGuid().ToString("N"); r.AndroidPackageName = (string)g["AndroidPackageName"]; r.AndroidClassName = (string)g["AndroidClassName"];
                r.MerchantId = (string)g["MerchantId"]; r.TerminalId = (string)g["TerminalId"]; r.IOSDeepLink = (string)g["IOSDeepLink"];
            }
            else Place(o, c);
            Orders[d.OrderId] = o;
            return r;
        }

        static void Place(Order o, Cust c)
        {
            o.State = 1; o.D.OrderDate = DateTime.Now;
            Status(o, 10);
            foreach (var i in o.D.ShoppingCart.Items) P((int)i.ProductId).Stock -= (decimal)i.Quantity;
            if (c == null) return;
            c.Points -= o.D.ShoppingCart.RedeemedRewardPoints;
            c.Cart.Clear(); c.Coupon = c.Note = c.Payment = null; c.Hour = c.Packing = 0; c.Fast = c.UseReward = false;
        }

        static object CheckOrder(Ctx x)
        {
            if (!Orders.TryGetValue(x.L("OrderId"), out var o) || o.Cust != x.C.Id) throw Refuse("The order was not found.");
            // No Garanti Pay app takes part in this stub. The first CheckOrder made while the
            // order is still unplaced asks Charge, then either places the order or marks it failed
            // with -1.
            if (o.State == 0 && o.Kind == "garantipay")
            {
                if (Charge(o, "Garanti Pay")) Place(o, x.C); else o.State = -1;
            }
            return Ok(new CheckOrderResponseModel { OrderCreated = o.State == 1 }, o.State == 1 ? "" : "The payment for order " + o.D.OrderId + " was not received.");
        }

        /// <summary>
        /// Only the form of the card is checked: a holder name, a Luhn checksum over 13 to 19
        /// digits, an expiry month not yet past, and a 3- or 4-digit security code. No issuer is
        /// asked whether the card exists or has funds.
        /// </summary>
        static void CheckCard(string number, string month, string year, string cvv, string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw Refuse("Enter the card holder's name.");
            if (!Luhn(Digits(number) ?? "")) throw Refuse("The card number is not valid.");
            if (!Expiry(month, year)) throw Refuse("The card has expired.");
            if (!Regex.IsMatch(cvv ?? "", "^[0-9]{3,4}$")) throw Refuse("The security code is not valid.");
        }
        static bool Luhn(string n)
        {
            if (n.Length < 13 || n.Length > 19) return false;
            int s = 0;
            for (int i = 0; i < n.Length; i++) { int d = (n[n.Length - 1 - i] - '0') * (i % 2 + 1); s += d > 9 ? d - 9 : d; }
            return s % 10 == 0;
        }
        static bool Expiry(string mm, string yy) =>
            int.TryParse(mm, out int m) && int.TryParse(yy, out int y) && m >= 1 && m <= 12 && new DateTime(y < 100 ? 2000 + y : y, m, 1).AddMonths(1) > DateTime.Today;

        static string NewToken()
        {
            string t = Guid.NewGuid().ToString("N");
            Tokens[t] = DateTime.Now.AddMinutes(15);
            return t;
        }
        static bool TokenOk(string t) => t != null && Tokens.TryGetValue(t, out var until) && until > DateTime.Now;
        static string Ref() => Rnd.Next(100000000, 999999999).ToString();

        /// <summary>A wallet page's answer: stored, and the page redirects to the result URL whose HTML carries it.</summary>
        static Page Mp(Ctx x, string code, string message, MasterPassResponseModel d = null)
        {
            d = d ?? new MasterPassResponseModel();
            d.Code = code;
            string id = Guid.NewGuid().ToString("N");
            Results[id] = new CheckMasterPassResponseModel { Sucess = true, Message = message, Data = d };
            return Go(x.Base + "MasterpassMobileResult/Result?id=" + id);
        }
        static MasterPassResponseModel Pair(string phone) { string r = Ref(), t = NewToken(); return new MasterPassResponseModel { ReferanceNumber = r, ReferanceNo = r, TLVToken = t, Token = t }; }
        static Page SendOtp(Ctx x, Otp o)
        {
            // The one-time code is printed to the console as an "[sms …]" line instead of being
            // sent as a text message, and it is valid for three minutes.
            o.Code = Code6(); o.Expires = DateTime.Now.AddMinutes(3);
            string id = Guid.NewGuid().ToString("N");
            Otps[id] = o;
            Print("[sms " + (o.NewPhone ?? o.Phone) + "] MasterPass code: " + o.Code);
            return Mp(x, "5001", "Enter the code sent to your phone.", new MasterPassResponseModel { ReferanceNumber = Ref(), Token = id, TLVToken = id });
        }

        static void MapWallet()
        {
            // No 3-D Secure verification page is shown and the card holder enters nothing. Opening
            // this URL charges the order at once and redirects to the success or failure page.
            On("payment/secure3d", x =>
            {
                long.TryParse(x.Q("orderId"), out long id);
                if (!Orders.TryGetValue(id, out var o) || o.State != 0) return Go(x.Base + "Checkout/PaymentFailForMobile?error=-1&orderId=" + id);
                Customers.TryGetValue(o.Cust, out var c);
                if (Charge(o, "3-D Secure card payment")) { Place(o, c); return Go(x.Base + "Checkout/CheckoutReturnForMobile?orderId=" + id); }
                o.State = -1;
                return Go(x.Base + "Checkout/PaymentFailForMobile?error=2&orderId=" + id);
            });
            On("checkout/checkoutreturnformobile", x => Html("<p>The payment for order " + x.Q("orderId") + " was received.</p>"));
            On("checkout/paymentfailformobile", x => Html("<p>The payment for order " + x.Q("orderId") + " was not received.</p>"));
            On("masterpassmobileresult/result", x => Results.TryGetValue(x.Q("id"), out var r)
                ? Html("<div id=\"responseData\">" + JsonConvert.SerializeObject(r) + "</div>") : Html("<p>Unknown result.</p>"));

            On("checkmasterpassmobile/checkmasterpass", x =>
            {
                string phone = Digits(Val(x.Q("CellPhone")));
                int.TryParse(Val(x.Q("CustomerId")), out int cid);
                Customers.TryGetValue(cid, out var c);
                if (string.IsNullOrEmpty(phone) || c == null) return Mp(x, "1424", "The phone number or customer is not valid.");
                var d = Pair(phone);
                if (!Accounts.TryGetValue(phone, out var acc))
                {
                    if (c.MpPhone != null && c.MpPhone != phone && Accounts.TryGetValue(c.MpPhone, out var old) && old.Links.Contains(cid)) { d.RequiredToUpdate = true; d.OldCellPhone = c.MpPhone; }
                    return Mp(x, "00000", "There is no MasterPass account for " + phone + ".", d);
                }
                if (!acc.Links.Contains(cid)) return Mp(x, "11000", "The MasterPass account of " + phone + " is not linked to this store.", d);
                bool old_ = x.Q("IsCellPhoneOld") == "True";
                if (!old_) c.MpPhone = phone;
                d.RequiredToUpdate = old_; d.OldCellPhone = old_ ? phone : null;
                return Mp(x, "11100", "The MasterPass account is linked.", d);
            });
            On("registermasterpassmobile/registermasterpass", x =>
            {
                string phone = Digits(Val(x.Q("CellPhone"))), number = Digits(Val(x.Q("cardNumber"))) ?? "", name = Val(x.Q("cardName")), exp = Val(x.Q("expiryDate")) ?? "";
                int.TryParse(Val(x.Q("CustomerId")), out int cid);
                // The wallet pages check the 15-minute token issued by NewToken, but the card data
                // itself never reaches a wallet provider. A card that passes is stored in the
                // in-memory Accounts table only once its code is confirmed.
                if (!TokenOk(Val(x.Q("tlvToken")))) return Mp(x, "1419", "The MasterPass token has expired.");
                if (!Luhn(number)) return Mp(x, "1062", "The card number is not valid.");
                if (exp.Length < 3 || !Expiry(exp.Substring(2), exp.Substring(0, 2))) return Mp(x, "1063", "The card has expired.");
                if (string.IsNullOrWhiteSpace(name)) return Mp(x, "1064", "Give the card a name.");
                if (Accounts.TryGetValue(phone, out var acc) && acc.Cards.Any(k => k.Name == name)) return Mp(x, "1048", "A card named " + name + " is already registered.");
                var card = new Card { Name = name, Value1 = number.Substring(0, 6) + "******" + number.Substring(number.Length - 4), IsMasterPassMember = "true", CardStatus = "1", UniqueId = Guid.NewGuid().ToString("N"), ProductName = Val(x.Q("cardHolderName")) };
                return SendOtp(x, new Otp { Phone = phone, Cust = cid, Kind = "register", Card = card });
            });
            On("otpformmasterpassmobile/otpformmasterpass", x =>
            {
                if (!Otps.TryGetValue(x.Q("token"), out var o) || o.Expires < DateTime.Now) return Mp(x, "1410", "The code has expired. Please start again.");
                if (o.Code != x.Q("validationCode")) return Mp(x, "1409", "The code is wrong.", new MasterPassResponseModel { ReferanceNumber = x.Q("referenceNo"), Token = x.Q("token"), TLVToken = x.Q("token") });
                Otps.Remove(x.Q("token"));
                if (!Accounts.TryGetValue(o.Phone, out var acc)) Accounts[o.Phone] = acc = new Account { Phone = o.Phone };
                if (o.Kind == "register") acc.Cards.Add(o.Card);
                if (o.Kind == "update") { Accounts.Remove(o.Phone); acc.Phone = o.NewPhone; Accounts[o.NewPhone] = acc; }
                acc.Links.Add(o.Cust);
                return Mp(x, "0000", "Done.", Pair(acc.Phone));
            });
            On("cardtolinkmasterpassmobile/cardtolinkmasterpass", x =>
            {
                string phone = Digits(Val(x.Q("CellPhone")));
                int.TryParse(Val(x.Q("CustomerId")), out int cid);
                if (!TokenOk(Val(x.Q("tlvToken")))) return Mp(x, "1419", "The MasterPass token has expired.");
                if (!Accounts.ContainsKey(phone ?? "")) return Mp(x, "1051", "There is no MasterPass account for " + phone + ".");
                return SendOtp(x, new Otp { Phone = phone, Cust = cid, Kind = "link" });
            });
            On("cardlistmasterpassmobile/cardlistmasterpass", x =>
            {
                string phone = Digits(Val(x.Q("CellPhone")));
                int.TryParse(Val(x.Q("CustomerId")), out int cid);
                if (!TokenOk(Val(x.Q("tlvToken")))) return Mp(x, "1419", "The MasterPass token has expired.");
                if (!Accounts.TryGetValue(phone ?? "", out var acc) || !acc.Links.Contains(cid)) return Mp(x, "1078", "The MasterPass account is not linked to this customer.");
                if (acc.Cards.Count == 0) return Mp(x, "1000", "There are no cards in the wallet.");
                var d = Pair(phone);
                d.cards = acc.Cards.Select(k => new Card { Name = k.Name, Value1 = k.Value1, IsMasterPassMember = k.IsMasterPassMember, CardStatus = k.CardStatus, UniqueId = k.UniqueId, ProductName = k.ProductName }).ToList();
                return Mp(x, "0000", "OK", d);
            });
            On("deletecardmasterpassmobile/deletecardmasterpass", x =>
            {
                string phone = Digits(Val(x.Q("CellPhone"))), name = Val(x.Q("cardName"));
                int.TryParse(Val(x.Q("CustomerId")), out int cid);
                if (!TokenOk(Val(x.Q("tlvToken")))) return Mp(x, "1419", "The MasterPass token has expired.");
                if (!Accounts.TryGetValue(phone ?? "", out var acc) || !acc.Links.Contains(cid)) return Mp(x, "1078", "The MasterPass account is not linked to this customer.");
                if (acc.Cards.RemoveAll(k => k.Name == name) == 0) return Mp(x, "1071", "The card " + name + " was not found.");
                return Mp(x, "0000", "The card " + name + " has been removed.", Pair(phone));
            });
            On("updateusermasterpassmobile/updateuser", x =>
            {
                string old = Digits(Val(x.Q("OldValue"))), now = Digits(Val(x.Q("TheNewValue")));
                int.TryParse(Val(x.Q("CustomerId")), out int cid);
                if (!TokenOk(Val(x.Q("tlvToken")))) return Mp(x, "1419", "The MasterPass token has expired.");
                if (!Accounts.TryGetValue(old ?? "", out var acc) || !acc.Links.Contains(cid)) return Mp(x, "1078", "The MasterPass account is not linked to this customer.");
                if (string.IsNullOrEmpty(now) || Accounts.ContainsKey(now)) return Mp(x, "1052", "There is already a MasterPass account for " + now + ".");
                return SendOtp(x, new Otp { Phone = old, NewPhone = now, Cust = cid, Kind = "update" });
            });

            // A fresh reference and token are given for any phone number, with no check of an
            // existing session or link.
            On("paymentmasterpass/regeneredmasterpastlvtoken", x => new CheckMasterPassResponseModel { Sucess = true, Message = "OK", Data = Pair(Digits(x.S("CellPhone"))) });
            On("paymentmasterpass/customerunlink", x =>
            {
                if (Accounts.TryGetValue(Digits(x.S("CellPhone")) ?? "", out var acc)) acc.Links.Remove(x.C.Id);
                x.C.MpPhone = null;
                return new CheckMasterPassResponseModel { Sucess = true, Message = "The MasterPass account has been unlinked.", Data = new MasterPassResponseModel { Code = "0000" } };
            });
            On("paymentmasterpass/deleteuserupdatedgenericattribude", x =>
            {
                x.C.MpPhone = null;
                return new CheckMasterPassResponseModel { Sucess = true, Message = "OK", Data = new MasterPassResponseModel { Code = "0000" } };
            });
        }
    }
}
