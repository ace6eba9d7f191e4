/*
 * One slider item with its name, image URL, id and alt text.
 */
namespace Valdelor.Etailer.Models
{
    public class SliderModel
    {
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public int Id { get; set; }
        public string Alt { get; set; }
    }
}
