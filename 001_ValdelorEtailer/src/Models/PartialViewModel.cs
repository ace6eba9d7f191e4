/*
 * Holds a single title string for a partial view.
 */
namespace Valdelor.Etailer.Models
{
    public class PartialViewModel
    {
        public string Title { get; set; }
    }
}
