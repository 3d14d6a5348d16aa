/*
 * Configures a quick-add listing page on a shared listing base page. It names the style family and
 * context key, keeps the last chosen style in AppSettings.QaListing, and turns a style value into
 * an item template and layout on the collection view cp. On appearing it connects the sort item to
 * the view model's sort command.
 */
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Core;
using Qualatra.Controls;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Internals;
using Prism.Common;
using Qualatra.ViewModels;


namespace Qualatra.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class QuickAddPage : ListingBasePage
	{

		public override Constants.StyleListing ListingStyles => Constants.StyleListing.QuikAdd;

		protected override int LastStyle { 
			get => AppSettings.QaListing;
			set => AppSettings.QaListing = value;
		}

		public override string CtxtListing => Constants.PrefsQaViewStyle;



		public QuickAddPage(IPrefsService prefsService, IAppSettings appSettings) : base(appSettings, prefsService)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each resource key must exist in the page's Resources, or the indexer throws.
		/// </summary>
		protected override void SetTemplate(Constants.StyleListing style)
		{

            switch (style)
			{
				case Constants.StyleListing.List12:
					cp.ItemTemplate = (DataTemplate)Resources["ListingStyles1"];
					cp.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = ItemSpacing };
					break;
				// Card styles use a two-column grid with equal spacing both ways, while list
				// styles use one vertical column.
				case Constants.StyleListing.Card04:
					cp.ItemTemplate = (DataTemplate)Resources["ListingStyles7"];
					cp.ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical) { VerticalItemSpacing = ItemSpacing, HorizontalItemSpacing = ItemSpacing };
					break;
				case Constants.StyleListing.Card08:
					cp.ItemTemplate = (DataTemplate)Resources["ListingStyles3"];
                    cp.ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical) { VerticalItemSpacing = ItemSpacing, HorizontalItemSpacing = ItemSpacing };
                    break;
				// Any other style value falls back to ListingStyles2 in a single column.
				default:
					cp.ItemTemplate = (DataTemplate)Resources["ListingStyles2"];
                    cp.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = ItemSpacing };
                    break;
			}
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
			// If the binding context is not a QuickAddPageViewModel, SortItem keeps its existing
			// command.
			if (BindingContext is QuickAddPageViewModel vm)
                SortItem.Command = vm.ShowSortPageCommand;
        }
    }
}
