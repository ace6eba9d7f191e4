/*
 * Groups orders of one month and year as a List<OrderListModel>, adding a localized month name and
 * a year label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;

namespace Valdelor.Etailer.Models
{
    public class OrderGroup : List<OrderListModel>
    {
        public string Month { get; private set; }
        public int MonthInt { get; private set; }

        public int YearInt { get; private set; }
        public string Year
        {
            get
            {
                // Returns empty for the device clock's current year and the year number otherwise,
                // so only other years carry a label.
                if (DateTime.Now.Year == YearInt)
                    return string.Empty;

                return YearInt.ToString();
            }
        }

        public OrderGroup(int year, int month, List<OrderListModel> orders) : base(orders)
        {
            YearInt = year;
            MonthInt = month;
            // The culture comes from the stored language preference; GetMonthName accepts only 1
            // to 13 and throws for any other month.
            var culture = new CultureInfo(Utils.GetStringPreferences(Constants.keyLanguageCulture));
            Month = culture.DateTimeFormat.GetMonthName(month);
        }
    }
}
