// What Android's platform layer does for Xamarin.Forms here: pages appearing, dialogs, web views, and watching HTTP requests.
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public sealed partial class Host
    {
        readonly List<object> dialogs = new List<object>();
        readonly ConditionalWeakTable<WebView, Web> webs = new ConditionalWeakTable<WebView, Web>();
        readonly ConditionalWeakTable<ScrollView, object> scrolls = new ConditionalWeakTable<ScrollView, object>();
        readonly ConditionalWeakTable<Shell, ShellRenderer> shells = new ConditionalWeakTable<Shell, ShellRenderer>();
        List<Page> displayed = new List<Page>();

        // The pages on screen from the root down: the top modal page (else MainPage), then each container's current page;
        // under a popup the pages beneath stay on screen too.
        static List<Page> Chain(int skip = 0)
        {
            var list = new List<Page>();
            var app = Application.Current;
            if (app?.MainPage == null) return list;
            var modal = app.NavigationProxy.ModalStack;
            int i = modal.Count - 1 - skip;
            for (var p = i >= 0 ? modal[i] : i == -1 ? app.MainPage : null; p != null; )
            {
                list.Add(p);
                p = p switch { NavigationPage n => n.CurrentPage, Shell s => s.CurrentPage, FlyoutPage f => f.Detail, MultiPage<Page> m => m.CurrentPage, _ => null };
            }
            return list;
        }

        static List<Page> OnScreen()
        {
            var pages = Chain();
            for (int skip = 1; Chain(skip - 1).FirstOrDefault() is Rg.Plugins.Popup.Pages.PopupPage; skip++) pages.AddRange(Chain(skip));
            return pages;
        }

        // Renderers come and go with the page on top: the Shell's content page made, Disappearing/Appearing, the platform flag
        // (which releases pending alerts), the Shell's tab bar, a loading web view for each WebView, scrolls that end at once.
        // Answers whether it did anything.
        bool Sync()
        {
            bool did = false;
            foreach (var s in Chain().OfType<Shell>())
                if (s.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController c && c.Page == null) { c.GetOrCreateContent(); did = true; }
            var chain = OnScreen();
            var old = displayed;
            displayed = chain;
            // Android sends it before a modal lands; a container whose current page is now the modal must not pass it on
            foreach (var p in old.Where(p => !chain.Contains(p) && !(p is IPageContainer<Page> c && chain.Contains(c.CurrentPage))).Reverse()) { p.SendDisappearing(); did = true; }
            foreach (var p in chain.Where(p => !p.IsPlatformEnabled)) { p.IsPlatformEnabled = true; did = true; }
            foreach (var p in chain.Where(p => !old.Contains(p))) { p.SendAppearing(); did = true; }
            foreach (var s in chain.OfType<Shell>().Where(s => s.CurrentItem != null && TabBar(s)?.ShellItem != s.CurrentItem))
            {
                if (!shells.TryGetValue(s, out var r)) shells.Add(s, r = (ShellRenderer)Activator.CreateInstance(Registrar.Registered.GetHandlerTypeForObject(s) ?? typeof(ShellRenderer), activity));
                r.SetElement(s);
                did = true;
            }
            if (chain.Count > 0)
                foreach (var w in Descendants(Chain().Last()).OfType<WebView>().Where(w => !webs.TryGetValue(w, out _)).ToList()) { webs.Add(w, new Web(w)); did = true; }
            if (chain.Count > 0)
                foreach (var v in Descendants(Chain().Last()).OfType<ScrollView>().Where(v => !scrolls.TryGetValue(v, out _)).ToList())
                { scrolls.Add(v, null); ((IScrollViewController)v).ScrollToRequested += (o, e) => ((IScrollViewController)o).SendScrollFinished(); } // a scroll ends at once
            return did || !OnScreen().SequenceEqual(chain);
        }

        // The Shell's bottom tab bar as its (the app's) renderer built it.
        ShellItemRenderer TabBar(Shell s) => shells.TryGetValue(s, out var r) ? r.CurrentRenderer as ShellItemRenderer : null;

        static IEnumerable<Element> Descendants(Element e) => ((IElementController)e).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));

        string WebText(WebView w) => webs.TryGetValue(w, out var web) && (web.Url ?? web.Html) != null ? (web.Url + " " + Text(web.Html)).Trim() : null;

        // Android's WebView: a URL is fetched with a GET (its redirects followed one by one, each raising Navigating, the
        // last page Navigated); HTML is shown as it is; EvaluateJavaScriptAsync answers the page's outerHTML as JSON.
        sealed class Web : IWebViewDelegate
        {
            static readonly HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });
            readonly WebView view;
            public string Url, Html;

            public Web(WebView view)
            {
                this.view = view;
                view.PropertyChanged += (s, e) => { if (e.PropertyName == WebView.SourceProperty.PropertyName) view.Source?.Load(this); };
                ((IWebViewController)view).EvaluateJavaScriptRequested += script => Task.FromResult(System.Text.Json.JsonSerializer.Serialize(Html ?? ""));
                ((IWebViewController)view).ReloadRequested += (s, e) => view.Source?.Load(this);
                view.Source?.Load(this);
            }

            public void LoadHtml(string html, string baseUrl) { Html = html; Url = null; }

            public async void LoadUrl(string url)
            {
                IWebViewController c = view;
                for (int hop = 0; hop < 20; hop++)
                {
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, view.Source, url);
                    c.SendNavigating(navigating);
                    if (navigating.Cancel) return;
                    HttpResponseMessage response = null;
                    var uri = new Uri(url);
                    var cookies = Android.Webkit.CookieManager.Instance.Cookies;
                    if (uri.Scheme.StartsWith("http"))
                        try
                        {
                            var request = new HttpRequestMessage(HttpMethod.Get, uri);
                            var header = cookies.GetCookieHeader(uri);
                            if (header != "") request.Headers.Add("Cookie", header);
                            response = await browser.SendAsync(request);
                            foreach (var cookie in response.Headers.TryGetValues("Set-Cookie", out var set) ? set : Array.Empty<string>()) cookies.SetCookies(uri, cookie);
                        }
                        catch (HttpRequestException) { }
                    if (response == null)
                    {
                        c.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, view.Source, url, WebNavigationResult.Failure));
                        return;
                    }
                    if ((int)response.StatusCode / 100 == 3 && response.Headers.Location != null)
                    {
                        url = new Uri(uri, response.Headers.Location).ToString();
                        continue;
                    }
                    Html = await response.Content.ReadAsStringAsync();
                    Url = url;
                    c.CanGoBack = false;
                    c.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, view.Source, url, WebNavigationResult.Success));
                    return;
                }
            }
        }

        // Counts HttpClient requests under way in this process (System.Net.Http's own RequestStart/RequestStop events).
        sealed class HttpWatch : EventListener
        {
            public static int InFlight;
            public static readonly HttpWatch Instance = new HttpWatch();

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref InFlight);
                else if (e.EventName == "RequestStop") Interlocked.Decrement(ref InFlight);
            }
        }
    }
}
