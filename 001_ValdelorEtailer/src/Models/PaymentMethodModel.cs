/*
 * Describes one payment method and also holds process-wide payment state in static members: the
 * list of all methods, fixed system-name constants and two flags. The flag properties read and
 * write those static fields, so setting one on any instance changes the value seen through every
 * other instance.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models
{
    public class PaymentMethodModel
    {
        public static bool treeDRequired = false;
        public static bool _useCreditCardRewardPoints = false;
        
        /// <summary>
        /// Shared by all code in the process; nothing here fills or clears it.
        /// </summary>
        public static List<PaymentMethodModel> AllPaymentMethods = new List<PaymentMethodModel>();
        public static string CreditCartType = "Kredi_Kartı_ile_Online_Ödeme";
        public static string GarantiPayMethodName = "Payments.GarantiPay";
        public static string GarantiPayPackageName = "com.garanti.bonusapp";
        public static string GarantiPayPackageNameIOS = "iosGarantiBonusFlas://";
        public static string HalkBank = "Payments.HalkBankVP";
        public static string ZiraatBank = "Ziraat_ile_Online_Ödeme";
        public static string SodexoCartType = "Payments.Sodexo";
        public static string MultiNetCartType = "Payments.MultiNet";
        public static string Default = "Payments.Default";
        public static string MasterPassType = "Payments.MasterPass";
        public static string TokenFlexCartTypeSystemName = "Payments.TokenFlex";
        public static string GarantiMethodName = "Payments.Garanti";

        public string PaymentMethodSystemName { get; set; }
        public string Name { get; set; }
        public string Fee { get; set; }
        public bool Selected { get; set; }
        public object PaymentInfo { get; set; }
        public bool IsOnline { get; set; }
        public bool P_treeDRequired
        {
            get
            {
                return treeDRequired;
            }
            set
            {
                treeDRequired = value;
            }
        }

        public bool P_useCreditCardRewardPoints
        {
            get
            {
                return _useCreditCardRewardPoints;
            }
            set
            {
                _useCreditCardRewardPoints = value;
            }
        }

        /// <summary>
        /// Maps two known system names to short display names using ordinal, case-sensitive string
        /// equality; any other name, including null, yields an empty string. A null argument throws
        /// NullReferenceException when its property is read.
        /// </summary>
        internal static string GetPaymentFriendlyName(PaymentMethodModel pmm)
        {
            var pmName = string.Empty;
            if (pmm.PaymentMethodSystemName == PaymentMethodModel.SodexoCartType)
                pmName = "Sodexo";
            else if (pmm.PaymentMethodSystemName == PaymentMethodModel.TokenFlexCartTypeSystemName)
                pmName = "TokenFlex";

            return pmName;
        }
    }
}
