/*
 * Response that reports whether the order was created, plus the inherited status block.
 */
using System;

namespace Valdelor.Etailer.Models.Response
{
    public class CheckOrderResponseModel : BaseResponInfoModel
    {
        public Boolean OrderCreated { get; set; }
    }
}
