/*
 * One product inside a shopping list, with ids, name, unit price as text, picture, image URL and a
 * flag that disables buying.
 */
namespace Valdelor.Etailer.Models
{
    public class ShoppingListDetailModel
    {
        public int ProductId { get; set; }
        public int ProductVariantId { get; set; }

        public string ProductName { get; set; }

        public string UnitPrice { get; set; }

        public ProductPictureModel ProductPicture { get; set; }

        public string ImageUrl { get; set; }

        public bool DisableBuy { get; set; }

        public int Id { get; set; }

    }
}
