/*
 * A popup page whose layout is declared in XAML and compiled at build time.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopPVsPage : PopupPage
    {
        public PopPVsPage()
        {
            // Must run before anything else touches the page, because elements named in the XAML
            // stay null until it returns.
            InitializeComponent();
        }
    }
}
