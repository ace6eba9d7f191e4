/*
 * Copies the constructor's addresses into a master list, MainSource, and exposes a filtered copy,
 * Addresses, for the view to bind to. Setting Filter or running PerformSearchCommand rebuilds
 * Addresses from MainSource with a case-insensitive substring match on Address1, so the master
 * list never shrinks. Both collections hold the same AddressModel instances, so an IsSelected flag
 * flipped through one is seen through the other. The UpdateSelected, ClearSelected and
 * GetSelectedItem methods all work through that shared flag.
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
    class AddressViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Backing store for Addresses. Every search builds a new collection instance, so the
        /// inequality check in the Addresses setter passes and a change is raised on each search.
        /// </summary>
        public ObservableCollection<AddressModel> _Addresses { get; private set; } = new ObservableCollection<AddressModel>();
        public ObservableCollection<AddressModel> Addresses
        {
            get { return _Addresses; }
            set
            {
                if (_Addresses != value)
                {
                    this._Addresses = value;
                    NotifyPropertyChanged(nameof(Addresses));
                }
            }
        }

        public IList<AddressModel> EmptyAddresses { get; private set; }

        readonly IList<AddressModel> MainSource;
        AddressModel selectedAddress;
        /// <summary>
        /// Assigning here raises no PropertyChanged. CountingSelectionChanged reads this value to
        /// build its message.
        /// </summary>
        public AddressModel SelectedAddress
        {
            get => selectedAddress;
            set
            {
                if (selectedAddress != value)
                {
                    selectedAddress = value;
                }
            }
        }
        bool _isFastDeliverySelected = false;

        public bool IsFastDeliverSelected
        {
            get
            {
                return _isFastDeliverySelected;
            }
            set
            {
                _isFastDeliverySelected = value;
                NotifyPropertyChanged();
            }
        }
        string _filter;

        /// <summary>
        /// Each assignment re-filters at once, even if the text is unchanged. The getter returns
        /// the raw value, which may be null.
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

        ObservableCollection<object> selectedAddresses;
        public ObservableCollection<object> SelectedAddresses
        {
            get => selectedAddresses;
            set
            {
                if (selectedAddresses != value)
                {
                    selectedAddresses = value;
                }
            }
        }
        public string SelectedAddressMessage { get; private set; }

        /// <summary>
        /// A new Command is built on each read of this property. It does the same work as
        /// PerformSearchOnTextChanged.
        /// </summary>
        public ICommand PerformSearchCommand => new Command<string>((string query) =>
        {
            Addresses = new ObservableCollection<AddressModel>(FilterItems(query));
        });

        public void PerformSearchOnTextChanged(string query)
        {
            Addresses = new ObservableCollection<AddressModel>(FilterItems(query));
        }
        public AddressViewModel(List<AddressModel> list)
        {

            // MainSource is filled only here, in the constructor. Every later search and every
            // call to UpdateSelected(int) starts from this unfiltered list.
            MainSource = new List<AddressModel>();
            CreateCollection(list);

        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {

        }
        void CreateCollection(List<AddressModel> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }

            this.Addresses = new ObservableCollection<AddressModel>(MainSource);
        }
        List<AddressModel> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            // Both sides are lowercased, so a filter of "MAIN" matches an Address1 of "12 Main
            // St". A null or empty filter becomes "", which every string contains, so all
            // addresses come back in their original order.
            return MainSource.Where(item => item.Address1.ToLower().Contains(filter.ToLower())).ToList();
        }
        public ICommand CountingSelectionChangedCommand => new Command(CountingSelectionChanged);
        int selectionCount = 1;
        void CountingSelectionChanged()
        {
            // The counter starts at 1 and is never reset. For example, the third call with a
            // selected Id of 42 sets "Selection 3: 42", and the counter then becomes 4.
            this.SelectedAddressMessage = $"Selection {selectionCount}: {this.SelectedAddress.Id}";
            NotifyPropertyChanged(nameof(SelectedAddressMessage));
            selectionCount++;
        }
        /// <summary>
        /// Takes the name explicitly, which lets the methods below raise "IsSelected", a property
        /// of the models and not of this class.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }

        /// <summary>
        /// Clears every entry, including entries hidden by the filter. The change event is raised under the name "IsSelected", not under a property of
        /// this class.
        /// </summary>
        internal void ClearSelected()
        {
            MainSource.ToList().ForEach(cc => { cc.IsSelected = false; });
            OnPropertyChanged("IsSelected");
        }

        internal void UpdateSelected(AddressModel selectedItem)
        {
            if (selectedItem != null)
            {
                // Searches only the filtered Addresses and matches by Id rather than by reference.
                // Because the flag is toggled, a second call with the same item undoes the first.
                var item = Addresses.FirstOrDefault(c => c.Id == selectedItem.Id);
                item.IsSelected = !item.IsSelected;
                OnPropertyChanged("IsSelected");
            }
        }
        internal void UpdateSelected(int selectedItemId)
        {
            // Searches MainSource, so an address hidden by the filter can still be toggled.
            // Addresses is then rebuilt from the full list, which drops the current filter from
            // the view.
            var item = MainSource.FirstOrDefault(c => c.Id == selectedItemId);
            item.IsSelected = !item.IsSelected;
            this.Addresses = new ObservableCollection<AddressModel>(MainSource);
        }

        internal AddressModel GetSelectedItem()
        {
            // Returns the first flagged address in MainSource order, whether or not the filter
            // hides it, or null if none is flagged.
            return MainSource.Where(cc => cc.IsSelected).FirstOrDefault();
        }
    }
}
