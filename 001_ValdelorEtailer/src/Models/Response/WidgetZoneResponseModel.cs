/*
 * Content list of a widget zone. IsBusy starts false and serves as a loading flag for the UI.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class WidgetZoneResponseModel : BaseResponInfoModel
    {
        public List<ContentListModel> ContentList { get; set; }

        public bool IsBusy { get; set; } = false;
    }
}
