// Stands in for Android.Views: View, ViewGroup, Window, the menu interfaces and LayoutInflater (which reads the app's layout XML).
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public Content.Res.Resources Resources => (Context ?? App.Application.Context).Resources;
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public Drawable Background { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public OS.IBinder WindowToken { get; internal set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetBackground(Drawable background) => Background = background;
        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = Resources.GetDrawable(resid);
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;
        /// <summary>
        /// A view with no id holds 0 here, not Android's NO_ID (-1), so a lookup of 0 matches the
        /// first view without an id.
        /// </summary>
        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        /// <summary>
        /// A child that already has a parent is added again here, where Android throws
        /// IllegalStateException.
        /// </summary>
        public virtual void AddView(View child) { child.LayoutParameters ??= new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); child.Parent = this; children.Add(child); }
        public virtual void RemoveView(View view) { if (view != null && children.Remove(view)) view.Parent = null; }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var c in children) if (c.FindViewTraversal(id) is View v) return v;
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(LayoutParams source) : base(source.Width, source.Height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public class Window : Java.Lang.Object
    {
        View decorView;
        public View DecorView => decorView ??= new Widget.FrameLayout(null) { WindowToken = new OS.Binder() };
        public Color StatusBarColor { get; private set; }
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem Add(string title);
    }

    // The inflater reads Resources/layout/<name>.xml, which the app ships beside its assembly.
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var res = context.Resources;
            var path = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "layout", res.GetResourceEntryName(resource) + ".xml");
            var view = Create(XDocument.Load(path).Root, res);
            // A null root with attachToRoot throws here, where Android just returns the inflated
            // view; Android also gives a non-attached view layout params from root, which this
            // stub skips.
            if (attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        View Create(XElement e, Content.Res.Resources res)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // Every tag but TextView and ImageView becomes a FrameLayout or a plain View here,
            // where Android builds the class the tag names.
            View view = e.Name.LocalName switch
            {
                "TextView" => new Widget.TextView(context),
                "ImageView" => new Widget.ImageView(context),
                _ when e.HasElements => new Widget.FrameLayout(context),
                _ => new View(context)
            };
            var id = (string)e.Attribute(android + "id");
            if (id != null) view.Id = res.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", context.PackageName);
            foreach (var child in e.Elements()) ((ViewGroup)view).AddView(Create(child, res));
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    // The soft keyboard: shown by the host when a text field takes focus, hidden by the app.
    public class InputMethodManager : Java.Lang.Object
    {
        bool forced;
        public bool IsAcceptingText { get; private set; }
        public static InputMethodManager FromContext(Context context) => (InputMethodManager)context.GetSystemService(Context.InputMethodService);
        public bool ShowSoftInput(View view, ShowFlags flags) { IsAcceptingText = true; forced = flags == ShowFlags.Forced; return true; }

        public bool HideSoftInputFromWindow(OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            // ImplicitOnly is not checked here, so a keyboard shown with Forced still hides on it,
            // which Android refuses.
            if (!IsAcceptingText || forced && flags == HideSoftInputFlags.NotAlways) return false;
            IsAcceptingText = false;
            return true;
        }
    }
}
