/*
 * Code-behind of the PopDispoPage popup; the constructor only builds the controls its XAML
 * declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopDispoPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopDispoPage()
        {
            InitializeComponent();
        }
    }
}
