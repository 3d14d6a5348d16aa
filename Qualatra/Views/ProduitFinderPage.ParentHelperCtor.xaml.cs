/*
 * Builds the product finder page and gives its view model a ParentPageHelper created around this
 * page instance.
 */
using Qualatra.Controls;
using Qualatra.ViewModels;
using Qualatra.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Transformations;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitFinderPage : ListingBasePage
    {
        public ProduitFinderPage()
        {
            // Runs first because the next line expects BindingContext to already be a
            // ProduitFinderViewModel, and it throws if that value is null or another type.
            InitializeComponent();
            ((ProduitFinderViewModel)BindingContext).ParentPageHelper = new ParentPageHelper(this);
        }
    }
}
