/*
 * A page that shows items in one of two templates, chosen by a listing style. It keeps the last
 * chosen style in app settings. SetTemplate gives the collection view "cp" its item template and a
 * vertical layout spaced by ItemSpacing.
 */
using Prism.Ioc;
using Qualatra.Controls;
using Qualatra.Core;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;

using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PieceShowPage : ListingBasePage
    {
        public override StyleListing ListingStyles => StyleListing.Min; 
        protected override int LastStyle 
        { 
            // The getter and setter go straight to the PceListing setting, so the stored style is
            // the one in app settings.
            get => AppSettings.PceListing; 
            set => AppSettings.PceListing = value; 
        }
        public override string CtxtListing => PrefsPceViewStyle;

        public PieceShowPage(IPrefsService prefsService, IAppSettings appSettings)
            : base(appSettings, prefsService) { InitializeComponent(); }
        protected override void SetTemplate(StyleListing style)
        {
            switch (style)
            {
                case StyleListing.Min:
                    // Min takes minTemplate, sets its own vertical layout and returns early, so it
                    // skips the layout step at the end.
                    cp.ItemTemplate = (DataTemplate)Resources["minTemplate"];
                    cp.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                        { ItemSpacing = ItemSpacing };
                    return;
                default:
                    // Any style other than Min falls here to bigTemplate, then gets the same
                    // vertical layout below.
                    cp.ItemTemplate = (DataTemplate)Resources["bigTemplate"];
                    break;
            }
            cp.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                { ItemSpacing = ItemSpacing };
        }
    }
}
