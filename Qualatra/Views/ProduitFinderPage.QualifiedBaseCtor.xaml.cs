/*
 * Code-behind for a page that derives from ListingBasePage and compiles its XAML at build time.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitFinderPage : Qualatra.Controls.ListingBasePage
    {
        public ProduitFinderPage()
        {
            // Builds the page's XAML-declared elements.
            InitializeComponent();
        }
    }
}
