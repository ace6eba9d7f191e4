// The host's screen: the page on top as text, one numbered line per visible element, and the targets commands name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public sealed partial class Host
    {
        sealed class Target { public object Item; public Element El; public string Name, Text, Alt; public int N; }
        sealed class Item { public Element List; public int Index; public object Data, Group; public Element View; }

        List<Target> shown = new List<Target>(), entries = new List<Target>();
        readonly Dictionary<Element, Item> itemOf = new Dictionary<Element, Item>();
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> realized = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        int lineNo;

        string Render()
        {
            var sb = new StringBuilder();
            entries = new List<Target>();
            itemOf.Clear();
            lineNo = 0;
            var chain = Chain();
            if (chain.Count == 0) return "== (no page)\n";
            var top = chain[chain.Count - 1];
            sb.Append("== ").Append(top.GetType().Name).Append(string.IsNullOrEmpty(top.Title) ? "" : " \"" + top.Title + "\"").AppendLine(top.IsBusy ? " (busy)" : "");
            foreach (var p in chain)
            {
                if (p is Shell s && s.CurrentItem != null)
                {
                    var bar = TabBar(s)?.BottomView.GetChildAt(0) as Android.Views.ViewGroup;
                    var tabs = s.CurrentItem.Items.Select((x, i) => !x.IsVisible ? null : (x == s.CurrentItem.CurrentItem ? "*" : "")
                        + (bar?.GetChildAt(i) is Android.Views.View v ? string.Join(" ", Texts(v).Where(t => !string.IsNullOrEmpty(t))) : x.Title)).Where(t => t != null).ToList();
                    if (tabs.Count > 1 && Shell.GetTabBarIsVisible(top)) sb.AppendLine("tabs: " + string.Join(" | ", tabs));
                    var contents = s.CurrentItem.CurrentItem?.Items;
                    if (contents?.Count > 1) sb.AppendLine("top tabs: " + string.Join(" | ", contents.Select(x => (x == s.CurrentItem.CurrentItem.CurrentItem ? "*" : "") + x.Title)));
                }
                if (p is TabbedPage tp) sb.AppendLine("tabs: " + string.Join(" | ", tp.Children.Select(x => (x == tp.CurrentPage ? "*" : "") + x.Title)));
            }
            var titleView = Shell.GetTitleView(top) ?? NavigationPage.GetTitleView(top);
            if (titleView != null) Walk(titleView, "", sb, null, null);
            // Every child of the page is printed, however far Android would need to scroll to show
            // it. There is no viewport here, so text below the fold appears in the dump and can be
            // named by commands.
            foreach (var child in Children(top)) Walk(child, "", sb, null, null);
            var tools = chain.SelectMany(p => p.ToolbarItems).Select(x => x.Text ?? Source(x.IconImageSource)).ToList();
            if (tools.Count > 0) sb.AppendLine("toolbar: " + string.Join(" | ", tools));
            foreach (var d in dialogs)
                sb.AppendLine(One(d switch
                {
                    AlertArguments a => $"alert \"{a.Title}\": {a.Message} [{a.Accept}] [{a.Cancel}]".Replace(" []", ""),
                    ActionSheetArguments s => $"action sheet \"{s.Title}\": " + string.Join(" ", s.Buttons.Append(s.Destruction).Append(s.Cancel).Where(b => b != null).Select(b => "[" + b + "]")),
                    PromptArguments p => $"prompt \"{p.Title}\": {p.Message} ({p.Placeholder}) [{p.Accept}] [{p.Cancel}]",
                    _ => "",
                }));
            int n = 0;
            // Posted notifications are printed under the page, although on Android they appear in
            // the notification shade rather than inside the app's window.
            lock (AndroidStandIn.Host.Posted)
                foreach (var x in AndroidStandIn.Host.Posted) sb.AppendLine(One($"notification {++n}: {x.Title}: {x.Text}"));
            return sb.ToString();
        }

        // The texts a native view shows (a tab of the bottom bar: its title, then badge views the app's renderer added).
        static IEnumerable<string> Texts(Android.Views.View v) => v switch
        {
            Android.Widget.TextView t => new[] { t.Text },
            BottomNavigationItemView b => new[] { b.ItemData.TitleFormatted?.ToString() }.Concat(Kids(b)),
            Android.Views.ViewGroup g => Kids(g),
            _ => Enumerable.Empty<string>(),
        };

        static IEnumerable<string> Kids(Android.Views.ViewGroup g) => Enumerable.Range(0, g.ChildCount).SelectMany(i => Texts(g.GetChildAt(i)));

        static string One(string text) => Regex.Replace(text, "\\s*[\\r\\n]+\\s*", " / ");

        static IEnumerable<Element> Children(Element e) => ((IElementController)e).LogicalChildren.Where(c => c is View).ToList();

        static bool IsList(Element e) => e is ListView || e is ItemsView || e is Layout<View> l && BindableLayout.GetItemsSource(l) != null;

        // Prints the element (texts == null) or, inside a list item, adds its text to the item's line.
        void Walk(Element e, string indent, StringBuilder sb, List<string> texts, List<Element> nested)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            if (IsList(e))
            {
                if (texts != null) nested.Add(e);
                else List(e, indent, sb);
                return;
            }
            var (kind, text) = Describe(e);
            if (kind != null)
            {
                var t = Add(e, null, text, e is InputView iv ? iv.Placeholder : null);
                if (texts == null) Line(sb, t, indent + kind + (e.StyleId == null ? "" : " " + e.StyleId) + (text == null ? "" : ": " + text));
                else if (!string.IsNullOrEmpty(text)) texts.Add(text);
            }
            foreach (var c in Children(e)) Walk(c, indent, sb, texts, nested);
            if (e is SwipeView sw) // Android shows a swipe's items once swiped; here they are listed and take a tap
                foreach (var x in new[] { sw.LeftItems, sw.RightItems, sw.TopItems, sw.BottomItems }.Where(i => i != null).SelectMany(i => i).OfType<SwipeItem>()) Walk(x, indent, sb, texts, nested);
        }

        void List(Element e, string indent, StringBuilder sb)
        {
            var items = Items(e);
            Line(sb, Add(e, null, null, null), indent + e.GetType().Name + (e.StyleId == null ? "" : " " + e.StyleId) + ": " + items.Count + " items");
            if ((e as ListView)?.HeaderElement is View lh) Walk(lh, indent + "  ", sb, null, null);
            if ((e as StructuredItemsView)?.Header is View h) Walk(h, indent + "  ", sb, null, null);
            object group = null;
            foreach (var it in items)
            {
                if (it.Group != group && (group = it.Group) != null && (e as GroupableItemsView)?.GroupHeaderTemplate?.CreateContent() is View gh)
                {
                    var ht = new List<string>();
                    gh.BindingContext = group;
                    Walk(gh, "", null, ht, new List<Element>());
                    sb.AppendLine(indent + "  [" + string.Join(" · ", ht) + "]");
                }
                var texts = new List<string>();
                var nested = new List<Element>();
                if (it.View is TextCell tc) texts.AddRange(new[] { tc.Text, tc.Detail }.Where(x => !string.IsNullOrEmpty(x)));
                else if (it.View is ViewCell vc) Walk(vc.View, "", null, texts, nested);
                else Walk(it.View, "", null, texts, nested);
                Line(sb, Add(it.View, it, string.Join(" · ", texts), null), indent + "  " + (it.Index + 1) + ". " + string.Join(" · ", texts));
                foreach (var x in nested) List(x, indent + "    ", sb);
            }
            if (items.Count == 0 && e is ItemsView iv && iv.EmptyView != null)
            {
                if (iv.EmptyView is View ev) Walk(ev, indent + "  ", sb, null, null);
                else sb.AppendLine(indent + "  (" + iv.EmptyView + ")");
            }
            if ((e as ListView)?.FooterElement is View lf) Walk(lf, indent + "  ", sb, null, null);
            if ((e as StructuredItemsView)?.Footer is View f) Walk(f, indent + "  ", sb, null, null);
        }

        // The items of a list as Android shows them: ListView's cells, CollectionView/CarouselView's realized templates, a bindable layout's children.
        List<Item> Items(Element e)
        {
            var r = new List<Item>();
            // Each cell in TemplatedItems becomes a numbered row, including rows that Android's
            // ListView would have scrolled out of sight.
            if (e is ListView lv)
                foreach (var cell in ((ITemplatedItemsView<Cell>)lv).TemplatedItems) r.Add(new Item { List = lv, Index = r.Count, View = cell, Data = cell.BindingContext });
            else if (e is ItemsView iv)
            {
                // Each non-null item in ItemsSource gets a view made from its template, and that
                // view is kept until the item leaves the source. Android's CollectionView and
                // CarouselView realize views only for items in sight and recycle them.
                var map = realized.GetOrCreateValue(iv);
                var keep = new HashSet<object>();
                var grouped = (iv as GroupableItemsView)?.IsGrouped == true;
                foreach (var d in iv.ItemsSource ?? Array.Empty<object>())
                    foreach (var x in grouped && d is IEnumerable g ? g.Cast<object>() : new[] { d })
                    {
                        if (x == null) continue;
                        keep.Add(x);
                        if (!map.TryGetValue(x, out var view))
                        {
                            var template = iv.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(x, iv) : iv.ItemTemplate;
                            var content = template?.CreateContent();
                            view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = x.ToString() };
                            view.BindingContext = x;
                            iv.AddLogicalChild(view);
                            map[x] = view;
                        }
                        r.Add(new Item { List = iv, Index = r.Count, View = view, Data = x, Group = grouped ? d : null });
                    }
                foreach (var gone in map.Keys.Where(k => !keep.Contains(k)).ToList()) { iv.RemoveLogicalChild(map[gone]); map.Remove(gone); }
            }
            else if (e is Layout<View> l)
                foreach (var c in l.Children) r.Add(new Item { List = l, Index = r.Count, View = c, Data = c.BindingContext });
            foreach (var it in r) itemOf[it.View] = it;
            return r;
        }

        Target Add(Element e, Item item, string text, string alt)
        {
            var t = new Target { El = e, Item = item, Name = e.StyleId, Text = text, Alt = alt };
            entries.Add(t);
            return t;
        }

        void Line(StringBuilder sb, Target t, string text)
        {
            t.N = ++lineNo;
            sb.Append('#').Append(t.N).Append(' ').AppendLine(One(text));
        }

        (string, string) Describe(Element e) => e switch
        {
            Label l => ("Label", l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text),
            Button b => ("Button", b.Text ?? Source(b.ImageSource)),
            SwipeItem s => ("SwipeItem", s.Text),
            ImageButton b => ("ImageButton", Source(b.Source)),
            SearchBar s => ("SearchBar", Input(s.Text, s.Placeholder, false)),
            Entry t => ("Entry", Input(t.Text, t.Placeholder, t.IsPassword)),
            Editor t => ("Editor", Input(t.Text, t.Placeholder, false)),
            Switch s => ("Switch", s.IsToggled ? "on" : "off"),
            CheckBox c => ("CheckBox", c.IsChecked ? "on" : "off"),
            RadioButton r => ("RadioButton", r.Content + (r.IsChecked ? " on" : " off")),
            Picker p => ("Picker", (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(" + p.Title + ")") + " [" + string.Join(" | ", p.Items.Select((x, i) => i + 1 + " " + x)) + "]"),
            DatePicker d => ("DatePicker", d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
            TimePicker t => ("TimePicker", t.Time.ToString(@"hh\:mm")),
            Image i => ("Image", Source(i.Source)),
            WebView w => ("WebView", WebText(w)),
            ActivityIndicator a => a.IsRunning ? ("ActivityIndicator", "running") : default,
            ProgressBar p => ("ProgressBar", p.Progress.ToString(CultureInfo.InvariantCulture)),
            Slider s => ("Slider", s.Value.ToString(CultureInfo.InvariantCulture)),
            Stepper s => ("Stepper", s.Value.ToString(CultureInfo.InvariantCulture)),
            Lottie.Forms.AnimationView a => ("Animation", a.Animation + (a.IsPlaying ? " playing" : "")),
            XFPINView.PINView p => ("PINView", p.IsPassword ? new string('•', p.PINValue?.Length ?? 0) : p.PINValue),
            Xamarin.Forms.Maps.Map m => ("Map", string.Join(" | ", m.Pins.Select(x => string.Format(CultureInfo.InvariantCulture, "{0} {1} ({2}, {3})", x.Label, x.Address, x.Position.Latitude, x.Position.Longitude)))),
            ZXing.Net.Mobile.Forms.ZXingScannerView z => ("Scanner", z.IsScanning ? "scanning" : "off"),
            Xamarin.CommunityToolkit.UI.Views.MediaElement m => ("MediaElement", m.Source?.Uri + (m.IsPlaying ? " playing" : "")),
            BoxView or Layout or Xamarin.Forms.Shapes.Shape => default,
            View v when !Children(v).Any() => (v.GetType().Name, Prop(v, "Text") ?? Prop(v, "Source")),
            _ => default,
        };

        static string Prop(object o, string name)
        {
            var value = o.GetType().GetProperty(name)?.GetValue(o);
            return value is ImageSource s ? Source(s) : value?.ToString();
        }

        static string Input(string text, string placeholder, bool password) =>
            "\"" + (password ? new string('•', text?.Length ?? 0) : text) + "\"" + (string.IsNullOrEmpty(placeholder) ? "" : " (" + placeholder + ")");

        static string Source(ImageSource s) => s switch
        {
            null => null,
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource f => f.Glyph,
            _ => s.GetType().Name,
        };

        static string Text(string html)
        {
            var text = Regex.Replace(Regex.Replace(html ?? "", "<(script|style)[^>]*>.*?</\\1>|<[^>]*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "\\s+", " ").Trim();
            return System.Net.WebUtility.HtmlDecode(text.Length > 300 ? text[..300] + "…" : text);
        }

        // A command's target: #n from the last print (#n/T: T inside it), else an x:Name, a text, a placeholder, a part of a text or name.
        Target Find(string target)
        {
            target = target.Trim().Trim('"');
            Render();
            IEnumerable<Target> pool = entries;
            var m = Regex.Match(target, @"^#(\d+)(?:/(.+))?$");
            if (m.Success)
            {
                var t = shown.FirstOrDefault(x => x.N == int.Parse(m.Groups[1].Value)) ?? throw new CommandError("no " + target);
                if (!m.Groups[2].Success) return t;
                target = m.Groups[2].Value;
                pool = entries.Where(x => x.El != t.El && Under(x.El, t.El));
            }
            var list = pool.ToList();
            return list.FirstOrDefault(x => Eq(x.Name, target)) ?? list.FirstOrDefault(x => Eq(x.Text, target) || Eq(x.Alt, target))
                ?? list.FirstOrDefault(x => x.Text?.Contains(target, StringComparison.OrdinalIgnoreCase) == true)
                ?? list.FirstOrDefault(x => x.Name?.Contains(target, StringComparison.OrdinalIgnoreCase) == true)
                ?? throw new CommandError("nothing on the screen is called " + target);
        }

        static bool Under(Element e, Element ancestor)
        {
            for (; e != null; e = e.Parent) if (e == ancestor) return true;
            return false;
        }
    }
}
