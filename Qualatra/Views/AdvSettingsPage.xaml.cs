/*
 * Restores this settings page's last selected tab from the shared app settings when the page is
 * built, and writes each new tab selection back into those settings.
 */
using Qualatra.Core;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvSettingsPage : ContentPage
    {
        readonly IAppSettings _appSettings;

        public AdvSettingsPage(IAppSettings appSettings)
        {
            _appSettings = appSettings;
            InitializeComponent();
            // This must come after InitializeComponent, which creates TabViewContainer from the
            // XAML.
            TabViewContainer.SelectedIndex = _appSettings.LastTabName;
        }

        void TabViewContainer_SelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            // Kept in the settings, which the view model saves when the page closes.
            _appSettings.LastTabName = e.NewPosition;
        }
    }
}
