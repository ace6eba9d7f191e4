/*
 * Holds hour slots and exposes a filtered copy, Hours, matched on TimePeriod text. MainSource is
 * filled once from the constructor's list. Setting Filter or running the search command rebuilds
 * Hours from it. A single selection is kept through each item's IsSelected flag: UpdateSelection
 * clears the flag on every item in the current Hours and then sets it on the item with the
 * matching Id. A counting command also formats numbered messages about SelectedHour.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Valdelor.Etailer.Models;
using Xamarin.Forms;

namespace Valdelor.Etailer.ViewModels
{
	public class HourViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Unfiltered hour slots. Filtering reads from here, so hidden slots are never lost.
        /// </summary>
        readonly IList<HourModel> MainSource;
        public ObservableCollection<HourModel> Hours
        {
            get
            {
                return _Hours;
            }
            set
            {
                // A reference check, so only a new collection object triggers the notification.
                if (_Hours != value)
                {
                    _Hours = value;
                    NotifyPropertyChanged(nameof(Hours));
                }
            }
        }


        public IList<HourModel> EmptyHours { get; private set; }

		public ObservableCollection<HourModel> _Hours { get; private set; } = new ObservableCollection<HourModel>();

        TimeModel selectedHour;
        public TimeModel SelectedHour
        {
            get => selectedHour;
            set
            {
                if (selectedHour != value)
                {
                    selectedHour = value;
                }
            }
        }

        string _filter;
        public string Filter
        {
            get => _filter;
            // Assigning re-runs the filter immediately, even with the same text. No notification
            // is raised for Filter.
            set
            {
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }
        }

        ObservableCollection<object> selectedHours;
        public ObservableCollection<object> SelectedHours
        {
            get { return selectedHours; }
            set
            {
                if (selectedHours != value)
                {
                    selectedHours = value;
                }
            }
        }

        public string SelectedHourMessage { get; private set; }


        public ICommand PerformSearchCommand => new Command<string>((query) =>
        {
            Hours = new ObservableCollection<HourModel>(FilterItems(query));
        });


        public void PerformSearchOnTextChanged(string query)
        {
            Hours = new ObservableCollection<HourModel>(FilterItems(query));
        }

        /// <summary>
        /// Begins at 1 and increases after each message.
        /// </summary>
        int selectionCount = 1;
        public ICommand CountingSelectionChangedCommand => new Command(CountingSelectionChanged);



        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public HourViewModel(List<HourModel> list)
        {
            MainSource = new List<HourModel>();
            CreateCollection(list);
        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        /// <summary>
        /// Every item is copied with no condition, so Hours starts with the full list in input
        /// order.
        /// </summary>
        void CreateCollection(List<HourModel> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }


            Hours = new ObservableCollection<HourModel>(MainSource);
        }

        List<HourModel> FilterItems(string filter)
        {
            // Null is treated as empty, and an empty filter matches every slot.
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }


            // Lowercasing both sides makes "am" match a TimePeriod of "09:00 AM". A new list is
            // returned each time.
            return MainSource.Where(item => item.TimePeriod.ToLower().Contains(filter.ToLower())).ToList();
        }


        void CountingSelectionChanged()
        {
            // The current count goes into the message before the increment, giving "Selection 1:
            // id", then "Selection 2: id".
            SelectedHourMessage = string.Format("Selection {0}: {1}", selectionCount, SelectedHour.Id);
            NotifyPropertyChanged(nameof(SelectedHourMessage));
            selectionCount++;
        }

        public void UpdateSelection(HourModel item)
        {
            // Works on _Hours, the current filtered set. Slots hidden by the filter keep whatever
            // IsSelected value they had.
            _Hours.ToList().ForEach(cc => cc.IsSelected = false);
            // Matches by Id rather than by reference, so a different object with the same Id still
            // selects the slot in Hours.
            _Hours.FirstOrDefault(x => x.Id == item.Id).IsSelected = true;
        }
    }
}
