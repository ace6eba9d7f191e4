/*
 * Basket state for one product: whether it is in the basket, its quantity as a float, and a note.
 */
namespace Valdelor.Etailer.Models
{
    public class CheckProductModel
    {
        public bool InBasket { get; set; }
        public float Qty { get; set; }
        public string ProductNote { get; set; }
    }
}
