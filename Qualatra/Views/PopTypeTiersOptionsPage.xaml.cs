/*
 * Popup page whose layout is defined in compiled XAML; the constructor only loads that markup.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopTypeTiersOptionsPage : PopupPage
    {
        public PopTypeTiersOptionsPage()
        {
            // Builds the XAML-declared elements, so it must run before any of them is used.
            InitializeComponent();
        }
    }
}
