/*
 * Carries a response code and message. The message is exposed with HTML stripped, and the current
 * customer id is kept in preferences.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;

namespace Valdelor.Etailer.Models
{
    public class ResponseInfoModel
    {
        public string _Message = string.Empty;
        public int Code { get; set; }
        public string Message
        {
            get => Utils.StripHTML(_Message);
            set => _Message = value;
        }

        public int CurrentCustomerId
        {
            get => Utils.GetIntPreferences(Constants.keyCurrentCustomerId);
            set
            {
                // The id lives in preferences rather than in the instance, so every instance
                // shares it; it is written only when it differs.
                if (Utils.GetIntPreferences(Constants.keyCurrentCustomerId) != value)
                    Utils.SaveIntPreferences(Constants.keyCurrentCustomerId, value);
            }
        }
    }
}
