/*
 * Code-behind of the PopQteOptionPage popup; the constructor only builds the controls its XAML
 * declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopQteOptionPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopQteOptionPage()
        {
            InitializeComponent();
        }
    }
}
