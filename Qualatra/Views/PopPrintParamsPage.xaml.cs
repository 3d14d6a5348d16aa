/*
 * Code-behind of the PopPrintParamsPage popup; the constructor only builds the controls its XAML
 * declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopPrintParamsPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopPrintParamsPage()
        {
            InitializeComponent();
        }
    }
}
