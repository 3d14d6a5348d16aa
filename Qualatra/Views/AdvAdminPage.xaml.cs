/*
 * Code-behind for an embeddable XAML view; the constructor builds its declared controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdvAdminPage : ContentView {
		public AdvAdminPage() {
			InitializeComponent();
		}
	}
}
