/*
 * Says whether to display an alternative-product choice, the message to show, and an integer
 * option code.
 */
namespace Valdelor.Etailer.Models
{
    public class AlternativeProductOptionsModel
    {
        public bool Display { get; set; }
        public string Message { get; set; }
        public int OBAlternativeProductOption { get; set; }
    }
}
