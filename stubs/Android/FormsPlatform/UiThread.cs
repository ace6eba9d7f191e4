// Stands in for Android's main looper: the one UI thread with its queue and SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace AndroidStandIn
{
    public static class UiThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly HashSet<Timer> timers = new HashSet<Timer>();
        static readonly Thread thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        static int pending;

        // Sees an exception that escaped a queued action (the host reports it and goes on).
        public static Action<Exception> Unhandled = e => Console.Error.WriteLine("[unhandled] " + e);
        // Counts executed actions, so a watcher can tell that the UI did something.
        public static long Executed;

        static UiThread() => thread.Start();

        public static bool IsCurrent => Thread.CurrentThread == thread;
        public static bool IsIdle => Volatile.Read(ref pending) == 0;

        public static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        public static void Send(Action action)
        {
            if (IsCurrent) { action(); return; }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        // Like Android's Handler.PostDelayed repeated while the callback answers true.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            bool slow = interval >= TimeSpan.FromSeconds(1);
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else lock (timers) if (timers.Remove(timer) && slow) SlowTimers--;
            }));
            lock (timers) { timers.Add(timer); if (slow) SlowTimers++; }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        // Timers ticking at a second or more (a page's clock or carousel): a host need not wait for them.
        public static int SlowTimers { get; private set; }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new Context());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Unhandled(e); }
                finally { Interlocked.Increment(ref Executed); Interlocked.Decrement(ref pending); }
            }
        }

        sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => UiThread.Send(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
