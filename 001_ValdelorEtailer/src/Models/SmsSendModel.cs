/*
 * SMS verification data, plus two builders that turn it into JSON for the confirm and resend
 * calls.
 */
using Newtonsoft.Json.Linq;

namespace Valdelor.Etailer.Models
{
    public class SmsSendModel
    {
        public string CustomerGuid { get; set; }
        public string SmsCode { get; set; }
        public int Action { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Adds only CustomerGuid, SmsCode and Action; Phone and Email are left out.
        /// </summary>
        public static JObject SetSmsSendObject(SmsSendModel model)
        {
            JObject cartJsonObject = new JObject();
            cartJsonObject.Add("CustomerGuid", model.CustomerGuid);
            cartJsonObject.Add("SmsCode", model.SmsCode);
            cartJsonObject.Add("Action", model.Action);
            return cartJsonObject;
        }

        /// <summary>
        /// Sends Phone under the key "CellPhone", adds Email and Action, and leaves SmsCode out.
        /// </summary>
        public static JObject SetReSendSmsObject(SmsSendModel model)
        {
            JObject cartJsonObject = new JObject();
            cartJsonObject.Add("CustomerGuid", model.CustomerGuid);
            cartJsonObject.Add("CellPhone", model.Phone);
            cartJsonObject.Add("Email", model.Email);
            cartJsonObject.Add("Action", model.Action);
            return cartJsonObject;
        }
    }
}
