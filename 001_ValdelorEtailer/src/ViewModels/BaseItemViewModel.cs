/*
 * Copies the constructor's base items into a master list, MainSource, and exposes a filtered copy,
 * BaseItems, for binding. Setting Filter or running PerformSearchCommand rebuilds BaseItems from
 * MainSource with a case-insensitive substring match on Name. CountingSelectionChangedCommand
 * publishes a numbered message naming the Id of SelectedBaseItem.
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
    public class BaseItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Backing store for BaseItems. Each search assigns a new collection, so the setter's
        /// inequality check passes and the view is notified every time.
        /// </summary>
        public ObservableCollection<BaseItemModel> _BaseItems { get; private set; } = new ObservableCollection<BaseItemModel>();
        public ObservableCollection<BaseItemModel> BaseItems
        {
            get { return _BaseItems; }
            set
            {
                if (_BaseItems != value)
                {
                    this._BaseItems = value;
                    NotifyPropertyChanged("BaseItems");
                }
            }
        }

        public IList<BaseItemModel> EmptyBaseItems { get; private set; }

        readonly IList<BaseItemModel> MainSource;
        BaseItemModel selectedBaseItem;
        /// <summary>
        /// Assigning here raises no PropertyChanged. CountingSelectionChanged reads this value to
        /// build its message.
        /// </summary>
        public BaseItemModel SelectedBaseItem
        {
            get => selectedBaseItem;
            set
            {
                if (selectedBaseItem != value)
                {
                    selectedBaseItem = value;
                }
            }
        }
        string _filter;

        /// <summary>
        /// Each assignment re-filters immediately, even when the text has not changed.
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

        ObservableCollection<object> selectedBaseItems;
        public ObservableCollection<object> SelectedBaseItems
        {
            get => selectedBaseItems;
            set
            {
                if (selectedBaseItems != value)
                {
                    selectedBaseItems = value;
                }
            }
        }
        public string SelectedBaseItemMessage { get; private set; }

        public ICommand PerformSearchCommand => new Command<string>((string query) =>
        {
            BaseItems = new ObservableCollection<BaseItemModel>(FilterItems(query));
        });

        public void PerformSearchOnTextChanged(string query)
        {
            BaseItems = new ObservableCollection<BaseItemModel>(FilterItems(query));
        }
        public BaseItemViewModel(List<BaseItemModel> list)
        {

            // MainSource is filled only during construction and is never narrowed by searches.
            MainSource = new List<BaseItemModel>();
            CreateCollection(list);

        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {

        }
        void CreateCollection(List<BaseItemModel> list)
        {
            // A null list leaves MainSource empty, so BaseItems starts as an empty collection
            // rather than the constructor failing.
            if (list != null)
            {
                foreach (var item in list)
                {
                    MainSource.Add(item);
                }
            }
            this.BaseItems = new ObservableCollection<BaseItemModel>(MainSource);
        }
        List<BaseItemModel> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            // A null or empty filter becomes "", which matches every Name. For example, "sh"
            // matches both "Shirt" and "Brush" because the comparison is on lowercased text.
            return MainSource.Where(item => item.Name.ToLower().Contains(filter.ToLower())).ToList();
        }
        public ICommand CountingSelectionChangedCommand => new Command(CountingSelectionChanged);
        int selectionCount = 1;
        void CountingSelectionChanged()
        {
            // Numbers each call starting at 1. For example, the first call with Id 7 sets
            // "Selection 1: 7", and the counter then becomes 2.
            this.SelectedBaseItemMessage = $"Selection {selectionCount}: {this.SelectedBaseItem.Id}";
            NotifyPropertyChanged(nameof(SelectedBaseItemMessage));
            selectionCount++;
        }

    }
}
