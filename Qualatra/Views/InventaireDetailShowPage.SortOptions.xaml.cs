/*
 * Builds two sort choices, date and name, each pairing a shown label with a view model sort key,
 * and passes them to the page setup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using Qualatra.ViewModels.Some;
using Xamarin.CommunityToolkit.UI.Views;
using Prism.Ioc;
using Qualatra.ViewModels;
using Qualatra.ViewModels.Some.Show;
using Qualatra.Controls;

using static Qualatra.ViewModels.BaseViewModel;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventaireDetailShowPage : ListingBasePage
    {
        public InventaireDetailShowPage()
		{
			// Each label is paired with a SortByItems value declared in
			// InventaireDetailShowViewModel.
			var args = new[] { 
				new ListingSortByItem("Date",InventaireDetailShowViewModel.SortByItems.Date), 
				new ListingSortByItem("Nom",InventaireDetailShowViewModel.SortByItems.Name), 
			};
			InitializeComponent_(args);
		}
	}
}
