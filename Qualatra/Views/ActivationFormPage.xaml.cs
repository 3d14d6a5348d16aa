/*
 * Code-behind for a XAML-defined page; the constructor builds its declared controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivationFormPage : ContentPage {
		public ActivationFormPage() {
			InitializeComponent();
		}
	}
}
