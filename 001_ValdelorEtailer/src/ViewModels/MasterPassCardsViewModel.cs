/*
 * Holds the user's cards with a filtered view, Cards, matched on Name, and tracks one selected
 * card through each card's IsSelected flag. MainSource is the unfiltered list, and filtering
 * rebuilds Cards from it. Selection can be set by card object, which clears all flags and then
 * flips the match found in Cards. It can also be set by name, which flips the match in MainSource
 * without clearing and then rebuilds Cards unfiltered. GetSelectedItem reads the first flagged
 * card from MainSource.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Xamarin.Forms;

namespace Valdelor.Etailer.ViewModels
{
    public class MasterPassCardsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// All cards from the constructor. Selection flags and searches operate on these objects,
        /// which Cards shares.
        /// </summary>
        readonly IList<Card> MainSource;
        public ObservableCollection<Card> Cards
        {
            get
            {
                return _Cards;
            }
            set
            {
                if (_Cards != value)
                {
                    _Cards = value;
                    NotifyPropertyChanged(nameof(Cards));
                }
            }
        }


        public IList<Card> EmptyCards { get; private set; }

        public ObservableCollection<Card> _Cards { get; private set; } = new ObservableCollection<Card>();

        TimeModel selectedCard;
        public TimeModel SelectedCard
        {
            get => selectedCard;
            set
            {
                if (selectedCard != value)
                {
                    selectedCard = value;
                }
            }
        }

        string _filter;
        public string Filter
        {
            get => _filter;
            // Every assignment rebuilds Cards from MainSource. Filter raises no notification of
            // its own.
            set
            {
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }
        }

        ObservableCollection<object> selectedCards;
        public ObservableCollection<object> SelectedCards
        {
            get { return selectedCards; }
            set
            {
                if (selectedCards != value)
                {
                    selectedCards = value;
                }
            }
        }

        public string SelectedHourMessage { get; private set; }


        public ICommand PerformSearchCommand => new Command<string>((query) =>
        {
            Cards = new ObservableCollection<Card>(FilterItems(query));
        });


        public void PerformSearchOnTextChanged(string query)
        {
            Cards = new ObservableCollection<Card>(FilterItems(query));
        }

        int selectionCount = 1;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public MasterPassCardsViewModel(List<Card> list)
        {
            MainSource = new List<Card>();
            CreateCollection(list);
        }


        void CreateCollection(List<Card> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }


            Cards = new ObservableCollection<Card>(MainSource);
        }

        List<Card> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                // Null becomes empty, which matches every card.
                filter = string.Empty;
            }


            // A case-insensitive contains test, so "visa" matches a card named "My Visa".
            return MainSource.Where(x => x.Name.ToLower().Contains(filter.ToLower())).ToList();
        }

        internal void ClearSelected()
        {
            // Clears every card, including cards hidden by the filter.
            MainSource.ToList().ForEach(cc => cc.IsSelected = false);
            // The change is raised on this view model under the name "IsSelected", not on the
            // individual cards.
            OnPropertyChanged("IsSelected");

        }

        internal void UpdateSelected(Card selectedItem)
        {
            if (selectedItem != null)
            {

                // Every flag is false after clearing, so the toggle below always sets the matched
                // card to true, leaving a single selected card.
                ClearSelected();
                // Looks in Cards by Name, so only cards in the current filtered view can be
                // matched.
                var toChangeItem = Cards.FirstOrDefault(c => c.Name == selectedItem.Name);
                toChangeItem.IsSelected = !toChangeItem.IsSelected;
                OnPropertyChanged("IsSelected");
            }

        }

        internal void UpdateSelected(string selectedItemName)
        {
            // Searches MainSource by name with no clearing first. Calling this twice with the same
            // name deselects the card again, and other cards keep their flags.
            var toChangeItem = MainSource.FirstOrDefault(c => c.Name == selectedItemName);

            toChangeItem.IsSelected = !toChangeItem.IsSelected;


            // Rebuilding from MainSource shows the full list again, whatever the Filter text is.
            Cards = new ObservableCollection<Card>(MainSource);

        }


        /// <summary>
        /// Returns the first flagged card in MainSource order, or null when none is selected.
        /// </summary>
        internal Card GetSelectedItem()
        {
            if (MainSource != null)
                return MainSource.Where(cc => cc.IsSelected).FirstOrDefault();

            return null;
        }

        /// <summary>
        /// Same as NotifyPropertyChanged, but the caller must pass the property name explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
