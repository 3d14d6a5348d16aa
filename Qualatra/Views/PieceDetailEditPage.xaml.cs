/*
 * Edit page built on the shared photo page; its LastStyle value is read from and written to
 * AppSettings.PceDetDisplayPhoto.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Qualatra.Core;
using Qualatra.Core.Services;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PieceDetailEditPage : Controls.PhotoBasePage
    {
        public override string CtxtListing => Core.Helpers.Constants.PrefsPceDetDisplayPhoto;
        protected override bool LastStyle
        {
            get => AppSettings.PceDetDisplayPhoto;
            set => AppSettings.PceDetDisplayPhoto = value;
        }

        public PieceDetailEditPage(IAppSettings appSettings, IPrefsService prefsService) : base(appSettings, prefsService)
        {
            // Loads the compiled XAML layout after the base constructor has received both
            // services.
            InitializeComponent();
        }
    }
}
