/*
 * Payment options for checkout: the method list, reward point balance and amount with usage flags,
 * the TreeDRequired flag, the external app package name and iOS deep link, and a numeric reward
 * amount.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class PaymentMethodResponseModel : BaseResponInfoModel
    {
        public List<PaymentMethodModel> PaymentMethods { get; set; }
        public bool DisplayRewardPoints { get; set; }
        public int RewardPointsBalance { get; set; }
        public string RewardPointsAmount { get; set; }
        public bool UseRewardPoints { get; set; }
        public bool UseCreditCardRewardPoints { get; set; }

        /// <summary>
        /// Name kept as it stands. It is a plain flag filled from the reply.
        /// </summary>
        public bool TreeDRequired { get; set; }
        public string GarantiPayAndroidPackageName { get; set; }
        public string GarantiPayIOSDeepLink { get; set; }

        /// <summary>
        /// Numeric reward value, kept apart from the text RewardPointsAmount above.
        /// </summary>
        public double RewardAmount { get; set; }
    }
}
