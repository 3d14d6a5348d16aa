using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    /// <summary>Printing tab of AdvSettingsPage; binds the hosting page's AdvSettingsPageViewModel.</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvPrintingPage : ContentView
    {
        public AdvPrintingPage()
        {
            InitializeComponent();
        }
    }
}
