/*
 * Code-behind of the PopInventaireImportParamsPage popup; the constructor only builds the controls
 * its XAML declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopInventaireImportParamsPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopInventaireImportParamsPage()
        {
            InitializeComponent();
        }
    }
}
