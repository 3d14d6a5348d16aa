
/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdvDbManagementPage : ContentView
    {
		public AdvDbManagementPage()
		{
			// Builds the XAML-defined layout; named elements are null until this runs.
			InitializeComponent();
		}
	}
}
