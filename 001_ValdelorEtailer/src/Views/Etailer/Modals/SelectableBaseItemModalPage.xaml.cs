/*
 * Shows a modal list of selectable items sorted by name, with a search bar and a toolbar button
 * that toggles between selecting all and clearing all. The list constructor keeps the sorted full
 * list in sortedList, and every search filters that list through the view model. Taps, the toolbar
 * and searches all change selection state inside the view model. Applying sends whatever
 * GetSelectedItems returns through MessagingCenter, under the filter type's name, and then pops
 * the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectableBaseItemModalPage : ContentPage
    {
        SelectableBaseItemViewModel ViewModel;
        List<SelectableBaseItemModel> Items;
        /// <summary>
        /// Starts as SelectAll (0) unless a constructor finds an item already selected. It decides
        /// what the next toolbar click does, and its name is the localization key for the button
        /// label.
        /// </summary>
        private ToolbarItemMode toolbarItemMode;
        private bool MultiSelectionEnabled = true;
        FilterPage.FilterItemType filterItemType;

        List<SelectableBaseItemModel> sortedList;

        public SelectableBaseItemModalPage()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            Title = string.Empty;
        }
        public SelectableBaseItemModalPage(List<SelectableBaseItemModel> ListItems, string title)
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            Title = string.Empty;
            // The list is sorted once. Searches always start from this full sorted copy, so
            // clearing the search text can bring back items that an earlier search hid.
            sortedList = ListItems.OrderBy(c => c.Name).ToList();
            Items = sortedList;
            CustomTitle.Text = title;
            ViewModel = new SelectableBaseItemViewModel(Items);
            BindingContext = ViewModel;
            if (Items != null)
            {
                if (Items.Any(x => x.Selected))
                {
                    toolbarItemMode = ToolbarItemMode.Clear;
                    ToolbarItem.Text = LocalizationHelper.GetString(toolbarItemMode.ToString());
                }
            }
        }

        /// <summary>
        /// Chains to the list constructor first, so the view model and binding exist before the
        /// placeholder and search bar visibility are set.
        /// </summary>
        public SelectableBaseItemModalPage(List<SelectableBaseItemModel> ListItems, string title, FilterPage.FilterItemType filterItemType) : this(ListItems, title)
        {
            this.filterItemType = filterItemType;
            searchBar.Placeholder = LocalizationHelper.GetString(title);
            // Price filters hide the search bar.
            if (this.filterItemType == FilterPage.FilterItemType.FilterPrices)
            {
                SearchBarFrame.IsVisible = false;
            }
        }
        public void SetMultiSelectionEnabled(bool value)
        {
            MultiSelectionEnabled = value;
        }

        public bool IsMultiSelectionEnabled()
        {
            return MultiSelectionEnabled;
        }
        void OnListViewSelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null at the end raises this event again with a null item,
            // and the null check below makes that second call do nothing.
            var selectedItem = (SelectableBaseItemModel)OptionsListView.SelectedItem;
            if (OptionsListView.SelectionMode == ListViewSelectionMode.Single)
            {
                if (selectedItem != null)
                {
                    // With multi-selection off, every selection is cleared before the tapped item
                    // is handled, so earlier choices do not stay selected.
                    if (!IsMultiSelectionEnabled())
                    {
                        ViewModel.ClearSelected();
                    }
                    ViewModel.UpdateSelected(selectedItem);
                    // Sets the button from the resulting state: if any item is selected it offers
                    // Clear, and if none is selected it offers SelectAll.
                    if (ViewModel.BaseItems.Any(x => x.Selected))
                    {
                        toolbarItemMode = ToolbarItemMode.Clear;
                        ToolbarItem.Text = LocalizationHelper.GetString(toolbarItemMode.ToString());
                    }
                    else
                    {
                        toolbarItemMode = ToolbarItemMode.SelectAll;
                        ToolbarItem.Text = LocalizationHelper.GetString(toolbarItemMode.ToString());
                    }
                    OptionsListView.SelectedItem = null;
                }
            }
        }
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The mode is flipped before the action runs, so the label always names the next
            // action. For example, clicking in SelectAll mode selects everything and the button
            // then reads Clear.
            switch (toolbarItemMode)
            {
                case ToolbarItemMode.SelectAll:
                    toolbarItemMode = ToolbarItemMode.Clear;
                    ViewModel.SelectAll();
                    break;
                case ToolbarItemMode.Clear:
                    toolbarItemMode = ToolbarItemMode.SelectAll;
                    ViewModel.ClearSelected();
                    break;
                default:
                    break;
            }
            ToolbarItem.Text = LocalizationHelper.GetString(toolbarItemMode.ToString());
        }

        private async void ApplyFilter_Clicked(object sender, EventArgs e)
        {
            // The message name is filterItemType.ToString(). Pages built with the two-argument
            // constructor use the enum's default value here.
            MessagingCenter.Send(this, filterItemType.ToString(), ViewModel.GetSelectedItems());
            await Shell.Current.Navigation.PopAsync();
        }

        private async void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            var SearchBarControl = (sender as SearchBar);

            // Leading and trailing spaces are trimmed before the length check. For example, "  ab
            // " counts as 2 characters.
            if (SearchBarControl.Text.TrimEnd().TrimStart().Length >= Constants.MinLengthOfSearchText)
            {
                string SearchingText = SearchBarControl.Text.TrimEnd().TrimStart().ToLower();
                ViewModel.Search(SearchingText, sortedList);
            }
            else
            {
                await this.DisplayAlert(LocalizationHelper.GetString("Info"), string.Format(LocalizationHelper.GetString("MinLengthOfSearchTextWarning"),Constants.MinLengthOfSearchText), LocalizationHelper.GetString("Ok"));
            }
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(e.NewTextValue))
            {
                // Unlike the search button, typing searches on every change with no minimum length
                // and no trimming or lowercasing.
                ViewModel.Search(e.NewTextValue, sortedList);
            }
            else
            {
                // Empty text passes string.Empty along with the full sorted list.
                ViewModel.Search(string.Empty, sortedList);
            }
        }
        /// <summary>
        /// The member names double as localization keys for the toolbar label.
        /// </summary>
        public enum ToolbarItemMode
        {
            SelectAll = 0,
            Clear = 1,
        }
    }
}
