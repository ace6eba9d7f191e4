/*
 * Shows a carousel of slides that advances by itself and turns a tapped slide's link text into
 * in-app navigation. The constructor orders the incoming slides by display order and binds them
 * through a view model. It then starts a one-second timer whose ticks drive OnCountDown through
 * the RemainingTime and SlidePosition fields. User scrolling and attaching the view to a page
 * reset or restart that countdown. Taps read the image's ClassId as a query string and pick a
 * target by its entityname value, while SliderEnabled blocks further taps until that navigation
 * ends or fails.
 */
using FFImageLoading.Forms;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Views.Etailer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SliderPartialView : Grid
    {
        /// <summary>
        /// Runs a callback on a repeating Device timer until stopped. Each Start begins a new timer
        /// loop tied to the token source current at that moment, and Stop cancels that source so
        /// those loops end at their next tick.
        /// </summary>
        public class CountDownTimer
        {
            private readonly TimeSpan timespan;
            private readonly Action callback;
            /// <summary>
            /// Static, so every CountDownTimer instance shares it and it reflects the latest Start
            /// or Stop on any of them.
            /// </summary>
            public static bool _IsRunning;
            /// <summary>
            /// Replaced on every Stop; a loop only observes the source it captured when it started.
            /// </summary>
            private CancellationTokenSource cancellation;

            public CountDownTimer(TimeSpan timespan, Action callback)
            {
                this.timespan = timespan;
                this.callback = callback;
                this.cancellation = new CancellationTokenSource();
            }

            public void Start()
            {
                _IsRunning = true;
                // The loop keeps this instance rather than reading the field, so Stop's swap
                // cannot hand an older loop the new, uncanceled source.
                var cts = cancellation; // safe copy
                Device.StartTimer(timespan,
                    () =>
                    {
                        // Returning false ends Device.StartTimer's repetition; returning true
                        // schedules the next tick after timespan.
                        if (cts.IsCancellationRequested) return false;
                        callback.Invoke();
                        return true;
                    });
            }

            public void Stop()
            {
                _IsRunning = false;
                // Swaps in a fresh source before canceling the old one, so a later Start gets an
                // uncanceled token while loops from earlier Starts end at their next tick.
                Interlocked
                    .Exchange(ref cancellation, new CancellationTokenSource())
                    .Cancel();
            }

            /// <summary>
            /// Returns the shared static flag, not state of this instance.
            /// </summary>
            internal bool IsRunning()
            {
                return _IsRunning;
            }
        }

        /// <summary>
        /// Cleared while a tap is handled so repeated taps don't start several navigations; each
        /// path inside the handler that clears it sets it back.
        /// </summary>
        private bool SliderEnabled = true;
        private CountDownTimer Timer;
        /// <summary>
        /// Ticks left before the next automatic advance; OnCountDown counts it down and moves the
        /// carousel on the tick after it reaches zero.
        /// </summary>
        private int RemainingTime = 3;
        /// <summary>
        /// Index the automatic advance moves from; scrolling updates it so advancing continues from
        /// the visible slide.
        /// </summary>
        private int SlidePosition;
        private List<SliderModel> slides = new List<SliderModel>();

        public SliderPartialView(List<SlideModel> SourceModel)
        {
            try
            {
                InitializeComponent();
                // Ids and names are numbered from 1 in display order, so the item with the lowest
                // DisplayOrder becomes Id 1, "Slide 1".
                int i = 1;
                foreach (var slide in SourceModel.OrderBy(c => c.DisplayOrder))
                {
                    slides.Add(new SliderModel { Id = i, Name = "Slide " + i.ToString(), ImageUrl = slide.Url, Alt = slide.Alt });
                    i++;
                }

                ViewModels.SliderViewModel ViewModel = new ViewModels.SliderViewModel(slides);
                BindingContext = ViewModel;
                // Ticks once a second; with RemainingTime starting at 3 the carousel moves on
                // every fourth tick, about every four seconds.
                Timer = new CountDownTimer(TimeSpan.FromMilliseconds(1000), () =>
                 {
                     OnCountDown();
                 });
                // Starts ticking before the view has a parent; OnParentSet later stops this loop
                // and starts a new one when the view is attached.
                StartCountDown();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async void OnCarouselViewScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Each Scrolled event resets the count to 3, so a user swipe gives the new slide the
            // full wait before the next advance.
            ReStartCountDown();
            SlidePosition = e.CenterItemIndex;
        }

        private async void Image_Clicked(object sender, EventArgs e)
        {
            if (SliderEnabled)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Checked again because the queued action runs later, and an earlier tap's
                    // action may have cleared the flag by then.
                    if (!SliderEnabled) return;
                    var lastSlider = ((CachedImage)sender).ClassId;
                    if (!string.IsNullOrEmpty(lastSlider))
                    {
                        // A lowercased copy is used so the lowercase checks below match. The
                        // original keeps the case of an external address in "key".
                        var lowerSlider = lastSlider.ToLowerInvariant();
                        if (lowerSlider.Contains("entityname"))
                        {
                            SliderEnabled = false;
                            try
                            {
                                Uri RequestUri = new Uri(ConstantHelper.RestUrl);
                                // Absolute links are parsed as they are; removing "#" keeps the
                                // text after it in the query instead of a URI fragment, so those
                                // parameters are still read.
                                if (lowerSlider.StartsWith("https") || lowerSlider.StartsWith("http"))
                                {
                                    lastSlider = lastSlider.Replace("#", "");
                                    RequestUri = new Uri(lastSlider);
                                }
                                else
                                {
                                    // Other text is treated as a bare query appended to RestUrl,
                                    // e.g. "entityname=product&id=42" gives slot "product" and id
                                    // "42", which opens ProductDetailPage(42).
                                    RequestUri = new Uri(ConstantHelper.RestUrl + "?" + lastSlider);
                                }
                                string slot = System.Web.HttpUtility.ParseQueryString(RequestUri.Query).Get("entityname")?.ToLowerInvariant();
                                string id = System.Web.HttpUtility.ParseQueryString(RequestUri.Query).Get("id");
                                string slotId = System.Web.HttpUtility.ParseQueryString(RequestUri.Query).Get("entityid");
                                string keyword = System.Web.HttpUtility.ParseQueryString(RequestUri.Query).Get("key");
                                // Only an external address keeps its case; search and brand keys stay lowercased.
                                if (slot != "externalurl") keyword = keyword?.ToLowerInvariant();
                                // Product uses id, category and manufacturer use entityid, and
                                // search, manufacturer and externalurl use key. A target whose
                                // values are missing or unparseable falls through to the reset
                                // below without navigating.
                                if (!string.IsNullOrEmpty(slot))
                                {
                                    if (slot.Equals("product"))
                                    {
                                        if (int.TryParse(id, out int productid))
                                        {
                                            await Shell.Current.Navigation.PushAsync(new ProductDetailPage(productid));
                                            SliderEnabled = true;
                                            return;
                                        }
                                    }
                                    else if (slot.Equals("category"))
                                    {
                                        if (int.TryParse(slotId, out int categoryInt))
                                        {
                                            // A category id that resolves to no category falls
                                            // through without navigating.
                                            var category = await CategoryHelper.GetInstance.GetCategoryById(categoryInt);
                                            if (category != null)
                                            {
                                                await Shell.Current.Navigation.PushAsync(new ProductListPage(category));
                                                SliderEnabled = true;
                                                return;
                                            }
                                        }
                                    }
                                    else if (slot.Equals("search"))
                                    {
                                        if (!string.IsNullOrWhiteSpace(keyword))
                                        {
                                            await Shell.Current.Navigation.PushAsync(new ProductListPage(keyword));
                                            SliderEnabled = true;
                                            return;
                                        }
                                    }
                                    else if (slot.Equals("manufacturer"))
                                    {
                                        if (int.TryParse(slotId, out int manufacturerid) && !string.IsNullOrWhiteSpace(keyword))
                                        {
                                            // The brand listing takes the key as search text,
                                            // filtered to this single manufacturer id.
                                            List<int> manId = new List<int> { manufacturerid };
                                            await Shell.Current.Navigation.PushAsync(new ProductListPage(keyword, manId));
                                            SliderEnabled = true;
                                            return;
                                        }
                                    }
                                    else if (slot.Equals("externalurl"))
                                    {
                                        if (!string.IsNullOrWhiteSpace(keyword))
                                        {
                                            await Utils.OpenBrowser(keyword, Xamarin.Essentials.BrowserLaunchMode.External);
                                            SliderEnabled = true;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // Unknown entityname values re-enable taps and do nothing
                                        // else.
                                        SliderEnabled = true;
                                        return;
                                    }
                                }

                                // Reached when the query has no entityname or its target's values
                                // were missing or invalid.
                                SliderEnabled = true;
                            }
                            catch
                            {
                                // Any exception, such as text that is not a valid Uri or a failed
                                // navigation, re-enables taps without reporting the error.
                                SliderEnabled = true;
                            }
                        }
                    }
                });
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Before the constructor has created Timer there is nothing to stop or start.
            if (Timer == null)
            {
                return;
            }

            // Stops the countdown while the slider is off a page and restarts it when placed again.
            StopCountDown();
            if (Parent != null)
            {
                StartCountDown();
            }
        }

        private void StartCountDown()
        {
            // Each call adds another timer loop, so it must follow StopCountDown, as in
            // OnParentSet, or two loops would tick together.
            RemainingTime = 3;
            Timer.Start();
        }

        private void ReStartCountDown()
        {
            // Only resets the count; the running timer loop is left as it is.
            RemainingTime = 3;
        }

        private void StopCountDown()
        {
            RemainingTime = 0;
            if (Timer != null)
            {
                Timer.Stop();
            }
        }

        private void OnCountDown()
        {
            // Traced from 3, ticks take the count to 2, 1 and 0, and the fourth tick advances the
            // slide and resets the count to 3.
            if (RemainingTime == 0)
            {
                ReStartCountDown();
                SlidePosition += 1;
                // Wraps from past the last slide to the first; with no slides the position is set
                // to 0.
                if (SlidePosition >= slides.Count)
                {
                    SlidePosition = 0;
                }
                CarouselView.Position = SlidePosition;
            }
            else
            {
                RemainingTime -= 1;
            }
        }
    }
}
