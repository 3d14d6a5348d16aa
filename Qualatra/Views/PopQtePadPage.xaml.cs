/*
 * Code-behind of the PopQtePadPage popup; the constructor only builds the controls its XAML
 * declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopQtePadPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopQtePadPage()
        {
            InitializeComponent();
        }
    }
}
