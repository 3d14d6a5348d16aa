/*
 * Gives the base photo page this page's own preference key and a display-style flag held in the
 * shared app settings, so the edit page keeps a photo display choice separate from other pages.
 */
using Qualatra.Controls;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitEditPage : PhotoBasePage
    {
        public override string CtxtListing => Constants.PrefsProdEditDisplayPhoto;
        /// <summary>
        /// Both accessors go straight to the settings object with no local copy, so the page always
        /// reflects the current stored flag.
        /// </summary>
        protected override bool LastStyle
        {
            get { return AppSettings.ProdEditDisplayPhoto; }
            set { AppSettings.ProdEditDisplayPhoto = value; }
        }

        public ProduitEditPage(IAppSettings appSettings, IPrefsService prefsService)
            :base(appSettings, prefsService)
        {
            InitializeComponent();
        }
    }
}
