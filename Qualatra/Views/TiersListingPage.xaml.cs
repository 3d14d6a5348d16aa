/*
 * Builds the page's XAML layout and, each time the page appears, points the SortItem control at
 * the view model's command for showing the sort page.
 */
using FFImageLoading.Forms;
using Qualatra.Controls;
using Qualatra.ViewModels;
using Xamarin.CommunityToolkit.Behaviors.Internals;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TiersListingPage : BasePage
    {


        public TiersListingPage()
        {
            InitializeComponent();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is TiersListingPageViewModel vm)
            {

                // Set again on every appearance; if BindingContext is not a
                // TiersListingPageViewModel, SortItem keeps whatever command it already had.
                SortItem.Command = vm.ShowSortPageCommand;
            }
        }
}
}
