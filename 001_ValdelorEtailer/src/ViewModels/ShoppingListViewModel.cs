/*
 * Backs a searchable list of shopping lists for Xamarin.Forms binding. The constructor copies the
 * given items into a private master list. Every search, whether from the Filter setter,
 * PerformSearchOnTextChanged or PerformSearchCommand, rebuilds ShoppingLists from that master list
 * through FilterItems, so a narrower query never loses items that a later, wider query needs. Each
 * rebuild assigns a new collection, which makes the ShoppingLists setter raise PropertyChanged. A
 * separate command counts selection changes and publishes a message built from the current
 * SelectedShoppingList.
 */
using Valdelor.Etailer.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Valdelor.Etailer.ViewModels
{
    class ShoppingListViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter can call this
        /// with no argument, while calls from ordinary methods must pass the property name
        /// themselves.
        /// </summary>
        protected virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unfiltered copy of all items. Only CreateCollection adds to it, and every filter reads
        /// from it rather than from the displayed collection.
        /// </summary>
        private readonly IList<ShoppingListModel> MainSource;

        #region pubic properties

        public ObservableCollection<ShoppingListModel> ShoppingLists
        {
            get
            {
                return _ShoppingLists;
            }

            set
            {
                // This compares references, so assigning the same instance raises nothing, while
                // the new collection built by each search always notifies.
                if (_ShoppingLists != value)
                {
                    _ShoppingLists = value;
                    NotifyPropertyChanged();
                }
                
            }
        }

        public ObservableCollection<ShoppingListModel> _ShoppingLists { get; private set; } = new ObservableCollection<ShoppingListModel>();

        public IList<ShoppingListModel> EmptyShoppingLists { get; private set; }

        private ShoppingListModel _selectedShoppingList;

        /// <summary>
        /// The value is stored without raising PropertyChanged, and CountingSelectionChanged reads
        /// its Id when the selection command runs.
        /// </summary>
        public ShoppingListModel SelectedShoppingList
        {
            get
            {
                return _selectedShoppingList;
            }

            set
            {
                // Ensure that we change the property only when we really need
                if (_selectedShoppingList != value)
                {
                    _selectedShoppingList = value;
                    
                }
            }
        }

        string _filter;

        public string Filter
        {
            get
            {
                return _filter;
            }

            set
            {
                // Every assignment reruns the search, even when the text has not changed.
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }
        }

        ObservableCollection<object> _selectedShoppingLists;

        public ObservableCollection<object> SelectedShoppingLists
        {
            get
            {
                return _selectedShoppingLists;
            }

            set
            {
                // Ensure that we change the property only when we really need
                if (_selectedShoppingLists != value)
                {
                    _selectedShoppingLists = value;
                    
                }
            }
        }

        public string SelectedShoppingListMessage { get; private set; }

        #endregion pubic properties

        public ShoppingListViewModel(List<ShoppingListModel> list)
        {
            // The master list is created here, before CreateCollection fills it. Because the items
            // are copied into a new list, items added to the caller's list later do not appear.
            MainSource = new List<ShoppingListModel>();
            CreateCollection(list);
        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        private void CreateCollection(List<ShoppingListModel> list)
        {
            foreach (ShoppingListModel item in list)
            {
                MainSource.Add(item);
            }

            // The first displayed collection holds every item, the same result an empty filter
            // gives.
            ShoppingLists = new ObservableCollection<ShoppingListModel>(MainSource);
        }

        #region commands

        /// <summary>
        /// Gets the perform search command.
        /// </summary>
        /// <value>The perform search command.</value>
        /// 
        public ICommand PerformSearchCommand => new Command<string>((query) =>
        {
            // Does the same rebuild as PerformSearchOnTextChanged. The property creates a new
            // Command on each read.
            ShoppingLists = new ObservableCollection<ShoppingListModel>(FilterItems(query));
        });

        /// <summary>
        /// Starts at 1, so the first message reads "Selection 1".
        /// </summary>
        private int selectionCount = 1;

        /// <summary>
        /// Performs the search when user changes the text in search bar.
        /// </summary>
        /// <param name="query">Query.</param>
        public void PerformSearchOnTextChanged(string query)
        {
            ShoppingLists = new ObservableCollection<ShoppingListModel>(FilterItems(query));
        }

        /// <summary>
        /// Gets the counting selection changed command.
        /// </summary>
        /// <value>The counting selection changed command.</value>
        public ICommand CountingSelectionChangedCommand => new Command(CountingSelectionChanged);

        #endregion commands

        /// <summary>
        /// Countings the selection changed.
        /// </summary>
        private void CountingSelectionChanged()
        {
            // With Id 7 selected on the first call this gives "Selection 1: 7". With nothing
            // selected, ?. yields null, which interpolates as empty text, giving "Selection 1: ".
            SelectedShoppingListMessage = $"Selection {selectionCount}: {SelectedShoppingList?.Id}";
            
            // The name must be passed here because CallerMemberName would otherwise report
            // CountingSelectionChanged.
            NotifyPropertyChanged(nameof(SelectedShoppingListMessage));
            // Incremented after the message is built, so the next call shows 2.
            selectionCount++;
        }

        /// <summary>
        /// Filters the items based on Searchbar text.
        /// </summary>
        /// <returns>The items.</returns>
        /// <param name="filter">Filter.</param>
        private List<ShoppingListModel> FilterItems(string filter)
        {
            // A null filter becomes empty. Contains with an empty string is true for every
            // description, so all items come back.
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }

            // Lowercasing both sides makes this a case-insensitive substring test, so "milk"
            // matches "Buy Milk". Results keep master-list order.
            return MainSource.Where(item => item.Description.ToLower().Contains(filter.ToLower())).ToList();
        }
    }
}
