namespace Valdelor.Etailer.Models
{
    /// <summary>
    /// A delivery zone (store) with its contact entry; IsCurrentZone marks the customer's own zone.
    /// </summary>
    public class DeliveryZoneModel : ContactFormModel
    {
        public bool WillBeListedOnContactForm { get; set; }
        public bool IsCurrentZone { get; set; }
    }
}
