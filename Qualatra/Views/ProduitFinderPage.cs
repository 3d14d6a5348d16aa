/*
 * Builds the product finder page in code: a four-row grid of search bar with filter toggle, filter
 * summary, an incrementally loaded item list and a counter, bound to an autowired view model, with
 * colors and sizes looked up by FindResource.
 */
using Acr.UserDialogs;
using FluentValidation;
using Prism.Mvvm;
using Qualatra.Controls;
using Qualatra.Core.Helpers;
using Qualatra.Core.Model.Produits.Filters;
using Qualatra.Core.ViewModels;
using Qualatra.Infrastructure.Output;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitFinderPage : ListingBasePage
    {
        /// <summary>
        /// Resources is assigned before any FindResource call, so page templates are searched
        /// first.
        /// </summary>
        private void InitializeComponent()
        {
            rootPage = this;

            var itemTemplates = new ResourceDictionary();
            itemTemplates.Add("", new DataTemplate(LoadFirstItemTemplate));
            itemTemplates.Add("", new DataTemplate(LoadSecondItemTemplate));
            itemTemplates.Add("", new DataTemplate(LoadThirdItemTemplate));
            var pageResources = new ResourceDictionary();
            pageResources.Add(itemTemplates);
            Resources = pageResources;

            SetBinding(Page.TitleProperty, new Binding { Path = "" });
            SetValue(ViewModelLocator.AutowireViewModelProperty, (bool?)true);

            var addToolbarItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                Text = Constants.miAdd
            };
            addToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding { Path = "" });
            var addIcon = new FontImageSource
            {
                FontFamily = "",
                Glyph = "",
                Size = FindResource<double>("")
            };
            addIcon.SetAppThemeColor(FontImageSource.ColorProperty, FindResource<Color>(""), FindResource<Color>(""));
            addToolbarItem.IconImageSource = addIcon;
            ToolbarItems.Add(addToolbarItem);

            var layoutGrid = new Grid();
            layoutGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(""));

            var searchFrame = new Frame
            {
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(3),
                CornerRadius = 10f
            };
            Grid.SetRow(searchFrame, 0);
            searchFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, FindResource<Color>(""), FindResource<Color>(""));

            var searchGrid = new Grid();
            searchGrid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(""));

            var searchBar = new SearchBarView();
            Grid.SetColumn(searchBar, 0);
            searchBar.SetBinding(SearchBarView.BarcodeSearchCommandProperty, new Binding { Path = "" });
            searchBar.SetAppThemeColor(SearchBarView.ButtonBackgroundColorProperty, FindResource<Color>(""), FindResource<Color>(""));
            searchBar.SetBinding(SearchBarView.KeywordsProperty, new Binding { Path = "" });
            searchBar.SetValue(SearchBarView.PlaceHolderProperty, "");
            searchBar.SetBinding(SearchBarView.ReturnCommandProperty, new Binding { Path = "" });
            searchGrid.Children.Add(searchBar);

            var filtersBar = new TopInfosBarFilters();
            Grid.SetColumn(filtersBar, 1);
            filtersBar.SetBinding(TopInfosBarFilters.IsFilterAppliedProperty, new Binding { Path = "" });
            filtersBar.SetBinding(TopInfosBarFilters.ShowFiltersCommandProperty, new Binding { Path = "" });
            searchGrid.Children.Add(filtersBar);

            searchFrame.Content = searchGrid;
            layoutGrid.Children.Add(searchFrame);

            var filterSummary = new FilterSummaryView();
            Grid.SetRow(filterSummary, 1);
            filterSummary.SetBinding(FilterSummaryView.SummaryProperty, new Binding { Path = "" });
            layoutGrid.Children.Add(filterSummary);

            var collectionView = new CollectionView();
            itemsCollectionView = collectionView;
            Grid.SetRow(collectionView, 2);
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding { Path = "" });
            collectionView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding { Path = "" });
            collectionView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = FindResource<double>("")
            };
            layoutGrid.Children.Add(collectionView);

            var counter = new CounterView();
            Grid.SetRow(counter, 3);
            layoutGrid.Children.Add(counter);

            Content = layoutGrid;
        }

        private T FindResource<T>(string key)
        {
            // A page value of the wrong type falls through to the application lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value) && value is T pageValue)
                return pageValue;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value) && value is T appValue)
                return appValue;
            // A missing key gives default, such as 0 for double sizes.
            return default(T);
        }
    }
}
