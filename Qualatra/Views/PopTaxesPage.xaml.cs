/*
 * Code-behind for an Rg.Plugins.Popup popup page whose content comes from its compiled XAML
 * markup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopTaxesPage : PopupPage
    {
        public PopTaxesPage()
        {
            // Creates the popup's XAML controls; touch named elements only after this call.
            InitializeComponent();
        }
    }
}
