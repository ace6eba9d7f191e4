// Stands in for Xamarin.Forms.Platform.Android's renderer base classes, ExportRendererAttribute and the colour/resource/image helpers the head's code calls.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }
        public TElement Element { get; private set; }
        protected bool AutoPackage { get; set; } = true;

        // What the platform does when a renderer is given its element.
        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer() : this(global::Android.App.Application.Context) { }
        protected ViewRenderer(Context context) : base(context) { }
        public TNativeView Control { get; private set; }
        protected virtual TNativeView CreateNativeControl() => null;

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            AddView(control);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null && CreateNativeControl() is TNativeView control) SetNativeControl(control);
        }
    }

    public class FormsEditText : global::Android.Widget.EditText { public FormsEditText(Context context) : base(context) { } }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, global::Android.Widget.SearchView>
    {
        public SearchBarRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.SearchView CreateNativeControl() => new global::Android.Widget.SearchView(Context);
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button(Context);
    }

    public class CellRenderer
    {
        // What a ListView does for each row: the cell's view, kept up with the cell's properties.
        public AView GetCell(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            var view = GetCellCore(item, convertView, parent, context);
            item.PropertyChanged += OnCellPropertyChanged;
            return view;
        }

        protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context) => convertView ?? new AView(context);
        protected virtual void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class ViewCellRenderer : CellRenderer
    {
        /// <summary>
        /// Returns convertView or an empty FrameLayout and never renders the ViewCell's View,
        /// unlike Xamarin.Forms, which builds a container holding that View's renderer.
        /// </summary>
        protected override AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context) => convertView ?? new global::Android.Widget.FrameLayout(context);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) => global::Android.Graphics.Color.Argb((int)(self.A * 255), (int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255));
    }

    public static class ResourceManager
    {
        /// <summary>
        /// An unknown name gives id 0, so Resources.GetDrawable throws here, where Xamarin.Forms
        /// logs a warning and returns null.
        /// </summary>
        public static Drawable GetDrawable(this Resources resource, string name) => resource.GetDrawable(resource.GetIdentifier(name, "drawable", global::Android.App.Application.Context.PackageName));
    }

    // Loads a UriImageSource over HTTP (or a file or stream source) into a Bitmap.
    public sealed class ImageLoaderSourceHandler
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Unlike the Xamarin.Forms handler, which loads only a UriImageSource and gives null when
        /// the download fails, this one also reads file and stream sources and lets HttpClient
        /// errors, such as a 404, throw.
        /// </summary>
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            byte[] data = imagesource switch
            {
                UriImageSource u => await http.GetByteArrayAsync(u.Uri, cancelationToken).ConfigureAwait(false),
                FileImageSource f => File.Exists(f.File) ? await File.ReadAllBytesAsync(f.File, cancelationToken).ConfigureAwait(false) : null,
                StreamImageSource s => await ReadAsync(s, cancelationToken).ConfigureAwait(false),
                _ => null
            };
            return data == null ? null : BitmapFactory.DecodeByteArray(data, 0, data.Length);
        }

        static async Task<byte[]> ReadAsync(StreamImageSource source, CancellationToken token)
        {
            using var stream = await source.Stream(token).ConfigureAwait(false);
            using var memory = new MemoryStream();
            await stream.CopyToAsync(memory, token).ConfigureAwait(false);
            return memory.ToArray();
        }
    }
}
