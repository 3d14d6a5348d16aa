/*
 * Code-behind whose only work is loading this content view's compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdvIdentificationPage : ContentView
	{
		public AdvIdentificationPage()
		{
			InitializeComponent();
		}
	}
}
