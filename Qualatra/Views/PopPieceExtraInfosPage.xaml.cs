/*
 * Code-behind of the PopPieceExtraInfosPage popup; the constructor only builds the controls its
 * XAML declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopPieceExtraInfosPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopPieceExtraInfosPage()
        {
            InitializeComponent();
        }
    }
}
