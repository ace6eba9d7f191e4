/*
 * Holds the image reference for one star entry.
 */
namespace Valdelor.Etailer.Models
{
    public class StartList
    {
        public string StarImg { get; set; }
    }
}
