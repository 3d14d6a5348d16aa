/*
 * Shows a two-tab page for editing a piece and remembers the last shown tab. It saves the current
 * tab's title to preferences when the page disappears and reads it back when the page appears.
 */
using Prism.Mvvm;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PieceEditPage : TabbedPage
    {
        readonly IPrefsService prefsService;

        public PieceEditPage(IPrefsService prefsService , IAppSettings appSettings)
        {
            this.prefsService = prefsService;
            InitializeComponent();
            // Add order matters, since OnAppearing picks Children[0] for the infos tab and
            // Children[1] otherwise.
            Children.Add(new PieceEditInfosPage());
            Children.Add(new PieceEditDetailsPage(prefsService, appSettings));

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A missing key defaults to the infos title and so selects the first tab; any other
            // stored title selects the second.
            if(prefsService.GetString(Constants.PrefsPieceActiveTab, Constants.PieceTabTitleInfos) == Constants.PieceTabTitleInfos)
            {
                CurrentPage = Children[0];
            }
            else
            {
                CurrentPage = Children[1];
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The saved value is compared with Constants.PieceTabTitleInfos, so restoring relies
            // on the infos child's Title equalling that constant.
            prefsService.SetString(Constants.PrefsPieceActiveTab, CurrentPage.Title);
        }
    }
}
