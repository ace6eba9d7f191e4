/*
 * Shipping address choices and the preselected address id, with the flags MagazadanAl, EveTeslim
 * and FastDelivery and the texts for fast delivery. It declares its own ResponseInfo instead of
 * deriving from the base model.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class ShippingAddressResponseModel
    {
        public List<AddressModel> Addresses { get; set; }
        public ResponseInfoModel ResponseInfo { get; set; }
        public long SelectedAddressId { get; set; }
        public bool MagazadanAl { get; set; }
        public bool EveTeslim { get; set; }
        public bool FastDelivery { get; set; }
        public string FastDeliveryWarning { get; set; }
        public string FastDeliveryDescription { get; set; }
    }
}
