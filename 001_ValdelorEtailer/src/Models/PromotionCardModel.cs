/*
 * Keeps one process-wide phone number and two codes in static properties.
 */
namespace Valdelor.Etailer.Models
{
    public static class PromotionCardModel
    {
        public static string CellPhone { get; set; }
        public static string Code { get; set; }
        public static string TokenFlexCode { get; set; }
    }
}
