/*
 * Code-behind for a popup page whose layout comes from its build-time-compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopTypeTransactionPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopTypeTransactionPage()
        {
            // Creates the controls declared in XAML, so it must run before they are used.
            InitializeComponent();
        }
    }
}
