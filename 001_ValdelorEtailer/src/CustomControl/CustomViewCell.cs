using Xamarin.Forms;

namespace Valdelor.Etailer.CustomControl
{

    public class CustomViewCell : ViewCell
    {
        /// <summary>
        /// onclick catch on the items in the list which has selected item background is dedicated to hold defualt cells selected item color.
        /// </summary>
        public static readonly BindableProperty SelectedItemBackgroundColorProperty = BindableProperty.Create("SelectedItemBackgroundColor", typeof(Color), typeof(CustomViewCell), null);

        public Color SelectedItemBackgroundColor
        {
            get { return (Color)GetValue(SelectedItemBackgroundColorProperty); }
            set { SetValue(SelectedItemBackgroundColorProperty, value); }
        }

    }
}
