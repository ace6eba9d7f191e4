/*
 * One tax rate line, with the rate and the amount both kept as text.
 */
namespace Valdelor.Etailer.Models
{
    public class TaxeRateModel
    {
        public string Rate { get; set; }
        public string Value { get; set; }
    }
}
