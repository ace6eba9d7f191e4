/*
 * Customer settings that override only the REST address, the info mail and a tutorial count of
 * seven.
 */
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.CustomerConstants
{
    class BeltatoConstants : DefaultConstants
    {
        public override string RestUrl { get; set; } = "http://online.market-h.example/";
        public override string CustomerServiceInfoMail { get; set; } = "info@market-h.example";
        public override int TotorialPageCount { get; set; } = 7;

    }
}
