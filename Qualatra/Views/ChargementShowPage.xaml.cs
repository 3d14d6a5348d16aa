/*
 * Shows a list page whose collection view cp switches between two item templates depending on the
 * chosen listing style. The row style is the default, and the last style used is read from and
 * written to AppSettings.PceListing. SetTemplate applies a style by swapping the template and
 * layout.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using XamEffects;
using Xamarin.Essentials;
using Qualatra.Controls;
using Qualatra.Core.Services;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using FFImageLoading;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChargementShowPage : ListingBasePage
    {
        public override Constants.StyleListing ListingStyles => Constants.StyleListing.Row;
        protected override int LastStyle
        {
            get => AppSettings.PceListing;
            set => AppSettings.PceListing = value;
        }

        public override string CtxtListing => Constants.PrefsPceViewStyle;

        public ChargementShowPage(IPrefsService prefsService, IAppSettings appSettings)
            :base(appSettings, prefsService)
        {
            // InitializeComponent creates cp and the XAML Resources that SetTemplate reads.
            InitializeComponent();
        }

        protected override void SetTemplate(Constants.StyleListing style)
        {
            // Every style other than Row falls to the default branch and gets the "Large"
            // template. Both branches build the same vertical layout, so only the template key
            // differs.
            switch (style)
            {
                default:
                    // The cast throws if the XAML lacks a DataTemplate under this key.
                    cp.ItemTemplate = (DataTemplate)Resources["Large"];
                    cp.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                    {
                        ItemSpacing = ItemSpacing
                    };
                    break;

                case Constants.StyleListing.Row:
                    cp.ItemTemplate = (DataTemplate)Resources["Small"];
                    cp.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                    {
                        ItemSpacing = ItemSpacing
                    };
                    break;
            }
        }
    }
}
