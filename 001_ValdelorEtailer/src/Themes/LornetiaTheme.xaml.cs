/*
 * A XAML-compiled resource dictionary whose constructor loads the resources declared in its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Themes {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LornetiaTheme : ResourceDictionary {
		public LornetiaTheme() {
			InitializeComponent ();
		}
	}
}
