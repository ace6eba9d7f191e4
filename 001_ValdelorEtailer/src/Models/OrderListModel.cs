/*
 * Holds one order row for a list: the id, parent order id, status, creation time, totals, and
 * flags for additional orders and return requests.
 */
using System;
using System.Globalization;

using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;

namespace Valdelor.Etailer.Models
{
    public class OrderListModel
    {
        public int Id { get; set; }
        public string OBParentOrderId { get; set; }
        public int OrderStatusEnum { get; set; }
        public DateTime CreatedOn { get; set; }
        public  string FormatedCreatedOn 
        {
            get
            {
                // A new CultureInfo is built from the stored language preference on each read. The
                // pattern gives the day number, the full month name, the short weekday name and
                // 24-hour time.
                var culture = new CultureInfo(Utils.GetStringPreferences(Constants.keyLanguageCulture));
                return CreatedOn.ToString("dd MMMM ddd, HH:mm", culture.DateTimeFormat);
            }
        }
        public float TotalAmount { get; set; }
        public bool AdditionalOrderEnabled { get; set; }
        public string OrderTotal { get; set; }
        public bool IsReturnRequestAllowed { get; set; }
        public string OrderStatus { get; set; }
    }
}
