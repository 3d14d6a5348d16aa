/*
 * Code-behind of the PopTypeChargementPage popup; the constructor only builds the controls its
 * XAML declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopTypeChargementPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopTypeChargementPage()
        {
            InitializeComponent();
        }
    }
}
