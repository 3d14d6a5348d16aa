/*
 * A product-information page that ties its photo display state to the ProdInfosDisplayPhoto
 * setting on AppSettings, passing its services to the PhotoBasePage base.
 */
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra.Controls;

namespace Qualatra.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitInfosPage : PhotoBasePage
    {
        public override string CtxtListing => Constants.PrefsProdInfosDisplayPhoto;

        /// <summary>
        /// There is no backing field, so each read and write goes straight to
        /// AppSettings.ProdInfosDisplayPhoto.
        /// </summary>
        protected override bool LastStyle
        {
            get => AppSettings.ProdInfosDisplayPhoto;
            set => AppSettings.ProdInfosDisplayPhoto = value;
        }

        public ProduitInfosPage (IAppSettings appSettings, IPrefsService prefsService) : base(appSettings, prefsService)
        {
            // This loads the compiled XAML, so the page's controls exist only after this call.
            InitializeComponent();
        }
    }
}
