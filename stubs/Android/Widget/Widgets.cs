// Stands in for Android.Widget: the widgets the renderers and layouts use.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public bool AllCaps { get; private set; }
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }

    public class Button : TextView { public Button(Context context) : base(context) { SetAllCaps(true); } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public Drawable Drawable { get; private set; }
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
    }

    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }

    // A SearchView holds its query field on the framework's search_plate.
    public class SearchView : LinearLayout
    {
        /// <summary>
        /// Here the text field itself carries search_plate's id, where in Android that id marks the
        /// layout holding the field.
        /// </summary>
        public SearchView(Context context) : base(context) { AddView(new EditText(context) { Id = Content.Res.Resources.SearchPlateId }); }
    }
}
