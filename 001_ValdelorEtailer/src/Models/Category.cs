/*
 * An image and name pair for a category entry, with no logic.
 */
namespace Valdelor.Etailer.Models
{
    public class Category
    {
        public string Image { get; set; }
        public string CategoryName { get; set; }
    }
}
