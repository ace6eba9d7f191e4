/*
 * Holds a discount's description, coupon code and float value.
 */
namespace Valdelor.Etailer.Models
{
    public class DiscountModel
    {
        public string DiscountDescription { get; set; }

        public string CouponCode { get; set; }

        public float Discount { get; set; }
    }
}
