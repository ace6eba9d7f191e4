/*
 * Base class that gives every response model that derives from it a ResponseInfo status block, so
 * callers can read the outcome the same way.
 */
using Valdelor.Etailer.Models.Response;

namespace Valdelor.Etailer.Models.Response
{
	public class BaseResponInfoModel
	{
		public ResponseInfoModel ResponseInfo { get; set; }
	}
}
