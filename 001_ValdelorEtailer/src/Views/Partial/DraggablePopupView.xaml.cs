/*
 * Shows a popup with a title, description, two labelled buttons and an optional icon, then reports
 * which button was pressed through MessagingCenter under "DraggablePopupSelection" before popping
 * itself.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DraggablePopupView : PopupPage
    {
        public DraggablePopupView (string title, string description, string button1Text, string button2Text, string icon = "")
        {
            InitializeComponent ();
            lblTitle.Text = title;
            lblDescription.Text = description;
            Button1.Text = button1Text;
            Button2.Text = button2Text;

            // A null or empty icon hides the image; otherwise the string becomes its source.
            if (string.IsNullOrEmpty(icon))
            {
                this.imgIcon.IsVisible = false;
                return;
            }
            this.imgIcon.Source = icon; 
        }

        /// <summary>
        /// Closing by tap sends no selection message, so subscribers hear nothing.
        /// </summary>
        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private async void Button1_Clicked(object sender, EventArgs e)
        {
            // Button1 reports false; subscribers must use ContentPage as the sender type to
            // receive it.
            MessagingCenter.Send<ContentPage, bool>(this, "DraggablePopupSelection", false);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private async void Button2_Clicked(object sender, EventArgs e)
        {
            // Button2 reports true.
            MessagingCenter.Send<ContentPage, bool>(this, "DraggablePopupSelection", true);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
    }
}
