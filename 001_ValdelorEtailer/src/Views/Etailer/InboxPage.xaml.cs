/*
 * Builds the inbox page from its compiled XAML and sets an empty back-button title, so no text
 * label appears with the back arrow.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InboxPage : ContentPage
    {
        public InboxPage()
        {
            this.InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
