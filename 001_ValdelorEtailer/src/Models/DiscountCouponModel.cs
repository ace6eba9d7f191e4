/*
 * Holds a coupon code together with its float amount.
 */
namespace Valdelor.Etailer.Models
{
    public class DiscountCouponModel
    {
        public string CouponCode { get; set; }

        public float Amount { get; set; }
    }
}
