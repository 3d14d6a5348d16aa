/*
 * Builds a listing page in code, with converters, item templates, toolbar commands, a search and
 * filter header, and a bound item list.
 */
using System;
using Prism.Mvvm;
using Qualatra.Core.Converters;
using Qualatra.Core.Helpers;
using Qualatra.Core.Models;
using Qualatra.Core.Services;
using Qualatra.Controls;
using Qualatra.Core.ViewModels;
using Qualatra.Core.Extensions;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Qualatra.Views
{
    public partial class InventaireDetailPage : ListingBasePage
    {
	    public InventaireDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binding paths resolve against the view model that Prism's locator autowires onto this
        /// page.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            var editedColorConverter = new BoolToValueConverter<Color>
            {
                FalseValue = (Color)Application.Current.Resources[XamlStrings.Get(3771)],
                TrueValue = (Color)Application.Current.Resources[XamlStrings.Get(3352)]
            };
            resources.Add(XamlStrings.Get(3366), editedColorConverter);

            var revokeTextConverter = new BoolToValueConverter<string>
            {
                FalseValue = Constants.siRevoke,
                TrueValue = Constants.siCancel
            };
            resources.Add(XamlStrings.Get(3418), revokeTextConverter);

            resources.Add(XamlStrings.Get(3431), new DataTemplate(LoadFirstItemTemplate));
            resources.Add(XamlStrings.Get(3447), new DataTemplate(LoadSecondItemTemplate));
            resources.Add(XamlStrings.Get(3224), new DataTemplate(LoadThirdItemTemplate));
            resources.Add(XamlStrings.Get(3222), new DataTemplate(LoadFourthItemTemplate));

            SetBinding(TitleProperty, XamlStrings.Get(3237));
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);

            var markAllAsUneditedItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = Constants.miMarkAllAsUnedited
            };
            markAllAsUneditedItem.SetBinding(MenuItem.CommandProperty, XamlStrings.Get(3259));
            ToolbarItems.Add(markAllAsUneditedItem);

            var deleteAllItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = Constants.DeleteAllItems
            };
            deleteAllItem.SetBinding(MenuItem.CommandProperty, XamlStrings.Get(3264));
            ToolbarItems.Add(deleteAllItem);

            var importItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = Constants.miImport
            };
            importItem.SetBinding(MenuItem.CommandProperty, XamlStrings.Get(3286));
            ToolbarItems.Add(importItem);

            var mainGrid = new Grid
            {
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(XamlStrings.Get(3327))
            };

            var headerFrame = new Frame
            {
                Margin = new Thickness(0d, 0d, 0d, 10d),
                Padding = new Thickness(3d),
                CornerRadius = 10f
            };
            Grid.SetRow(headerFrame, 0);
            headerFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)Application.Current.Resources[XamlStrings.Get(3072)],
                (Color)Application.Current.Resources[XamlStrings.Get(3094)]);

            var headerGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(XamlStrings.Get(3135))
            };

            var searchBar = new FinderSearchBarView();
            Grid.SetRow(searchBar, 0);
            searchBar.SetBinding(FinderSearchBarView.BarcodeSearchCommandProperty, XamlStrings.Get(3126));
            searchBar.SetValue(FinderSearchBarView.IconTextProperty, XamlStrings.Get(3752));
            searchBar.SetBinding(FinderSearchBarView.KeywordsProperty, XamlStrings.Get(3163));
            searchBar.SetBinding(FinderSearchBarView.OpenFinderCommandProperty, XamlStrings.Get(3155));
            searchBar.SetBinding(FinderSearchBarView.PlaceholderProperty, XamlStrings.Get(3192));
            searchBar.SetBinding(FinderSearchBarView.ReturnCommandProperty, XamlStrings.Get(2945));
            headerGrid.Children.Add(searchBar);

            var filtersBar = new TopInfosBarFilters();
            Grid.SetColumn(filtersBar, 1);
            filtersBar.SetBinding(TopInfosBarFilters.IsFilterAppliedProperty, XamlStrings.Get(2961));
            filtersBar.SetBinding(TopInfosBarFilters.ShowFiltersCommandProperty, XamlStrings.Get(3002));
            headerGrid.Children.Add(filtersBar);

            headerFrame.Content = headerGrid;
            mainGrid.Children.Add(headerFrame);

            var filterSummary = new FilterSummaryView();
            Grid.SetRow(filterSummary, 1);
            filterSummary.SetBinding(FilterSummaryView.SummaryProperty, XamlStrings.Get(3023));
            mainGrid.Children.Add(filterSummary);

            var collectionView = new CollectionView
            {
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                SelectionMode = SelectionMode.Single
            };
            Grid.SetRow(collectionView, 2);
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, XamlStrings.Get(3039));
            collectionView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, XamlStrings.Get(3029));
            collectionView.SetBinding(SelectableItemsView.SelectedItemProperty, XamlStrings.Get(3066), BindingMode.TwoWay);
            mainGrid.Children.Add(collectionView);

            var counterView = new CounterView();
            Grid.SetRow(counterView, 3);
            mainGrid.Children.Add(counterView);

            co = this;
            cp = collectionView;

            Content = mainGrid;
        }
	}
}
