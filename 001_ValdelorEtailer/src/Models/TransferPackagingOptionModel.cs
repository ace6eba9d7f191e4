/*
 * One transfer packaging option with its id, description, ValdelorCode, barcode and price as a
 * double.
 */
namespace Valdelor.Etailer.Models
{
    public class TransferPackagingOptionModel
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string ValdelorCode { get; set; }
        public string Barcode { get; set; }
        public double Price { get; set; }
    }
}
