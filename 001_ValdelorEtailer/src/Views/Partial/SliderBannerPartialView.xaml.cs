/*
 * Shows an auto-advancing image carousel built from ordered slide data, and turns a tap on a slide
 * into in-app navigation or an external browser launch. The constructor numbers the slides, binds
 * them through a view model and starts a one-second countdown timer. When no scroll has happened
 * for four ticks, the carousel moves to the next slide and wraps to the first after the last.
 * Scrolling resets the countdown and records the centered slide. OnParentSet stops the timer when
 * the view is detached and restarts it when the view is attached again, while the SliderEnabled
 * flag keeps a second tap from starting another navigation.
 */
using FFImageLoading.Forms;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.ViewModels;
using Valdelor.Etailer.Views.Etailer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SliderBannerPartialView : Grid
    {
        /// <summary>
        /// Cleared while a tapped link is being followed and set back on every exit from that
        /// handling, so taps in between do nothing.
        /// </summary>
        private bool SliderEnabled = true;
        private CountDownTimer Timer;
        /// <summary>
        /// The advance happens on the tick that finds zero, so a value of 3 with one-second ticks
        /// gives a slide change about every four seconds.
        /// </summary>
        private int RemainingTime = 3;
        /// <summary>
        /// Updated by scrolling, so auto-advance continues from whatever slide the user last
        /// centered.
        /// </summary>
        private int SlidePosition;
        private List<SliderModel> slides = new List<SliderModel>();

        public SliderBannerPartialView(List<SlideModel> SourceModel)
        {
            try
            {
                InitializeComponent();

                // Ids start at 1 and follow DisplayOrder, so the slide with the lowest
                // DisplayOrder becomes "Slide 1".
                int id = 1;

                foreach (var item in SourceModel.OrderBy(c => c.DisplayOrder))
                {
                    slides.Add(new SliderModel() { Id = id, Name = "Slide " + id.ToString(), ImageUrl = item.Url, Alt = item.Alt });
                    id++;
                }

                var Tutorials = new SliderViewModel(slides);

                BindingContext = Tutorials;

                Timer = new CountDownTimer(TimeSpan.FromMilliseconds(1000), () => { OnCountDown(); });
                StartCountDown();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Any scroll resets the countdown to 3, including the scroll caused when the timer sets
        /// the carousel position.
        /// </summary>
        public async void OnCarouselViewScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            ReStartCountDown();
            SlidePosition = e.CenterItemIndex;
        }


        async void Image_Clicked(object sender, EventArgs e)
        {
            if (SliderEnabled)
            {
                // The flag is checked again inside the queued action because a second tap may be
                // queued before the first one clears it.
                Device.BeginInvokeOnMainThread(async () =>
                   {
                       if (!SliderEnabled) return;
                       // The slide's link is carried in the tapped image's ClassId; links without
                       // "entityname" are ignored.
                       var url = ((CachedImage)sender).ClassId;

                       if (!string.IsNullOrEmpty(url))
                       {
                           // A lowercased copy is used for the checks; the link keeps the case of
                           // an external address.
                           var lowerUrl = url.ToLowerInvariant();

                           if (lowerUrl.Contains("entityname"))
                           {
                               SliderEnabled = false;

                               try
                               {
                                   Uri localUri = new Uri(ConstantHelper.RestUrl);

                                   if (lowerUrl.StartsWith("http"))
                                   {
                                       url = url.Replace("#", "");
                                       localUri = new Uri(url);
                                   }
                                   else
                                   {
                                       // Text that is not an absolute address is treated as a bare
                                       // query string, e.g. "entityname=search&key=Shoes" gives
                                       // Query "?entityname=search&key=Shoes".
                                       localUri = new Uri(ConstantHelper.RestUrl + "?" + url);
                                   }

                                   // Lowercasing lets the branches below compare with exact
                                   // lowercase names whatever case the link used.
                                   string entityname = HttpUtility.ParseQueryString(localUri.Query).Get("entityname")?.ToLowerInvariant();

                                   string id = HttpUtility.ParseQueryString(localUri.Query).Get("id");
                                   string entityid = HttpUtility.ParseQueryString(localUri.Query).Get("entityid");
                                   string key = HttpUtility.ParseQueryString(localUri.Query).Get("key");
                                   // Only an external address keeps its case; search and brand keys stay lowercased.
                                   if (entityname != "externalurl") key = key?.ToLowerInvariant();

                                   // A missing entityname re-enables taps without navigating.
                                   if (!string.IsNullOrEmpty(entityname))
                                   {
                                       if (entityname.Equals("product"))
                                       {
                                           // Products read the "id" parameter, while categories
                                           // and manufacturers read "entityid"; a non-numeric
                                           // value falls through to the re-enable after the try
                                           // block.
                                           if (int.TryParse(id, out int Id))
                                           {
                                               await Shell.Current.Navigation.PushAsync(new ProductDetailPage(Id));
                                               SliderEnabled = true;
                                               return;
                                           }
                                       }
                                       else if (entityname.Equals("category"))
                                       {
                                           if (int.TryParse(entityid, out int CategoryId))
                                           {
                                               // The lookup is awaited, and a null result leaves
                                               // the user on the current page.
                                               var category = await CategoryHelper.GetInstance.GetCategoryById(CategoryId);

                                               if (category != null)
                                               {
                                                   await Shell.Current.Navigation.PushAsync(new ProductListPage(category));
                                                   SliderEnabled = true;
                                                   return;
                                               }
                                           }
                                       }
                                       else if (entityname.Equals("search"))
                                       {
                                           if (!string.IsNullOrWhiteSpace(key))
                                           {
                                               await Shell.Current.Navigation.PushAsync(new ProductListPage(key));
                                               SliderEnabled = true;
                                               return;
                                           }
                                       }
                                       else if (entityname.Equals("manufacturer"))
                                       {
                                           // Both a numeric entityid and a non-blank key are
                                           // required; the key is used as the search term,
                                           // filtered to that one manufacturer.
                                           if (int.TryParse(entityid, out int ManufacturerId) && !string.IsNullOrWhiteSpace(key))
                                           {
                                               List<int> manufacturerIds = new List<int>() { ManufacturerId };

                                               await Shell.Current.Navigation.PushAsync(new ProductListPage(key, manufacturerIds));
                                               SliderEnabled = true;
                                               return;
                                           }
                                       }
                                       else if (entityname.Equals("externalurl"))
                                       {
                                           if (!string.IsNullOrWhiteSpace(key))
                                           {
                                               // For externalurl, the key holds the target address
                                               // itself, which is why it kept its original case.
                                               await Utils.OpenBrowser(key, BrowserLaunchMode.External);
                                               SliderEnabled = true;
                                               return;
                                           }
                                       }
                                       else
                                       {
                                           // Unknown entity names re-enable taps and do nothing
                                           // else.
                                           SliderEnabled = true;
                                           return;
                                       }
                                   }
                                   else
                                   {
                                       SliderEnabled = true;
                                   }

                               }
                               catch
                               {
                                   // Any exception from building the Uri, the category lookup or
                                   // navigation is swallowed, and taps are re-enabled.
                                   SliderEnabled = true;
                               }

                               SliderEnabled = true;
                           }
                       }
                   });
            }
        }



        /// <summary>
        /// Runs a callback repeatedly through Device.StartTimer until Stop cancels the token that
        /// the running loop captured.
        /// </summary>
        public class CountDownTimer
        {
            private readonly TimeSpan timespan;
            private readonly Action callback;
            private CancellationTokenSource cancellation;
            /// <summary>
            /// Static, so it is shared by every CountDownTimer, including those of other banners.
            /// </summary>
            public static bool _IsRunning;


            public CountDownTimer(TimeSpan timespan, Action callback)
            {
                this.timespan = timespan;
                this.callback = callback;
                this.cancellation = new CancellationTokenSource();
            }

            public void Start()
            {
                _IsRunning = true;
                // The loop keeps the source that was current at Start; after Stop swaps in a fresh
                // source, the old loop sees its own cancellation and ends, while a later Start
                // uses the new source.
                var cts = this.cancellation; // safe copy
                Device.StartTimer(this.timespan, () =>
                {
                    // Returning false ends Device.StartTimer's repetition, and returning true
                    // schedules the next tick.
                    if (cts.IsCancellationRequested) return false;

                    this.callback.Invoke();
                    return true;
                });
            }

            public void Stop()
            {
                _IsRunning = false;
                // Installs a fresh source and cancels the previous one in one atomic exchange, so
                // a later Start gets an uncancelled token.
                Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource()).Cancel();
            }

            internal bool IsRunning()
            {
                return _IsRunning;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Timer is assigned only near the end of the constructor, so a parent change before
            // that is ignored.
            if (Timer == null)
            {
                return;
            }

            // Stops the countdown while the banner is off a page and restarts it when placed again.
            StopCountDown();
            // Stopping first ensures only one timer loop ticks the shared countdown; starting
            // again without stopping would add a second loop and double the tick rate.
            if (Parent != null)
            {
                StartCountDown();
            }
        }

        void StartCountDown()
        {
            RemainingTime = 3;
            Timer.Start();
        }

        void ReStartCountDown()
        {
            RemainingTime = 3;
        }

        void StopCountDown()
        {
            RemainingTime = 0;
            if (Timer != null)
            {
                Timer.Stop();
            }
        }

        void OnCountDown()
        {
            // Starting from 3, the ticks go 3→2, 2→1, 1→0, and the fourth tick finds 0 and
            // advances.
            if (RemainingTime == 0)
            {
                ReStartCountDown();

                SlidePosition++;

                // With 3 slides, position 2 becomes 3, which wraps to 0.
                if (SlidePosition >= slides.Count)
                {
                    SlidePosition = 0;
                }
                // With no slides, the position is reset to 0 but the carousel is left untouched.
                if (slides.Count > 0)
                {
                    // Setting Position scrolls the carousel, which raises the scrolled handler;
                    // that handler resets the countdown again and updates SlidePosition.
                    CarouselView.Position = SlidePosition;
                }
            }
            else
            {
                RemainingTime--;
            }
        }
    }
}
