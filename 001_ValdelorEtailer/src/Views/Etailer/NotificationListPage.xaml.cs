/*
 * Page constructor that loads the compiled XAML layout, sets the back-button title shown on pages
 * pushed above this one, and sets a localized title.
 */
using Lottie.Forms;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationListPage : ContentPage
    {
        public NotificationListPage()
        {
            InitializeComponent();
             NavigationPage.SetBackButtonTitle(this, "");
             Title = Helpers.LocalizationHelper.GetString("Notifications");
        }
    }
}
