/*
 * Builds a XAML-compiled checkout page and clears its back-button title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckoutInvoiceAddressPage : ContentPage
	{
		public CheckoutInvoiceAddressPage()
		{
			InitializeComponent();
			// The empty title shows on the back button of pages pushed on top of this one.
			NavigationPage.SetBackButtonTitle(this, string.Empty);
		}
	}
}
