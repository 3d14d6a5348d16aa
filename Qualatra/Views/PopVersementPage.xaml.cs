/*
 * Code-behind of the PopVersementPage popup; the constructor only builds the controls its XAML
 * declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopVersementPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopVersementPage()
        {
            InitializeComponent();
        }
    }
}
