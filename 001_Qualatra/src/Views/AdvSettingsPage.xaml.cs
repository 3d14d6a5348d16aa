using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvSettingsPage : ContentPage
    {
        readonly IPrefsService _prefsService;

        public AdvSettingsPage(IPrefsService prefsService)
        {
            _prefsService = prefsService;
            InitializeComponent();
            // Restores the last tab after InitializeComponent has created TabViewContainer;
            // defaults to the first tab (0) when nothing is stored.
            TabViewContainer.SelectedIndex = _prefsService.GetInt(Constants.PrefsLastTabName, 0);
        }

        void TabViewContainer_SelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            // Persists every tab change so the page reopens on it.
            _prefsService.SetInt(Constants.PrefsLastTabName, e.NewPosition);
        }
    }
}
