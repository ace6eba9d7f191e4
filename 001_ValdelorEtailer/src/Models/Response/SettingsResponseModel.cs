/*
 * Response listing the settings entries, plus the inherited status block.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class SettingsResponseModel : BaseResponInfoModel
    {
        public List<SettingsModel> Settings { get; set; }
    }
}
