/*
 * Response that lists the customer's saved addresses, plus the inherited status block.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class CustomerAddressesResponseModel : BaseResponInfoModel
    {
        public List<AddressModel> Addresses { get; set; }
    }
}
