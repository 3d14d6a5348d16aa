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
  public partial class InventaireDetailShowPage : ListingBasePage
  {
    /// <summary>
    /// Stored in app settings under InvListing, so the chosen layout outlives this page instance.
    /// </summary>
    protected override int LastStyle
    {
      get => AppSettings.InvListing;
      set => AppSettings.InvListing = value;
    }

    public override Constants.StyleListing ListingStyles => Constants.StyleListing.invent;

    public override string CtxtListing => Constants.PrefsInvViewStyle;

    public InventaireDetailShowPage(IPrefsService prefsService, IAppSettings appSettings)
      : base(appSettings, prefsService)
    {
      // Assigns itemsCollection and Resources, which SetTemplate reads; calling SetTemplate before
      // this would fail on null.
      this.InitializeComponent();
    }

    protected override void SetTemplate(Constants.StyleListing style)
    {
      // Only box2 and collectedBox give a two-column grid. Every other style, including unknown
      // values, falls back to the single-column list template.
      switch (style)
      {
        case Constants.StyleListing.box2:
          this.itemsCollection.ItemTemplate = (DataTemplate) this.Resources["cvTemplateSecondList"];
          this.itemsCollection.ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
          {
            // Both grid axes use the same spacing as the linear layouts, so switching layout keeps
            // the item gaps even.
            VerticalItemSpacing = this.ItemSpacing,
            HorizontalItemSpacing = this.ItemSpacing
          };
          break;
        case Constants.StyleListing.list2:
          this.itemsCollection.ItemTemplate = (DataTemplate) this.Resources["cvTemplateBoxListSmall"];
          this.itemsCollection.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
          {
            ItemSpacing = this.ItemSpacing
          };
          break;
        case Constants.StyleListing.collectedBox:
          this.itemsCollection.ItemTemplate = (DataTemplate) this.Resources["cvTemplateChecklist"];
          this.itemsCollection.ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
          {
            VerticalItemSpacing = this.ItemSpacing,
            HorizontalItemSpacing = this.ItemSpacing
          };
          break;
        default:
          this.itemsCollection.ItemTemplate = (DataTemplate) this.Resources["cvTemplateList"];
          this.itemsCollection.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
          {
            ItemSpacing = this.ItemSpacing
          };
          break;
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      // The sort item is wired only when the context is this view model. Any other context leaves
      // its previous command in place.
      if (!(this.BindingContext is InventaireDetailPageViewModel context))
        return;
      this.SortItem.Command = context.ShowSortPageCommand;
    }
  }
}
