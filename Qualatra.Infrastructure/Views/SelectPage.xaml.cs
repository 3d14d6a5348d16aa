/*
 * Code-behind for a popup page whose layout is declared in XAML and compiled ahead of time.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Infrastructure.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPage : PopupPage
    {
        public SelectPage()
        {
            // Creates the controls declared in the XAML, so any code using them must come after
            // this call.
            InitializeComponent();
        }
    }
}
