/*
 * Popup page whose layout is defined in XAML that is compiled at build time.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Qualatra.Infrastructure.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SortPage : PopupPage
	{
		public SortPage ()
		{
			// Without this call, the XAML content never loads and the popup stays empty.
			InitializeComponent ();
		}
	}
}
