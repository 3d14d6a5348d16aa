/*
 * Product listing page that stores its chosen listing style in app settings and maps that style to
 * an item template and layout for the collection. When the page appears, it points the sort
 * toolbar item at the view model's sort command. SetTemplate picks the template and the layout in
 * two separate switches.
 */
using System.CodeDom.Compiler;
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
	public partial class ProduitsListingPage : ListingBasePage
	{
		/// <summary>
		/// The style is read from and written to AppSettings.ProduitListing rather than a field on
		/// the page.
		/// </summary>
		protected override int LastStyle
		{
			get
			{
				return AppSettings.ProduitListing;
			}
			set
			{
				AppSettings.ProduitListing = value;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// If the binding context is not a ProduitsListingPageViewModel, the method returns and
			// SortItem keeps whatever command it already had.
			if (!(((this).BindingContext as ProduitsListingPageViewModel) is ProduitsListingPageViewModel viewModel))
				return;
			SortItem.Command = viewModel.ShowSortPageCommand;
		}

		public override string CtxtListing => Constants.PrefsProdsViewStyle;

		public ProduitsListingPage(IPrefsService prefsService, IAppSettings appSettings) : base(appSettings, prefsService)
		{
			this.InitializeComponent();
		}

		public override Constants.StyleListing ListingStyles => Constants.StyleListing.ProduitListing;

		protected override void SetTemplate(Constants.StyleListing style)
		{
			switch (style)
			{
				case Constants.StyleListing.LigneList:
					cp.ItemTemplate = (DataTemplate)Resources["RowProduit"];
					break;

				case Constants.StyleListing.Cell2Column:
					cp.ItemTemplate = (DataTemplate)Resources["Cell2Produit"];
					break;

				case Constants.StyleListing.Cells2IconColumn:
					cp.ItemTemplate = (DataTemplate)Resources["Cell2ProduitIcon"];
					break;

				// Any style not listed above uses the two-column product cell template, the same
				// one Cell2Column uses.
				default:
					cp.ItemTemplate = (DataTemplate)Resources["Cell2Produit"];
					break;
			}

			// Both cell styles get a two-column vertical grid, so Cells2IconColumn pairs the icon
			// template with two columns. LigneList and every other style get a single vertical
			// list. Both layouts use ItemSpacing.
			switch (style)
			{
				case Constants.StyleListing.Cell2Column:
				case Constants.StyleListing.Cells2IconColumn:
					cp.ItemsLayout = new GridItemsLayout(
						2,
						ItemsLayoutOrientation.Vertical)
					{
						VerticalItemSpacing = ItemSpacing,
						HorizontalItemSpacing = ItemSpacing
					};
					break;

				default:
					cp.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
					{
						ItemSpacing = ItemSpacing
					};
					break;
			}
		}
	}
}
