/*
 * Keeps a master list of the delivery zones flagged for the contact form and exposes a filtered
 * copy, Zones, for binding. The constructor fills MainSource once. After that, setting Filter or
 * running the search command rebuilds Zones from MainSource by a case-insensitive address match,
 * so filtering never shrinks the master list. Each new Zones collection raises PropertyChanged so
 * bound views pick it up. The counting command formats a numbered message from SelectedZone and
 * then advances its counter.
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
	internal  class DeliveryZoneViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Unfiltered zones that passed the contact-form check. Every search starts from this list
        /// rather than from the current Zones.
        /// </summary>
        readonly IList<DeliveryZoneModel> MainSource;
        public ObservableCollection<DeliveryZoneModel> Zones
        {
            get
            {
                return _Zones;
            }
            set
            {
                // A reference comparison, so only assigning a different collection object raises
                // the change notification.
                if (_Zones != value)
                {
                    _Zones = value;
                    NotifyPropertyChanged(nameof(Zones));
                }
            }
        }


        public IList<DeliveryZoneModel> EmptyZones { get; private set; }

        public ObservableCollection<DeliveryZoneModel> _Zones { get; private set; } = new ObservableCollection<DeliveryZoneModel>();

        BaseItemModel selectedZone;
        public BaseItemModel SelectedZone
        {
            get => selectedZone;
            set
            {
                if (selectedZone != value)
                {
                    selectedZone = value;
                }
            }
        }



        string _filter;
        public string Filter
        {
            get => _filter;
            // Every assignment re-runs the search, even when the text is unchanged. No change
            // notification is raised for Filter itself.
            set
            {
                _filter = value;
                PerformSearchOnTextChanged(_filter);

            }
        }

        ObservableCollection<object> selectedZones;
        public ObservableCollection<object> SelectedZones
        {
            get { return selectedZones; }
            set
            {
                if (selectedZones != value)
                {
                    selectedZones = value;
                }
            }
        }

        public string SelectedZoneMessage { get; private set; }


        public ICommand PerformSearchCommand => new Command<string>((query) =>
        {
            Zones = new ObservableCollection<DeliveryZoneModel>(FilterItems(query));

        });


        public void PerformSearchOnTextChanged(string query)
        {
            Zones = new ObservableCollection<DeliveryZoneModel>(FilterItems(query));
        }

        /// <summary>
        /// Starts at 1, so the first message reads "Selection 1: ...".
        /// </summary>
        int selectionCount = 1;
        public ICommand CountingSelectionChangedCommand => new Command(CountingSelectionChanged);



        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public DeliveryZoneViewModel(List<DeliveryZoneModel> list)
        {
            MainSource = new List<DeliveryZoneModel>();
            CreateCollection(list);
        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        /// <summary>
        /// Only zones with WillBeListedOnContactForm set are kept. For example, five zones with two
        /// flagged false leave three in Zones.
        /// </summary>
        void CreateCollection(List<DeliveryZoneModel> list)
        {
            foreach (var item in list)
            {
                if (item.WillBeListedOnContactForm)
                    MainSource.Add(item);
            }

            Zones = new ObservableCollection<DeliveryZoneModel>(MainSource);
        }

        List<DeliveryZoneModel> FilterItems(string filter)
        {
            // Null becomes string.Empty. Every string contains the empty string, so an empty
            // filter returns all of MainSource.
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }


            // Both sides are lowercased, so "north" matches an address "North Gate". The result is
            // a new list, and MainSource stays untouched.
            return MainSource.Where(item => item.Address.ToLower().Contains(filter.ToLower())).ToList();
        }


        void CountingSelectionChanged()
        {
            // The counter is read before it is incremented, so successive calls give "Selection 1:
            // id", then "Selection 2: id".
            SelectedZoneMessage = string.Format("Selection {0}: {1}", selectionCount, SelectedZone.Id);
            NotifyPropertyChanged(nameof(SelectedZoneMessage));
            selectionCount++;
        }
    }
}
