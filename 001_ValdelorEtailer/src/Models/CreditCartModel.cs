/*
 * Holds the card being paid with in static fields, so one set of values is shared across the app
 * and the constructor stores nothing. ConfirmOrderModel.SetConfirmObject reads these fields,
 * sending ExpireYearAndMouth as MPExpireDate.
 */
namespace Valdelor.Etailer.Models
{
    public class CreditCartModel
    {
        public CreditCartModel()
        {
        }

        public static string OwnerName = "";
        public static string CreditCardNo = "";
        public static string ExpireMouth = "";
        public static string ExpireYear = "";
        public static string Cvc = "";
        public static bool TreeD;
        public static string ExpireYearAndMouth = "";
        public static string CardName = "";
        public static bool UseReward;
        public static float RewardAmount;
    }
}
