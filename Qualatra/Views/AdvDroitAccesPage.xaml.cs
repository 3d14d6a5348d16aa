using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    /// <summary>Access-rights tab of AdvSettingsPage; binds the hosting page's AdvSettingsPageViewModel.</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvDroitAccesPage : ContentView
    {
        public AdvDroitAccesPage()
        {
            InitializeComponent();
        }
    }
}
