/*
 * Invoice address choices with the preselected address id and an invoice receipt flag. It declares
 * its own ResponseInfo rather than deriving from the base model.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class InvoiceAddressResponseModel
    {
        public List<AddressModel> Addresses { get; set; }
        public ResponseInfoModel ResponseInfo { get; set; }
        public long SelectedAddressId { get; set; }
        public bool InvoiceReceipt { get; set; }
    }
}
