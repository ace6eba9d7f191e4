/*
 * Copies the constructor's categories into MainSource and exposes a filtered copy, Categories, for
 * binding, rebuilding it on Filter changes or PerformSearchCommand with a case-insensitive match
 * on Name. UpdateSelection and ClearSelection keep a single-choice selection through each model's
 * IsSelected flag, but only across the categories currently visible in Categories.
 * CountingSelectionChangedCommand publishes a numbered message naming the Id of SelectedCategory.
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
    public class CategoryViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Backing store for Categories. A new collection is assigned on every search, so a change
        /// is raised each time.
        /// </summary>
        public ObservableCollection<CategoryModel> _Categories { get; private set; } = new ObservableCollection<CategoryModel>();
        public ObservableCollection<CategoryModel> Categories
        {
            get { return _Categories; }
            set
            {
                if (_Categories != value)
                {
                    this._Categories = value;
                    NotifyPropertyChanged("Categories");
                }
            }
        }

        public IList<CategoryModel> EmptyCategories { get; private set; }

        readonly IList<CategoryModel> MainSource;
        CategoryModel selectedCategory;
        /// <summary>
        /// Assigning here raises no PropertyChanged. CountingSelectionChanged reads this value to
        /// build its message.
        /// </summary>
        public CategoryModel SelectedCategory
        {
            get => selectedCategory;
            set
            {
                if (selectedCategory != value)
                {
                    selectedCategory = value;
                }
            }
        }
        string _filter;

        /// <summary>
        /// Each assignment immediately replaces Categories with the matching subset of MainSource.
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

        ObservableCollection<object> selectedCategories;
        public ObservableCollection<object> SelectedCategories
        {
            get => selectedCategories;
            set
            {
                if (selectedCategories != value)
                {
                    selectedCategories = value;
                }
            }
        }
        /// <summary>
        /// Set only by CountingSelectionChanged, which raises its change by name.
        /// </summary>
        public string SelectedBaseItemMessage { get; private set; }

        public ICommand PerformSearchCommand => new Command<string>((string query) =>
        {
            Categories = new ObservableCollection<CategoryModel>(FilterItems(query));
        });

        public void PerformSearchOnTextChanged(string query)
        {
            Categories = new ObservableCollection<CategoryModel>(FilterItems(query));
        }
        public CategoryViewModel(List<CategoryModel> list)
        {

            MainSource = new List<CategoryModel>();
            CreateCollection(list);

        }

        void CreateCollection(List<CategoryModel> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }

            this.Categories = new ObservableCollection<CategoryModel>(MainSource);
        }
        List<CategoryModel> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            // A null or empty filter becomes "" and keeps every category. Otherwise, for example,
            // "toy" matches a Name of "Toys" after lowercasing.
            return MainSource.Where(item => item.Name.ToLower().Contains(filter.ToLower())).ToList();
        }
        public ICommand CountingSelectionChangedCommand => new Command(CountingSelectionChanged);
        int selectionCount = 1;
        void CountingSelectionChanged()
        {
            // Numbers each call starting at 1, for example "Selection 2: 5" on the second call
            // when the selected Id is 5.
            this.SelectedBaseItemMessage = $"Selection {selectionCount}: {this.SelectedCategory.Id}";
            NotifyPropertyChanged(nameof(SelectedBaseItemMessage));
            selectionCount++;
        }

        public void UpdateSelection(CategoryModel item)
        {
            // ToList takes a snapshot so List.ForEach can be used. Only visible categories are
            // cleared, so a category hidden by the filter keeps its flag. The match on the next
            // line is made by Id within the visible list.
            this.Categories.ToList().ForEach(cc => cc.IsSelected = false);
            this.Categories.FirstOrDefault(x => x.Id == item.Id).IsSelected = true;
        }
        public void ClearSelection()
        {
            // Like UpdateSelection, this touches only the categories currently in the filtered
            // view, not those held only in MainSource.
            this.Categories.ToList().ForEach(cc => cc.IsSelected = false);
        }
    }
}
