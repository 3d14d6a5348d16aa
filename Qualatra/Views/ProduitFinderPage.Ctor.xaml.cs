/*
 * Constructs the product finder listing page by loading its compiled XAML markup.
 */
using Prism.Navigation;
using Qualatra.Controls;
using Qualatra.ViewModels;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitFinderPage : ListingBasePage
    {
		public ProduitFinderPage()
		{
			// Creates the elements declared in the page's XAML.
			InitializeComponent();
		}
	}
}
