/*
 * Page for editing an inventory detail line that reuses PhotoBasePage, pointing its listing
 * context and style flag at the inventory-detail photo-display preference.
 */
using Qualatra.Controls;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventaireDetailLineEditPage : PhotoBasePage
    {
        public override string CtxtListing { get => Constants.PrefsInvDetDisplayPhoto; }
        /// <summary>
        /// Reads and writes AppSettings.InvDetDisplayPhoto directly, so style changes made through
        /// the base class go straight to that setting.
        /// </summary>
        protected override bool LastStyle { get { return AppSettings.InvDetDisplayPhoto; } set { AppSettings.InvDetDisplayPhoto = value; } }

        public InventaireDetailLineEditPage(IAppSettings appSettings, IPrefsService prefsService) : base(appSettings, prefsService)
        {
            InitializeComponent();
        }


    }
}
