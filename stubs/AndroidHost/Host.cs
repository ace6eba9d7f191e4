// Plays Android for the app: starts MainActivity, waits until the UI is idle, prints the screen and runs the commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using Android.Content;
using AndroidStandIn;
using Xamarin.Forms;

namespace AndroidHost
{
    public sealed partial class Host : IDisposable
    {
        sealed class CommandError : Exception { public CommandError(string m) : base(m) { } }

        readonly object gate = new object();
        readonly List<string> events = new List<string>();
        MelnoBex.Droid.MainActivity activity;
        string lastSignature;
        long lastExecuted;

        public bool Finished { get; private set; }

        public Host()
        {
            _ = HttpWatch.Instance;
            AndroidStandIn.Host.Print = Emit;
            UiThread.Unhandled = Crash;
            Xamarin.CommunityToolkit.Extensions.ToastExtensions.Shown += Toast;
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (p, a) => dialogs.Add(a));
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => dialogs.Add(a));
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.PromptArguments>(this, Page.PromptSignalName, (p, a) => dialogs.Add(a));
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.PromptArguments>(this, Page.PromptSignalName);
            Xamarin.CommunityToolkit.Extensions.ToastExtensions.Shown -= Toast;
            AndroidStandIn.Host.Print = Console.WriteLine;
        }

        void Toast(string text) => Emit("[toast " + text + "]");

        void Emit(string line) { lock (events) events.Add(line); }

        // An exception nobody caught: the runtime's crash hooks (MainActivity's) see it first, then the host goes on.
        void Crash(Exception e)
        {
            System.Runtime.ExceptionServices.ExceptionHandling.RaiseAppDomainUnhandledExceptionEvent(e);
            Emit("[unhandled] " + e.GetType().Name + ": " + e.Message);
        }

        // Launches MainActivity as Android does: an Intent with the given extras (key=value), OnCreate, then the app's start;
        // answers the first screen (timers not waited for: a splash shows).
        public string Start(params string[] extras)
        {
            lock (gate)
            {
                Ui(() =>
                {
                    var intent = new Intent("android.intent.action.MAIN");
                    foreach (var kv in extras.Select(x => x.Split('=', 2)).Where(x => x.Length == 2)) intent.PutExtra(kv[0], kv[1]);
                    Application.ClearCurrent();
                    activity = new MelnoBex.Droid.MainActivity { Intent = intent };
                    activity.PerformCreate(null);
                    Application.Current?.SendStart();
                    Sync(); // the first page appears at once, before any queued work (the splash's delay) replaces it
                });
                return Output(true, false);
            }
        }

        // Runs one command of DESIGN.md and answers what happened and the screen after it.
        public string Execute(string command)
        {
            lock (gate)
            {
                var parts = (command ?? "").Trim().Split(' ', 2);
                string verb = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
                var app = Application.Current;
                switch (verb)
                {
                    case "": break;
                    case "tap": Ui(() => Tap(Find(rest))); break;
                    case "type": { var (t, text) = SplitFirst(rest); Ui(() => Type(Find(t), text)); break; }
                    case "pick": { var (t, n) = SplitLast(rest); Ui(() => Pick(Find(t), n)); break; }
                    case "select": { var (t, n) = SplitLast(rest); Ui(() => Select(Find(t), Number(n))); break; }
                    case "toggle": Ui(() => Toggle(Find(rest))); break;
                    case "back": Ui(Back); break;
                    case "tab": Ui(() => Tab(rest)); break;
                    case "toolbar": Ui(() => Toolbar(rest)); break;
                    case "answer": Ui(() => Answer(rest)); break;
                    case "push": { var m = Message(rest); if (m != null) Worker(() => new FCMClient.ValdelorFirebaseMessagingService().PerformMessageReceived(m)); break; }
                    case "token": Worker(() => new FCMClient.ValdelorFirebaseMessagingService().PerformNewToken(rest)); break;
                    case "open-notification": Ui(() => OpenNotification(Number(rest))); break;
                    case "link": Ui(() => activity.PerformNewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(rest)))); break;
                    case "say": Ui(() => AndroidStandIn.Host.Say(rest)); break;
                    case "scan": Ui(() => Scan(rest)); break;
                    case "network": Ui(() => Xamarin.Essentials.Connectivity.SetNetworkAccess(rest == "off" ? Xamarin.Essentials.NetworkAccess.None : Xamarin.Essentials.NetworkAccess.Internet)); break;
                    case "install": Ui(() => AndroidStandIn.Host.InstalledPackages.Add(rest)); break;
                    case "sleep": Ui(() => app?.SendSleep()); break;
                    case "resume": Ui(() => app?.SendResume()); break;
                    case "quit": Ui(() => app?.SendSleep()); Finished = true; return Output(false);
                    default: Emit("? unknown command " + verb); break;
                }
                return Output(true);
            }
        }

        // The screen now (after the UI has settled).
        public string Screen() { lock (gate) return Output(true); }

        // Waits until the screen contains the text (the app moves on by itself, e.g. after a splash), or throws TimeoutException.
        public string WaitFor(string text, int timeoutMs = 30000)
        {
            var sw = Stopwatch.StartNew();
            var seen = new StringBuilder();
            while (true)
            {
                var output = Screen();
                int i = output.StartsWith("== ") ? 0 : output.IndexOf("\n== ") + 1;
                seen.Append(output[..i]);
                if (output.Contains(text)) return seen + output[i..];
                if (sw.ElapsedMilliseconds > timeoutMs) throw new TimeoutException("the screen never showed \"" + text + "\":\n" + seen + output[i..]);
                Thread.Sleep(50);
            }
        }

        // For the interactive loop: what changed by itself since the last print (page, dialogs, notifications, events), or "".
        public string Poll()
        {
            lock (gate)
            {
                if (Finished || Interlocked.Read(ref UiThread.Executed) == lastExecuted && events.Count == 0) return "";
                Settle();
                var screen = OnUi(Render) ?? "";
                lastExecuted = Interlocked.Read(ref UiThread.Executed);
                if (Signature(screen) == lastSignature && events.Count == 0) return "";
                return Output(true);
            }
        }

        string Output(bool withScreen, bool timers = true)
        {
            Settle(timers);
            var sb = new StringBuilder();
            lock (events) { foreach (var e in events) sb.AppendLine(e); events.Clear(); }
            if (withScreen)
            {
                var screen = OnUi(() => { var text = Render(); shown = entries; return text; }) ?? "";
                lastSignature = Signature(screen);
                sb.Append(screen);
            }
            lastExecuted = Interlocked.Read(ref UiThread.Executed);
            return sb.ToString();
        }

        static string Signature(string screen) => string.Join("\n", screen.Split('\n').Where(l => l.StartsWith("==") || l.StartsWith("alert") || l.StartsWith("action sheet") || l.StartsWith("prompt") || l.StartsWith("notification")));

        // The host's own work on the UI thread; what the app's code throws there is a crash like any other.
        T OnUi<T>(Func<T> f)
        {
            T result = default;
            UiThread.Send(() => { try { result = f(); } catch (Exception e) { Crash(e); } });
            return result;
        }

        void Ui(Action action) => UiThread.Post(() => { try { action(); } catch (CommandError e) { Emit("? " + e.Message); } });

        // Work Android does off the main thread (the messaging service).
        void Worker(Action action)
        {
            var t = new Thread(() => { try { action(); } catch (Exception e) { Crash(e); } });
            t.Start();
            t.Join();
        }

        // Settled: the UI queue is empty, no HTTP request is under way, no pool thread is working and no timer started since
        // the last settle is still pending (the app's short Task.Delay pauses; not slow StartTimer clocks; at most 2.5 s),
        // for a few checks running;
        // then the platform pass runs (appearing, web views, tab bar) and the wait repeats until that pass has nothing to do.
        void Settle(bool timers = true)
        {
            for (int round = 0; round < 100; round++)
            {
                WaitIdle(timers);
                if (!OnUi(Sync)) return;
            }
        }

        // What the process holds when the app is idle (others' blocked pool threads, long timers), so only the app's own
        // new work is waited for; a level that stays up longer than the wait allows becomes the new floor.
        static long timerBase = Timers, busyBase = Busy;

        static long Timers => Timer.ActiveCount - UiThread.SlowTimers;

        static long Busy
        {
            get
            {
                ThreadPool.GetAvailableThreads(out int free, out _);
                ThreadPool.GetMaxThreads(out int max, out _);
                return max - free - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0) + ThreadPool.PendingWorkItemCount;
            }
        }

        static void WaitIdle(bool timers)
        {
            var sw = Stopwatch.StartNew();
            long busySince = -1, busy = 0;
            for (int quiet = 0; quiet < 4 && sw.ElapsedMilliseconds < 60000; Thread.Sleep(5))
            {
                busy = Busy;
                bool waiting = UiThread.IsIdle && HttpWatch.InFlight == 0 && (!timers || Timers <= timerBase || sw.ElapsedMilliseconds > 2500);
                if (waiting && busy > busyBase && busySince < 0) busySince = sw.ElapsedMilliseconds;
                if (!waiting || busy <= busyBase) busySince = -1;
                quiet = waiting && (busy <= busyBase || sw.ElapsedMilliseconds - busySince > 2000) ? quiet + 1 : 0;
            }
            timerBase = Timers;
            busyBase = busySince >= 0 ? busy : Math.Min(busyBase, busy);
        }

        static (string, string) SplitFirst(string s)
        {
            if (s.StartsWith('"')) { int q = s.IndexOf('"', 1); if (q > 0) return (s[1..q], s[(q + 1)..].Trim()); }
            var p = s.Split(' ', 2);
            return (p[0], p.Length > 1 ? p[1] : "");
        }

        static (string, string) SplitLast(string s)
        {
            int i = s.LastIndexOf(' ');
            return i < 0 ? (s, "") : (s[..i].Trim().Trim('"'), s[(i + 1)..]);
        }

        static int Number(string s) => int.TryParse(s.TrimStart('#'), out var n) ? n : throw new CommandError("not a number: " + s);

        // An FCM message: a flat JSON object is its data; "from" is the sender.
        Firebase.Messaging.RemoteMessage Message(string json)
        {
            try
            {
                var data = JsonDocument.Parse(json).RootElement.EnumerateObject()
                    .ToDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
                data.Remove("from", out var from);
                return new Firebase.Messaging.RemoteMessage(data, from);
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException)
            {
                Emit("? push takes a JSON object: " + e.Message);
                return null;
            }
        }
    }
}
