/*
 * Copies the constructor's delivery times into MainSource and exposes a filtered copy, Times, for
 * binding, rebuilding it on Filter changes or PerformSearchCommand with a case-insensitive
 * substring match on each time's Date text. UpdateTimeSelection keeps one time marked through the
 * models' Selected flag, working only on the times currently visible.
 * CountingSelectionChangedCommand publishes a numbered message naming the Id of SelectedTime.
 */
using Valdelor.Etailer.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Valdelor.Etailer.ViewModels
{
    public class DeliveryTimeViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Backing store for Times. Each search assigns a new instance, so the setter raises
        /// "Times" on every search.
        /// </summary>
        public ObservableCollection<TimeModel> _Times { get; private set; } = new ObservableCollection<TimeModel>();
        public ObservableCollection<TimeModel> Times
        {
            get { return _Times; }
            set
            {
                if (_Times != value)
                {
                    this._Times = value;
                    NotifyPropertyChanged("Times");
                }
            }
        }

        public IList<TimeModel> EmptyTimes { get; private set; }

        readonly IList<TimeModel> MainSource;
        TimeModel selectedTime;
        /// <summary>
        /// Assigning here raises no change notification. CountingSelectionChanged reads this value
        /// to build its message.
        /// </summary>
        public TimeModel SelectedTime
        {
            get => selectedTime;
            set
            {
                if (selectedTime != value)
                {
                    selectedTime = value;
                }
            }
        }
        string _filter;

        /// <summary>
        /// Each assignment re-filters immediately, including repeats of the same text.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }

        }

        ObservableCollection<object> selectedTimes;
        public ObservableCollection<object> SelectedTimes
        {
            get => selectedTimes;
            set
            {
                if (selectedTimes != value)
                {
                    selectedTimes = value;
                }
            }
        }
        public string SelectedTimeMessage { get; private set; }

        public ICommand PerformSearchCommand => new Command<string>((string query) =>
        {
            Times = new ObservableCollection<TimeModel>(FilterItems(query));
        });

        public void PerformSearchOnTextChanged(string query)
        {
            Times = new ObservableCollection<TimeModel>(FilterItems(query));
        }
        public DeliveryTimeViewModel(List<TimeModel> list)
        {

            // The unfiltered list that every search starts from. It is filled only by
            // CreateCollection.
            MainSource = new List<TimeModel>();
            CreateCollection(list);

        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {

        }
        void CreateCollection(List<TimeModel> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }

            this.Times = new ObservableCollection<TimeModel>(MainSource);
        }
        List<TimeModel> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            // Date is compared as lowercased text, so a filter matches any part of that text. A
            // null or empty filter becomes "" and returns all times.
            return MainSource.Where(item => item.Date.ToLower().Contains(filter.ToLower())).ToList();
        }
        public ICommand CountingSelectionChangedCommand => new Command(CountingSelectionChanged);
        int selectionCount = 1;
        void CountingSelectionChanged()
        {
            // The counter starts at 1 and grows by one per call, for example "Selection 1: 3" and
            // then "Selection 2: 3" for two calls with Id 3.
            this.SelectedTimeMessage = $"Selection {selectionCount}: {this.SelectedTime.Id}";
            NotifyPropertyChanged(nameof(SelectedTimeMessage));
            selectionCount++;
        }

        public void UpdateTimeSelection(int timeId)
        {
            // When the filtered view is empty, or Times is null, the method leaves every flag
            // unchanged.
            if (this.Times != null && this.Times.Count > 0)
            {
                // Clears every visible time before marking the one whose Id matches. Times hidden
                // by the filter keep whatever Selected value they had.
                this.Times.ToList().ForEach(a => a.Selected = false);
                var selectedTime = this.Times.FirstOrDefault(x => x.Id == timeId);
                selectedTime.Selected = true;
            }
        }
    }
}
