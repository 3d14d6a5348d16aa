/*
 * Presents a Xamarin.Forms listing page whose collection view, cpc, switches item templates by
 * listing style. The page supplies the base page's default style (ManagePieceEd), a last-style
 * value stored in AppSettings.PceListing, and a preferences key; SetTemplate maps a style to a
 * template and layout.
 */
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PieceEditDetailsPage : Qualatra.Controls.ListingBasePage
    {
        readonly IPrefsService prefs;

        public override Constants.StyleListing ListingStyles => Constants.StyleListing.ManagePieceEd;
        /// <summary>
        /// The selected style is read from and written to AppSettings.PceListing.
        /// </summary>
        protected override int LastStyle { get => AppSettings.PceListing; set => AppSettings.PceListing = value; }
        public override string CtxtListing => Constants.PrefsPceViewStyle;


        public PieceEditDetailsPage(IPrefsService prefsService, IAppSettings appSettings) : base(appSettings, prefsService)
        {
            prefs = prefsService;
            InitializeComponent();
        }

        protected override void SetTemplate(Constants.StyleListing style)
        {
            switch (style)
            {
                case Constants.StyleListing.ManagePieceEd:
                    {
                        // The indexer throws if the resource key is missing, and the cast throws
                        // if the entry is not a DataTemplate.
                        cpc.ItemTemplate = (Xamarin.Forms.DataTemplate)Resources["ManagePcEd"];
                        cpc.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = ItemSpacing };
                        break;
                    }
                // Any style other than ManagePieceEd gets the detailed-piece template; both
                // branches build a new vertical layout using the inherited ItemSpacing.
                default:
                    {
                        cpc.ItemTemplate = (Xamarin.Forms.DataTemplate)Resources["ManageDetailledPiece"];
                        cpc.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = ItemSpacing };
                        break;
                    }
            }
        }


    }
}
