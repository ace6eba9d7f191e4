// The host's touch: what a finger (and the back key, tabs, toolbar, dialogs) does on Android, through Xamarin.Forms' own API.
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public sealed partial class Host
    {
        // A tap lands on the element and goes up to the first one that takes it, as Android's touch dispatch does.
        void Tap(Target t)
        {
            if (t.El is SwipeItem si) { ((ISwipeItem)si).OnInvoked(); return; }
            for (Element e = t.El; e != null && !(e is Page); e = e.Parent)
            {
                if (e is Cell && itemOf.TryGetValue(e, out var item) && TapItem(item)) return;
                if (!(e is View v)) continue;
                var taps = v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Count == 0 && v is Label l && l.FormattedText != null)
                    taps = l.FormattedText.Spans.SelectMany(s => s.GestureRecognizers.OfType<TapGestureRecognizer>()).Take(1).ToList();
                bool takes = taps.Count > 0 || v is Button || v is ImageButton || v is CheckBox || v is Switch || v is RadioButton || v is InputView;
                // A disabled control answers with a command error here, where Android silently
                // drops the touch.
                if (takes && !v.IsEnabled) throw new CommandError(Describe(v).Item1 + " " + (v.StyleId ?? t.Text) + " is disabled");
                switch (v)
                {
                    case IButtonController b when v is Button || v is ImageButton: b.SendPressed(); b.SendReleased(); b.SendClicked(); return;
                    case CheckBox c: c.IsChecked = !c.IsChecked; return;
                    case Switch s: s.IsToggled = !s.IsToggled; return;
                    case RadioButton r: r.IsChecked = true; return;
                    case InputView i: Focus(i, true); return;
                }
                if (taps.Count > 0) { foreach (var g in taps) g.SendTapped(v); return; }
                if (itemOf.TryGetValue(e, out item) && TapItem(item)) return;
            }
            // A whole list item that takes no tap itself: the finger lands on its content, the first view inside that takes one
            var inner = t.Item is Item it && it.View == t.El ? Descendants(t.El).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) : null;
            if (inner != null) { Tap(new Target { El = inner, Text = t.Text }); return; }
            // An untaken tap ends in a command error here, where Android would simply ignore it.
            throw new CommandError("nothing takes a tap at " + t.Text);
        }

        // A list's own answer to a tap on an item: ListView's row tap, CollectionView's selection.
        bool TapItem(Item it)
        {
            switch (it.List)
            {
                case ListView lv: lv.NotifyRowTapped(it.Index, (Cell)it.View); return true;
                case SelectableItemsView sv when sv.SelectionMode == SelectionMode.Single: sv.SelectedItem = it.Data; return true;
                case SelectableItemsView sv when sv.SelectionMode == SelectionMode.Multiple:
                    if (!sv.SelectedItems.Remove(it.Data)) sv.SelectedItems.Add(it.Data);
                    return true;
                default: return false;
            }
        }

        static void Focus(VisualElement v, bool on) => ((IElementController)v).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, on);

        // Typing: focus, the text (cut to MaxLength as Android's filter does), the keyboard's done key, focus leaves.
        void Type(Target t, string text)
        {
            if (t.El is XFPINView.PINView pin) { pin.PINValue = text; return; }
            if (!(t.El is InputView i) || i.IsReadOnly || !i.IsEnabled) throw new CommandError(t.Text + " takes no typing");
            Focus(i, true);
            i.Text = i.MaxLength >= 0 && text.Length > i.MaxLength ? text[..i.MaxLength] : text;
            if (i is Entry en) ((IEntryController)en).SendCompleted();
            if (i is SearchBar sb) ((ISearchBarController)sb).OnSearchButtonPressed();
            Focus(i, false);
            if (i is Editor ed) ((IEditorController)ed).SendCompleted();
        }

        void Pick(Target t, string value)
        {
            switch (t.El)
            {
                case Picker p:
                    int n = int.TryParse(value, out var k) ? k - 1 : p.Items.IndexOf(value);
                    if (n < 0 || n >= p.Items.Count) throw new CommandError("no item " + value);
                    p.SelectedIndex = n;
                    break;
                case DatePicker d: d.Date = DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : throw new CommandError("not a date: " + value); break;
                case TimePicker tp: tp.Time = TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var time) ? time : throw new CommandError("not a time: " + value); break;
                default: throw new CommandError(t.Text + " is not a picker");
            }
        }

        void Select(Target t, int n)
        {
            var items = Items(t.El);
            if (n < 1 || n > items.Count) throw new CommandError("no item " + n);
            if (t.El is Xamarin.Forms.CarouselView cv)
            {
                // A swipe moves the carousel and the platform reports the scroll.
                cv.Position = n - 1;
                cv.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = n - 1, CenterItemIndex = n - 1, LastVisibleItemIndex = n - 1 });
            }
            else if (!TapItem(items[n - 1])) Tap(new Target { El = items[n - 1].View, Text = "item " + n });
        }

        void Toggle(Target t)
        {
            if (t.El is Switch || t.El is CheckBox || t.El is RadioButton) Tap(t);
            else throw new CommandError(t.Text + " does not toggle");
        }

        // The back key: an open dialog is cancelled; else the page on top (modal first) handles it; else the app goes to the
        // background (Android 12+ keeps the root activity).
        void Back()
        {
            if (dialogs.Count > 0) { Close(null); return; }
            var app = Application.Current;
            var stack = app.NavigationProxy.ModalStack;
            if (!(stack.Count > 0 ? stack[stack.Count - 1] : app.MainPage).SendBackButtonPressed())
            {
                AndroidStandIn.Host.Print("[background]");
                app.SendSleep();
            }
        }

        void Tab(string title)
        {
            foreach (var p in Chain())
            {
                if (p is Shell s)
                {
                    var sec = s.CurrentItem?.Items.FirstOrDefault(x => Eq(x.Title, title));
                    if (sec != null && TabBar(s) is ShellItemRenderer bar) { bar.PerformTabTap(s.CurrentItem.Items.IndexOf(sec)); return; }
                    if (sec != null) { ((IShellItemController)s.CurrentItem).ProposeSection(sec, true); return; }
                    var content = s.CurrentItem?.CurrentItem?.Items.FirstOrDefault(x => Eq(x.Title, title));
                    if (content != null) { s.CurrentItem.CurrentItem.CurrentItem = content; return; }
                    var item = s.Items.FirstOrDefault(x => Eq(x.Title, title));
                    if (item != null) { ((IShellController)s).OnFlyoutItemSelected(item); return; }
                }
                if (p is TabbedPage tp && tp.Children.FirstOrDefault(x => Eq(x.Title, title)) is Page child) { tp.CurrentPage = child; return; }
            }
            throw new CommandError("no tab " + title);
        }

        void Toolbar(string text)
        {
            var item = Chain().SelectMany(p => p.ToolbarItems).FirstOrDefault(x => Eq(x.Text, text) || Eq(x.StyleId, text) || Eq(Source(x.IconImageSource), text))
                ?? throw new CommandError("no toolbar item " + text);
            if (!item.IsEnabled) throw new CommandError("toolbar item " + text + " is disabled");
            ((IMenuItemController)item).Activate();
        }

        // A button of the open dialog, or the text entered into an open prompt.
        void Answer(string text)
        {
            if (dialogs.Count == 0) throw new CommandError("no dialog is open");
            var d = dialogs[dialogs.Count - 1];
            if (d is AlertArguments a && !Eq(a.Accept, text) && !Eq(a.Cancel, text)) throw new CommandError("the alert has no button " + text);
            if (d is ActionSheetArguments s && !s.Buttons.Append(s.Cancel).Append(s.Destruction).Any(b => Eq(b, text))) throw new CommandError("the action sheet has no button " + text);
            Close(text);
        }

        void Close(string text)
        {
            var d = dialogs[dialogs.Count - 1];
            dialogs.RemoveAt(dialogs.Count - 1);
            switch (d)
            {
                case AlertArguments a: a.SetResult(text != null && Eq(a.Accept, text)); break;
                case ActionSheetArguments s: s.SetResult(text == null ? null : s.Buttons.Append(s.Cancel).Append(s.Destruction).First(b => Eq(b, text))); break;
                case PromptArguments p: p.SetResult(text == null || Eq(p.Cancel, text) ? null : p.MaxLength >= 0 && text.Length > p.MaxLength ? text[..p.MaxLength] : text); break;
            }
        }

        // Tapping a posted notification delivers its content Intent to the running activity.
        void OpenNotification(int n)
        {
            var posted = AndroidStandIn.Host.Posted;
            Android.App.Notification notification;
            lock (posted)
            {
                if (n < 1 || n > posted.Count) throw new CommandError("no notification " + n);
                notification = posted[n - 1];
                if (notification.AutoCancel) posted.RemoveAt(n - 1);
            }
            activity.PerformNewIntent(notification.ContentIntent?.Intent ?? throw new CommandError("notification " + n + " opens nothing"));
        }

        // What the camera reads goes to the scanner view on the screen.
        void Scan(string code)
        {
            Render();
            var scanner = entries.Select(x => x.El).OfType<ZXing.Net.Mobile.Forms.ZXingScannerView>().FirstOrDefault() ?? throw new CommandError("no scanner is on the screen");
            var format = !code.All(char.IsDigit) ? ZXing.BarcodeFormat.QR_CODE : code.Length == 8 ? ZXing.BarcodeFormat.EAN_8 : code.Length == 12 ? ZXing.BarcodeFormat.UPC_A : ZXing.BarcodeFormat.EAN_13;
            if (!scanner.ScanResult(new ZXing.Result(code, null, null, format))) throw new CommandError("the scanner does not take " + code);
        }

        static bool Eq(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
