/*
 * Backs a searchable list of tutorial slides for Xamarin.Forms binding. The constructor copies the
 * given items into a private master list. Typing into Filter, calling PerformSearchOnTextChanged
 * or running PerformSearchCommand each rebuild Tutorials from that master list by matching item
 * names in FilterItems. Assigning the new collection raises PropertyChanged for Tutorials. A
 * counting command turns the current SelectedTutorial into a numbered message and notifies for it.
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
    public class SliderViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters call this with no argument and CallerMemberName supplies their property name,
        /// while methods pass the name explicitly.
        /// </summary>
        protected virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Holds every tutorial passed to the constructor. Filtering always starts from here, so
        /// clearing a query brings back slides hidden by an earlier one.
        /// </summary>
        private readonly IList<SliderModel> MainSource;

        #region pubic properties

        public ObservableCollection<SliderModel> Tutorials
        {
            get
            {
                return _Tutorials;
            }

            set
            {
                // The check is by reference, and each search supplies a fresh collection, so a
                // search always raises the change notification.
                if (_Tutorials != value)
                {
                    _Tutorials = value;
                    NotifyPropertyChanged();
                }
                
            }
        }

        public ObservableCollection<SliderModel> _Tutorials { get; private set; } = new ObservableCollection<SliderModel>();

        public IList<SliderModel> EmptyTutorials { get; private set; }

        private SliderModel _selectedTutorial;

        /// <summary>
        /// Only stores the selection, without notifying. CountingSelectionChanged reads its Id when
        /// the selection command runs.
        /// </summary>
        public SliderModel SelectedTutorial
        {
            get
            {
                return _selectedTutorial;
            }

            set
            {
                // Ensure that we change the property only when we really need
                if (_selectedTutorial != value)
                {
                    _selectedTutorial = value;
                    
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
                // There is no equality check, so even setting the same text rebuilds Tutorials.
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }
        }

        ObservableCollection<object> _selectedTutorials;

        public ObservableCollection<object> SelectedTutorials
        {
            get
            {
                return _selectedTutorials;
            }

            set
            {
                // Ensure that we change the property only when we really need
                if (_selectedTutorials != value)
                {
                    _selectedTutorials = value;
                    
                }
            }
        }

        public string SelectedTutorialMessage { get; private set; }

        #endregion pubic properties

        public SliderViewModel(List<SliderModel> list)
        {
            // Filled by CreateCollection with the caller's items. This list is separate from the
            // caller's, so later additions to the caller's list are not seen.
            MainSource = new List<SliderModel>();
            CreateCollection(list);
        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        private void CreateCollection(List<SliderModel> list)
        {
            foreach (SliderModel item in list)
            {
                MainSource.Add(item);
            }

            // Starts with every tutorial shown, the same as an empty filter.
            Tutorials = new ObservableCollection<SliderModel>(MainSource);
        }

        #region commands

        /// <summary>
        /// Gets the perform search command.
        /// </summary>
        /// <value>The perform search command.</value>
        /// 
        public ICommand PerformSearchCommand => new Command<string>((query) =>
        {
            // Identical rebuild to PerformSearchOnTextChanged, and a new Command object is created
            // each time this property is read.
            Tutorials = new ObservableCollection<SliderModel>(FilterItems(query));
        });

        /// <summary>
        /// Numbering of selection messages begins at 1.
        /// </summary>
        private int selectionCount = 1;

        /// <summary>
        /// Performs the search when user changes the text in search bar.
        /// </summary>
        /// <param name="query">Query.</param>
        public void PerformSearchOnTextChanged(string query)
        {
            Tutorials = new ObservableCollection<SliderModel>(FilterItems(query));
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
            // For a tutorial with Id 3 selected on the second call, this yields "Selection 2: 3".
            SelectedTutorialMessage = $"Selection {selectionCount}: {SelectedTutorial.Id}";
            
            // Named explicitly, since from this method CallerMemberName would report
            // CountingSelectionChanged.
            NotifyPropertyChanged(nameof(SelectedTutorialMessage));
            // The counter advances after the message, so numbering keeps counting up across calls.
            selectionCount++;
        }

        /// <summary>
        /// Filters the items based on Searchbar text.
        /// </summary>
        /// <returns>The items.</returns>
        /// <param name="filter">Filter.</param>
        private List<SliderModel> FilterItems(string filter)
        {
            // Null is treated as empty, and an empty substring matches every name, so no filter
            // means all tutorials are returned.
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }

            // Both the name and the filter are lowercased, so "intro" matches "Intro Slide". The
            // order of the master list is kept.
            return MainSource.Where(item => item.Name.ToLower().Contains(filter.ToLower())).ToList();
        }
    }
}
