/*
 * Content view whose constructor only builds its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdvPreferencesPage : ContentView
	{
		public AdvPreferencesPage()
		{
			// Creates the controls declared in the paired XAML.
			InitializeComponent();
		}
	}
}
