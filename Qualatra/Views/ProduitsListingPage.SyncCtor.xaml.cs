/*
 * Loads the compiled XAML, then passes the page's binding context and the Produit entity list
 * value to the inherited SyncCollectionView.
 */
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitsListingPage : Qualatra.Controls.ListingBasePage
    {
        public ProduitsListingPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent so it reads whatever binding context the XAML
            // assigned; the cast throws if that context is another type.
            SyncCollectionView((ProduitListViewModel)BindingContext, Qualatra.Core.Enums.EntityList.Produit);
        }
    }
}
