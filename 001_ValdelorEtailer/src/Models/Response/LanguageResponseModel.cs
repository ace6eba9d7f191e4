/*
 * Response listing the available languages, plus the inherited status block.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class LanguageResponseModel : BaseResponInfoModel
    {
        public List<LanguageModel> Languages { get; set; }
    }
}
