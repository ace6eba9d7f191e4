/*
 * One slide entry with its URL, display order, display text and alt text.
 */
namespace Valdelor.Etailer.Models
{
    public class SlideModel
    {
        public string Url { get; set; }
        public int DisplayOrder { get; set; }
        public string DisplayText { get; set; }
        public string Alt { get; set; }

    }
}
