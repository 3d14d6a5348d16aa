/*
 * Declares the products listing page as a compiled XAML page whose constructor passes the string
 * "ProduitsListingPage" to the ListingBasePage constructor.
 */
using ChangeTracking;
using Prism.Navigation;
using Qualatra.Common;
using Qualatra.Controls;
using Qualatra.Core.Enums;
using Qualatra.Extensions;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitsListingPage : ListingBasePage
    {
        /// <summary>
        /// The compiler does not tie this literal to the class name, so renaming the class leaves
        /// the string unchanged.
        /// </summary>
        public ProduitsListingPage()  : base("ProduitsListingPage")
        {
        }
    }
}
