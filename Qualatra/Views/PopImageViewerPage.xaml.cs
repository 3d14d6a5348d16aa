/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopImageViewerPage : ContentPage
    {
        public PopImageViewerPage()
        {
            // Builds the controls declared in the XAML; without this call the page stays blank.
            InitializeComponent();
        }
    }
}
