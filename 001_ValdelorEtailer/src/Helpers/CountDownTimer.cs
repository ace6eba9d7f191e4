/*
 * Runs an action again and again at a fixed interval on the Xamarin.Forms device timer until Stop
 * is called. Each Stop puts in a fresh cancellation source, so the next Start is not cancelled
 * already.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    public class CountDownTimer
    {
        private readonly TimeSpan timespan;
        private readonly Action callback;
        public bool _IsRunning;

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
            var cts = cancellation; // safe copy
            Device.StartTimer(
                timespan,
                () =>
                {
                    // Returning false tells Device.StartTimer not to schedule another tick. This
                    // source is the one captured at Start, which Stop has cancelled.
                    if (cts.IsCancellationRequested)
                    {
                        return false;
                    }

                    callback.Invoke();
                    return true;
                });
        }

        public void Stop()
        {
            _IsRunning = false;
            // The new source is swapped in before the old one is cancelled, so only timers started
            // earlier see the cancel.
            Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
        }

        internal bool IsRunning()
        {
            return _IsRunning;
        }
    }
}
