/*
 * Shows the view model's bound Items list in a page laid out entirely in code. InitializeComponent
 * builds a four-row grid and registers the item templates in the page resources. SetTemplate then
 * maps a listing style to one of those templates and to a one- or two-column layout. The chosen
 * style is kept in app settings through LastStyle. OnAppearing hooks the sort menu item to the
 * view model's command.
 */
using Prism.Mvvm;
using Qualatra.Controls;
using Qualatra.Core;
using Qualatra.Core.Converters;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class InventaireDetailShowPage : ListingBasePage
  {
    private ListingBasePage listingPage;
    /// <summary>
    /// The collection view in the third row, assigned in InitializeComponent. SetTemplate replaces
    /// its template and layout each time it runs.
    /// </summary>
    private CollectionView itemsCollection;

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
          this.itemsCollection.ItemTemplate = (DataTemplate) this.Resources["cvTemplateBoxList"];
          // Two columns with vertical scrolling place items row by row: 5 items fill 3 rows, and
          // the last row holds a single item.
          this.itemsCollection.ItemsLayout = (IItemsLayout) new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
          {
            // Both grid axes use the same spacing as the linear layouts, so switching layout keeps
            // the item gaps even.
            VerticalItemSpacing = this.ItemSpacing,
            HorizontalItemSpacing = this.ItemSpacing
          };
          break;
        // Uses the same box template as box2 but in a single column, so the two styles differ only
        // in layout.
        case Constants.StyleListing.list2:
          this.itemsCollection.ItemTemplate = (DataTemplate) this.Resources["cvTemplateBoxList"];
          this.itemsCollection.ItemsLayout = (IItemsLayout) new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
          {
            ItemSpacing = this.ItemSpacing
          };
          break;
        case Constants.StyleListing.collectedBox:
          // The checklist template also appears in two columns. Its column count and spacing match
          // box2.
          this.itemsCollection.ItemTemplate = (DataTemplate) this.Resources["cvTemplateChecklist"];
          this.itemsCollection.ItemsLayout = (IItemsLayout) new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
          {
            VerticalItemSpacing = this.ItemSpacing,
            HorizontalItemSpacing = this.ItemSpacing
          };
          break;
        default:
          this.itemsCollection.ItemTemplate = (DataTemplate) this.Resources["cvTemplateList"];
          this.itemsCollection.ItemsLayout = (IItemsLayout) new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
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
      ((MenuItem) this.SortItem).Command = context.ShowSortPageCommand;
    }

    /// <summary>
    /// Builds four rows: a header, the filter summary, the items (star height, filling the
    /// remaining space), and a counter.
    /// </summary>
    private void InitializeComponent()
    {
      ResourceDictionary resourceDictionary = new ResourceDictionary();
      CollectionView collectionView = new CollectionView();

      INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
      NameScope.SetNameScope(this, nameScope);
      nameScope.RegisterName("this", this);
      if (this.StyleId == null)
        this.StyleId = "this";
      nameScope.RegisterName("cp", collectionView);
      if (collectionView.StyleId == null)
        collectionView.StyleId = "cp";
      this.listingPage = this;
      this.itemsCollection = collectionView;
      this.Resources = resourceDictionary;

      resourceDictionary.Add("boolToColor", new BoolToValueConverter<Color>
      {
        FalseValue = (Color) Application.Current.Resources["rBlue"],
        TrueValue = (Color) Application.Current.Resources["rWhite"]
      });
      resourceDictionary.Add("boolToInvective", new BoolToValueConverter<string>
      {
        FalseValue = Constants.siRevoke,
        TrueValue = Constants.siCancel
      });

      e listLoader = new e { u = this };
      DataTemplate listTemplate = new DataTemplate(listLoader.v);
      listLoader.t = new object[] { listTemplate, resourceDictionary, this };
      resourceDictionary.Add("cvTemplateList", listTemplate);

      f boxListLoader = new f { u = this };
      DataTemplate boxListTemplate = new DataTemplate(boxListLoader.v);
      boxListLoader.t = new object[] { boxListTemplate, resourceDictionary, this };
      resourceDictionary.Add("cvTemplateBoxList", boxListTemplate);

      g checklistLoader = new g { u = this };
      DataTemplate checklistTemplate = new DataTemplate(checklistLoader.v);
      checklistLoader.t = new object[] { checklistTemplate, resourceDictionary, this };
      resourceDictionary.Add("cvTemplateChecklist", checklistTemplate);

      bap checklistListLoader = new bap { u = this };
      DataTemplate checklistListTemplate = new DataTemplate(checklistListLoader.v);
      checklistListLoader.t = new object[] { checklistListTemplate, resourceDictionary, this };
      resourceDictionary.Add("cvTemplateChecklistList", checklistListTemplate);

      this.SetBinding(Page.TitleProperty, nameof (Title));
      this.SetValue(ViewModelLocator.AutowireViewModelProperty, (bool?) true);

      Frame frame = new Frame
      {
        Margin = new Thickness(0.0, 0.0, 0.0, 10.0),
        Padding = new Thickness(3.0),
        CornerRadius = 10f
      };
      Grid.SetRow(frame, 0);
      frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color) Application.Current.Resources["rBlue"], (Color) Application.Current.Resources["rWhite"]);

      TopInfosBarFilters topInfosBarFilters = new TopInfosBarFilters();
      Grid.SetColumn(topInfosBarFilters, 1);
      topInfosBarFilters.SetBinding(TopInfosBarFilters.IsFilterAppliedProperty, "IsFilterApplied");
      topInfosBarFilters.SetBinding(TopInfosBarFilters.ShowFiltersCommandProperty, "ShowFiltersCommand");

      frame.Content = new Grid
      {
        ColumnDefinitions =
        {
          new ColumnDefinition { Width = new GridLength(15.0, GridUnitType.Star) },
          new ColumnDefinition { Width = new GridLength(85.0, GridUnitType.Star) }
        },
        Children =
        {
          new Label { Text = "" },
          topInfosBarFilters
        }
      };

      FilterSummaryView filterSummaryView = new FilterSummaryView();
      Grid.SetRow(filterSummaryView, 1);
      filterSummaryView.SetBinding(FilterSummaryView.SummaryProperty, "Summary");

      Grid.SetRow(collectionView, 2);
      collectionView.SetBinding(ItemsView.ItemsSourceProperty, "Items");

      CounterView counterView = new CounterView();
      Grid.SetRow(counterView, 3);

      this.Content = new Grid
      {
        RowDefinitions =
        {
          new RowDefinition { Height = GridLength.Auto },
          new RowDefinition { Height = GridLength.Auto },
          new RowDefinition { Height = GridLength.Star },
          new RowDefinition { Height = GridLength.Auto }
        },
        Children =
        {
          frame,
          filterSummaryView,
          collectionView,
          counterView
        }
      };
    }

    private sealed partial class e
    {
      /// <summary>
      /// InitializeComponent fills this with the template, the page's resource dictionary and the
      /// page, in that order.
      /// </summary>
      internal object[] t;
      internal InventaireDetailShowPage u;
    }
  }
}
