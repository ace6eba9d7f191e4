/*
 * Models delivery-slot selection. DeliveryTimeModel groups the chosen slot id, the chosen day
 * index, a start delay and a list of TimeModel entries. HourModel represents one selectable slot
 * for data binding. In HourModel only IsSelected raises change notifications; its other properties
 * are plain values, and AvailableText is recomputed from Available on every read.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Models
{
    public class DeliveryTimeModel
    {     
        public int SelectedDeliveryTimeId;
        public int SelectedDayIndex;
        public int StartDeliveryDelay;
        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public List<TimeModel> Times = new List<TimeModel>();
    }

    public class HourModel : INotifyPropertyChanged
    {
        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string TimePeriod { get; set; }

        public TimeIcon TimeIcon { get; set; } = new TimeIcon();

        public bool Available { get; set; }
        public string AvailableText 
        {
            get 
            {
                // An available slot yields an empty string; a full slot yields a leading line
                // break followed by the localized capacity-full text.
                if (Available)
                    return string.Empty;

                return "\n" + LocalizationHelper.GetString("CapacityIsFull");
            }
            set { } 
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
        public int TimeId { get; set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
