/*
 * Copies the constructor's campaigns into a master list, MainSource, and exposes a filtered copy,
 * Campaigns, for binding. Setting Filter or running PerformSearchCommand rebuilds Campaigns with a
 * case-insensitive substring match on EntityName. There are no selection commands, and
 * SelectedCategory is a plain holder for a CampaignModel.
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
    public class CampaignViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Backing store for Campaigns. Because every search assigns a new collection, the setter
        /// always sees a different instance and raises "Campaigns".
        /// </summary>
        public ObservableCollection<CampaignModel> _Campaigns { get; private set; } = new ObservableCollection<CampaignModel>();
        public ObservableCollection<CampaignModel> Campaigns
        {
            get { return _Campaigns; }
            set
            {
                if (_Campaigns != value)
                {
                    this._Campaigns = value;
                    NotifyPropertyChanged("Campaigns");
                }
            }
        }

        public IList<CampaignModel> EmptyCampaigns { get; private set; }

        readonly IList<CampaignModel> MainSource;
        CampaignModel selectedCategory;
        /// <summary>
        /// Holds a CampaignModel despite its name. Assigning here raises no change notification.
        /// </summary>
        public CampaignModel SelectedCategory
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
        /// Every assignment re-runs the search right away, including when the text is unchanged.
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

        ObservableCollection<object> selectedCampaigns;
        public ObservableCollection<object> SelectedCampaigns
        {
            get => selectedCampaigns;
            set
            {
                if (selectedCampaigns != value)
                {
                    selectedCampaigns = value;
                }
            }
        }
        public string SelectedBaseItemMessage { get; private set; }

        public ICommand PerformSearchCommand => new Command<string>((string query) =>
        {
            Campaigns = new ObservableCollection<CampaignModel>(FilterItems(query));
        });

        public void PerformSearchOnTextChanged(string query)
        {
            Campaigns = new ObservableCollection<CampaignModel>(FilterItems(query));
        }
        public CampaignViewModel(List<CampaignModel> list)
        {

            // The unfiltered list that all searches start from. It is filled only by
            // CreateCollection.
            MainSource = new List<CampaignModel>();
            CreateCollection(list);

        }

        void CreateCollection(List<CampaignModel> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }

            // The view gets its own collection instance holding the same models, so a later filter
            // never removes anything from MainSource.
            this.Campaigns = new ObservableCollection<CampaignModel>(MainSource);
        }
        List<CampaignModel> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            // Both sides are lowercased, so "SALE" matches an EntityName of "Summer sale". An
            // empty or null filter becomes "" and returns every campaign.
            return MainSource.Where(item => item.EntityName.ToLower().Contains(filter.ToLower())).ToList();
        }

        int selectionCount = 1;



    }
}
