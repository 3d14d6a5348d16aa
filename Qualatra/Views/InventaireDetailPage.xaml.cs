/*
 * Inventory detail page that shows its items in a collection whose template and layout switch
 * among four looks chosen by a style value. The chosen style is kept in AppSettings.InvListing,
 * and the page reports which looks it offers through ListingStyles. When the page appears, it
 * hooks the sort toolbar item to the view model's sort command.
 */
using Qualatra.Controls;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventaireDetailPage : ListingBasePage
    {
        public InventaireDetailPage(IPrefsService prefsService, IAppSettings appSettings) : base(appSettings,
            prefsService)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Combined flag value of the three alternative looks; the plain look is reached only
        /// through the default branch of SetTemplate.
        /// </summary>
        public override Constants.StyleListing ListingStyles => Constants.StyleListing.Grid
                                                                | Constants.StyleListing.Clean
                                                                | Constants.StyleListing.GridClean;

        protected override void SetTemplate(Constants.StyleListing style)
        {
            // Cases match exact enum values only, so a combined flag or any unlisted value falls
            // to the default single-column template.
            switch (style)
            {
                case Constants.StyleListing.Grid:
                    ListView.ItemTemplate = (DataTemplate)Resources["TrankLayoutGrid"];
                    // Two columns, with ItemSpacing used for both row and column gaps so the grid
                    // looks keep the same spacing as the list looks.
                    ListView.ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
                    {
                        VerticalItemSpacing = ItemSpacing,
                        HorizontalItemSpacing = ItemSpacing
                    };
                    break;
                case Constants.StyleListing.Clean:
                    ListView.ItemTemplate = (DataTemplate)Resources["TrankLayoutClean"];
                    ListView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                    {
                        ItemSpacing = ItemSpacing
                    };
                    break;
                case Constants.StyleListing.GridClean:
                    ListView.ItemTemplate = (DataTemplate)Resources["TrankLayoutGridClean"];
                    ListView.ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
                    {
                        VerticalItemSpacing = ItemSpacing,
                        HorizontalItemSpacing = ItemSpacing
                    };
                    break;

                default:
                    ListView.ItemTemplate = (DataTemplate)Resources["TrankLayout"];
                    ListView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                    {
                        ItemSpacing = ItemSpacing
                    };
                    break;
            }
        }

        public override string CtxtListing => Constants.PrefsInvViewStyle;

        /// <summary>
        /// The style is read and written as an int in AppSettings.InvListing rather than held in a
        /// page field.
        /// </summary>
        protected override int LastStyle
        {
            get => AppSettings.InvListing;
            set => AppSettings.InvListing = value;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance; if the binding context is not this view model, the sort
            // item keeps whatever command it already had.
            if (BindingContext is InventaireDetailPageViewModel viewModel)
            {
                SortItem.Command = viewModel.ShowSortPageCommand;
            }
        }
    }
}
