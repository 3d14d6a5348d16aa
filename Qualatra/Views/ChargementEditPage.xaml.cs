/*
 * Sets up a list page for electronic wallet top-ups on top of a shared listing base page. It
 * supplies a fixed listing style, stores the last chosen style in app settings, and gives a
 * preferences key. SetTemplate swaps the collection view's item template for the style it
 * receives.
 */
using Prism.Navigation;
using Qualatra.Controls;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Helpers;
using Plugin.Permissions.Abstractions;
using Prism.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    /// <summary>
    /// vue listant les complements des portemonnaies electroniques
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChargementEditPage : ListingBasePage
    {
        public override Constants.StyleListing ListingStyles => Constants.StyleListing.ListingTransactionView;
        /// <summary>
        /// The last style is read from and written to AppSettings.PceListing, so the choice
        /// survives between visits.
        /// </summary>
        protected override int LastStyle { get => AppSettings.PceListing; set => AppSettings.PceListing = value; }

        public override string CtxtListing => Constants.PrefsPceViewStyle;

        public ChargementEditPage(IPrefsService prefsService,IAppSettings appSettings): base(appSettings,prefsService)
        {
            // ListingsView and the template resources used by SetTemplate are defined in the XAML
            // loaded here.
            InitializeComponent();
        }

        protected override void SetTemplate(Constants.StyleListing style)
        {
            switch (style)
            {
                // Any style other than ListingTransactionView falls back to
                // ChargementItemTemplate. Both branches build the same vertical layout with the
                // base ItemSpacing, so only the template differs.
                default:
                    ListingsView.ItemTemplate = (DataTemplate)Resources["ChargementItemTemplate"];
                    ListingsView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = ItemSpacing };
                    break;
                case Constants.StyleListing.ListingTransactionView:
                    ListingsView.ItemTemplate = (DataTemplate)Resources["ChargementEditTemplate"];
                    ListingsView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = ItemSpacing };
                    break;
            }
        }

    }
}
