/*
 * Delivery slot response: the selectable days, each a TimeModel with its hours, plus the
 * preselected slot id, the preselected day index and a start delay.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class DeliveryTimesResponseModel : BaseResponInfoModel
    {
        public List<TimeModel> Times { get; set; }
        public long SelectedDeliveryTimeId { get; set; }
        public int SelectedDayIndex { get; set; }
        public int StartDeliveryDelay { get; set; }
    }
}
