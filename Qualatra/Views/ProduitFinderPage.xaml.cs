/*
 * Product listing page whose items can be shown in one of three card styles. The last chosen style
 * is stored in app settings. SetTemplate applies a style by swapping the collection view's item
 * template, taken from page resources, and its layout.
 */
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitFinderPage : Qualatra.Controls.ListingBasePage
    {
        /// <summary>
        /// The style lives in AppSettings.FdrListing instead of a page field, so the choice
        /// outlasts this page instance.
        /// </summary>
        protected override int LastStyle { get => AppSettings.FdrListing; set => AppSettings.FdrListing = value; }

        public override string CtxtListing => Constants.PrefsProdFdrViewStyle;

        public ProduitFinderPage(IPrefsService prefsService, IAppSettings appSettings) : base(appSettings, prefsService)
        {
            // Must run before SetTemplate, because it creates produitsView and the XAML resources
            // that SetTemplate looks up.
            InitializeComponent();
        }

        /// <summary>
        /// The enum values are combined as flags; this page offers three of them.
        /// </summary>
        public override Constants.StyleListing ListingStyles => Constants.StyleListing.LinearCardRounded | Constants.StyleListing.LinearCard | Constants.StyleListing.GridCard;

        protected override void SetTemplate(Constants.StyleListing style)
        {
            switch (style)
            {
                case Constants.StyleListing.LinearCard:
                    produitsView.ItemTemplate = (Xamarin.Forms.DataTemplate)Resources["MinLinearTemplate"];
                    produitsView.ItemsLayout = new Xamarin.Forms.LinearItemsLayout(Xamarin.Forms.ItemsLayoutOrientation.Vertical) { ItemSpacing = ItemSpacing };
                    break;
                case Constants.StyleListing.LinearCardRounded:
                    produitsView.ItemTemplate = (Xamarin.Forms.DataTemplate)Resources["CardLinearTemplate"];
                    produitsView.ItemsLayout = new Xamarin.Forms.LinearItemsLayout(Xamarin.Forms.ItemsLayoutOrientation.Vertical) { ItemSpacing = ItemSpacing };
                    break;
                case Constants.StyleListing.GridCard:
                    produitsView.ItemTemplate = (Xamarin.Forms.DataTemplate)Resources["MinGridTemplate"];
                    // Two columns, with the same spacing between rows and between columns.
                    produitsView.ItemsLayout = new Xamarin.Forms.GridItemsLayout(2, Xamarin.Forms.ItemsLayoutOrientation.Vertical)
                    { VerticalItemSpacing = ItemSpacing, HorizontalItemSpacing = ItemSpacing };
                    break;
                // Any other value, such as a combined or unset style, falls back to the LinearCard
                // look.
                default:
                    produitsView.ItemTemplate = (Xamarin.Forms.DataTemplate)Resources["MinLinearTemplate"];
                    produitsView.ItemsLayout = new Xamarin.Forms.LinearItemsLayout(Xamarin.Forms.ItemsLayoutOrientation.Vertical) { ItemSpacing = ItemSpacing };
                    break;
            }

        }
    }
}
