/*
 * Code-behind for a compiled XAML content view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra.ViewModels;
namespace Qualatra.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AdvSynchPage : ContentView {
		public AdvSynchPage ()
		{
			// Builds the XAML-declared elements, which are unusable before this call.
			InitializeComponent ();
		}
	}
}
