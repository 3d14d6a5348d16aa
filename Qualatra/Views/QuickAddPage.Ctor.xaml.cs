/*
 * Builds this ListingBasePage from its XAML markup, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Qualatra.Controls;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickAddPage : ListingBasePage
    {
        public QuickAddPage ()
        {
            // Named XAML elements are usable only after this call.
            InitializeComponent ();
        }
    }
}
