/*
 * Part of the basket page: a nested timer repeatedly hands one cart item and update mode to a
 * callback until stopped, and the page reloads cart information on appearing. The reload happens
 * only when this page is the shell's presented page and the "CountDownStarted" preference is
 * false.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using System;
using Xamarin.Forms;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class BasketPage : ContentPage
    {
        /// <summary>
        /// Despite the name, it counts nothing down: it fires the callback once per interval,
        /// repeatedly.
        /// </summary>
        public class CountDownTimer
        {
            private readonly TimeSpan timespan;
            private readonly Action<ShoppingCartItemModel, BasketUpdateModeEnum> callback;
            public readonly ShoppingCartItemModel selectedItem;
            public readonly BasketUpdateModeEnum mode;
            public bool _IsRunning;

            private System.Threading.CancellationTokenSource cancellation;

            public CountDownTimer(TimeSpan timespan, 
                Action<ShoppingCartItemModel, BasketUpdateModeEnum> callback,
                ShoppingCartItemModel selectedItem,
                BasketUpdateModeEnum mode)
            {
                this.timespan = timespan;
                this.callback = callback;
                this.selectedItem = selectedItem;
                this.mode = mode;

                cancellation = new System.Threading.CancellationTokenSource();
            }

            public void Start()
            {
                _IsRunning = true;
                // Capturing the current source ties this tick loop to it, so a later Stop cancels
                // exactly this loop.
                var cts = cancellation;
                Device.StartTimer(timespan, () =>
                {
                    if (cts.IsCancellationRequested)
                        return false;

                    callback.Invoke(selectedItem, mode);
                    // Returning true keeps the platform timer repeating, and cancellation is
                    // noticed only at the next tick.
                    return true;
                });
            }

            public void Stop()
            {
                _IsRunning = false;
                // Swapping in a fresh source before cancelling the old one lets Start be called
                // again afterwards.
                System.Threading.Interlocked.Exchange(ref cancellation,
                    new System.Threading.CancellationTokenSource()).Cancel();
            }

            internal bool IsRunning()
            {
                return _IsRunning;
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // If there is no current shell or section, this yields null and no reload happens.
            var currentPage = ((IShellSectionController)Shell.Current?.CurrentItem?.CurrentItem)?.PresentedPage;
            if (currentPage == this)
            {
                if (!Utils.GetBoolPreferences("CountDownStarted"))
                    GetShoppingCartInfo();
            }
        }
    }
}
