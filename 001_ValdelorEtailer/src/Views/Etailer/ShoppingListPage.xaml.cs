/*
 * Loads the user's shopping lists from the web API and binds them to the page, where the user can
 * open a list in a detail page, create one by name or delete one from a swipe menu item. After a
 * successful create or delete the whole list is fetched again. The busy indicator is set on the
 * main thread around each server call. On a first visit a swipe tutorial popup is shown, and a
 * repeating timer opens and closes a sample swipe view. The page stops that timer when it
 * disappears and when the popup's close button is clicked, and restarts it when the page reappears
 * with the popup still visible.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingListPage
    {
        #region Fields

        /// <summary>
        /// Replaced with the server's list on each successful load, never merged.
        /// </summary>
        private List<ShoppingListModel> shoppingList;
        /// <summary>
        /// Rebuilt on every load; the empty model made on failure is not bound, so the page keeps
        /// its earlier binding.
        /// </summary>
        private ShoppingListViewModel ViewModel;
        /// <summary>
        /// Stays null unless the constructor started the tutorial, so every user of it checks for
        /// null first.
        /// </summary>
        private TutorialTimer timer;
        /// <summary>
        /// Starts false, so the first tick opens the sample and later ticks alternate.
        /// </summary>
        private bool isSwipeViewOpen = false;

        #endregion

        #region Constructor

        public ShoppingListPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // The tutorial runs only while the saved flag is unset.
            if(!Utils.GetBoolPreferences(Constants.keyShoppingListTutorialSeen))
            {
                StartTutorialAnimation();
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Starts Tutorial Animation
        /// </summary>
        void StartTutorialAnimation()
        {
            ShowTutorial();
            // With 1500 ms, the sample opens at 1.5 s, closes at 3 s, opens again at 4.5 s, and so
            // on.
            timer = new TutorialTimer(TimeSpan.FromMilliseconds(1500), OnTime);
            timer.Start();
        }

        /// <summary>
        /// Stops Tutorial Animation
        /// </summary>
        void StopTutorialAnimation()
        {
            // A null timer means the tutorial never started, so there is no popup to hide.
            if (timer != null)
            {
                timer.Stop();
                HideTutorial();
            }
        }

        /// <summary>
        /// Runs swipe tutorial animation 
        /// </summary>
        void OnTime()
        {
            if(!isSwipeViewOpen)
            {
                SwipeViewSample.Open(OpenSwipeItem.LeftItems);
                isSwipeViewOpen = true;
            }
            else
            {
                SwipeViewSample.Close();
                isSwipeViewOpen = false;
            }
        }

        /// <summary>
        /// SwipeViewPopUp close button clicked behaviour
        /// </summary>
        public async void SwipeViewPopUpClose_Clicked(object sender, EventArgs e)
        {
            StopTutorialAnimation();
        }

        /// <summary>
        /// Shows swipe tutorial
        /// </summary>
        async void ShowTutorial()
        {
            // The flag is saved as soon as the popup shows, so leaving the page without closing it
            // still counts as seen; the caller does not await this, so the timer starts without
            // waiting for the save.
            SwipeViewPopUp.IsVisible = true;
            await Utils.SaveBoolPreferences(Constants.keyShoppingListTutorialSeen, true);
        }

        /// <summary>
        /// Hides swipe tutorial
        /// </summary>
        void HideTutorial()
        {
            SwipeViewPopUp.IsVisible = false;
        }

        /// <summary>
        /// Gets the shopping lists when page appears
        /// </summary>
        protected override void OnAppearing()
        {
            // Runs every time the page is shown, including on return from the detail page, so the
            // list is fetched again each time.
            GetShoppingList();
            // Stopping before starting cancels any running loop, so two loops never toggle the
            // sample at once.
            if (timer != null && SwipeViewPopUp.IsVisible)
            {
                timer.Stop();
                timer.Start();
            }
        }

        /// <summary>
        /// Pauses the tutorial animation when page disappears
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Only pauses; OnAppearing resumes it while the popup is still visible.
            timer?.Stop();
        }

        /// <summary>
        /// Gets shopping lists async
        /// </summary>
        async void GetShoppingList()
        {
            // Callers do not await this method; the indicator is cleared only after the fetch
            // finishes.
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
            await GetShoppingListAsync();
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });
        }

        /// <summary>
        /// Gets shopping lists from server
        /// </summary>
        /// <returns></returns>
        private async Task GetShoppingListAsync()
        {
            var result = await WebApiService.GetShoppingList();
            if (result.IsSucceed)
            {
                // Assumes a successful result carries a List<ShoppingListModel> in Data.
                shoppingList = (List<ShoppingListModel>)result.Data;
                foreach(var item in shoppingList)
                {
                    // For example, ProductCount 3 gives "3 " followed by the localized "Product"
                    // text.
                    item.FormattedProductCount = item.ProductCount.ToString() + " " + LocalizationHelper.GetString("Product");
                }
                ViewModel = new ShoppingListViewModel(shoppingList);

                BindingContext = ViewModel;
            }
            else
            {
                ViewModel= new ShoppingListViewModel(new List<ShoppingListModel>());
                // Failures with ShowError unset leave the page unchanged and silent.
                if(result.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        /// <summary>
        /// Collection selected behaviour
        /// </summary>
        async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (ShoppingListModel)this.list_shopping_list.SelectedItem;
            // A null selection is ignored, which covers the selection-changed event raised when
            // DelayedActionAsync clears the selection.
            if (this.list_shopping_list.SelectionMode == SelectionMode.Single && selectedItem != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The 150 ms wait lets the selection animation finish before navigating.
                    await DelayedActionAsync(150, selectedItem);
                });
            }
        }

        /// <summary>
        /// If you call animation and wish to jump to another place, 
        /// you will see animation at that location which you trying to jump.
        /// Delayed action allows you discrete from your current action 
        /// </summary>
        public async Task DelayedActionAsync(int delay, ShoppingListModel selectedItem)
        {
            await Task.Delay(delay);
            // Clearing the selection lets the same list be tapped again later.
            this.list_shopping_list.SelectedItem = null;
            await this.Navigation.PushAsync(new ShoppingListDetailPage(selectedItem.Id, selectedItem.Description));
        }

        /// <summary>
        /// Starts add(new shoppinglist) behaviour 
        /// </summary>
        private async void btnAdd_Clicked(object sender, EventArgs e)
        {
            String newList = await DisplayPromptAsync(LocalizationHelper.GetString("CreateNewShoppingList"), LocalizationHelper.GetString("PleaseEnterShoppingListName"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"));
           
            // A cancelled prompt or empty text adds nothing; any other text is sent unchanged.
            if (!string.IsNullOrEmpty(newList))
            {
               AddShoppingList(newList);
            }
        }

        /// <summary>
        /// Starts deleet operation
        /// </summary>
        public async void OnDelete(object sender, EventArgs e)
        {
            var menuItem = ((MenuItem)sender);
            // The menu item's BindingContext is the row's model, which supplies the id to delete.
            var item = (ShoppingListModel)menuItem.BindingContext;

            RemoveShoppingList(item.Id);
        }

        /// <summary>
        /// Removes shopping list async
        /// </summary>
        /// <param name="listId"></param>
        private async void RemoveShoppingList(int listId)
        {
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
            await RemoveShoppingListAsync(listId);
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });
        }

        /// <summary>
        /// Removes shopping list from server
        /// </summary>
        /// <param name="listId"></param>
        /// <returns></returns>
        private async Task RemoveShoppingListAsync(int listId)
        {
            var result = await WebApiService.DeleteShoppingList(listId);
            if (result.IsSucceed)
            {
                // The whole list is fetched again rather than the item being removed locally.
                GetShoppingList();
            }
            else
            {
                if(result.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
            }

        }

        /// <summary>
        /// Add new shopping list async
        /// </summary>
        /// <param name="newList"></param>
        private async void AddShoppingList(string newList)
        {
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
            await SaveShoppingListNameAsync(newList);
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });
        }

        /// <summary>
        /// Saves new shopping list name to server
        /// </summary>
        /// <param name="newList"></param>
        /// <returns></returns>
        private async Task SaveShoppingListNameAsync(string newList)
        {
            // Id 0 is sent for a list that does not exist yet.
            var result = await WebApiService.SaveShoppingList(new ShoppingListModel() {Id=0,Description = newList });
            if (result.IsSucceed)
            {
               ResponseInfoModel returnInfo = (ResponseInfoModel)result.Data;
                // Only Code 1 triggers a reload; any other code shows the server's message, even
                // when ShowError is unset.
                if (returnInfo.Code == 1)
                {
                    GetShoppingList();
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), returnInfo.Message, LocalizationHelper.GetString("Ok"));
                }

            }
            else
            {
                if(result.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        #endregion

        /// <summary>
        /// Runs a repeating Device.StartTimer loop that invokes the callback at each interval until
        /// Stop cancels the token source that loop captured.
        /// </summary>
        public class TutorialTimer
        {
            private readonly TimeSpan timespan;
            private readonly Action callback;

            
            /// <summary>
            /// Not readonly, because Stop swaps in a new source each time it is called.
            /// </summary>
            private CancellationTokenSource cancellation;

            public TutorialTimer(TimeSpan timespan, Action callback)
            {
                this.timespan = timespan;
                this.callback = callback;
                this.cancellation = new CancellationTokenSource();
            }

            public void Start()
            {
                // Each loop keeps its own source, so a later Stop cancels this loop while the next
                // Start captures the fresh source.
                CancellationTokenSource cts = this.cancellation; // safe copy
                Device.StartTimer(this.timespan, () =>
                {
                    // Returning false ends the Device timer, so a stopped loop ends at its next
                    // tick without invoking the callback.
                    if (cts.IsCancellationRequested) return false;
                    this.callback.Invoke();
                    return true;
                });
            }

            public void Stop()
            {
                // Exchange installs a fresh source and cancels the old one, so every loop started
                // before this call ends and a later Start is unaffected; with nothing running it
                // simply cancels an unused source.
                Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource()).Cancel();
            }
        }

    }
}
