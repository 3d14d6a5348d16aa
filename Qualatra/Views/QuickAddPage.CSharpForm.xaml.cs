/*
 * Builds the quick-add page's interface in code: a toolbar wired to view-model commands, a search
 * and filter header, tiers and filter-summary views, an item list that requests more items near
 * its end, and a totals row. Prism autowires the view model, and every binding resolves against
 * it. Icons and colours come from FindResource.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using DryIoc;
using FluentValidation;
using Prism;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Plugin.Popups;
using Prism.Services;
using Qualatra.Controls;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.l10n;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra.ViewModels;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Qualatra.Functions.QuickAdd.ViewModels;
using Qualatra.Validations;
using Qualatra.Behaviors;
using CSharpVitamins;
using Qualatra.Functions.QuickAdd;
using Qualatra.Core.Exceptions;
using Qualatra.Core.Enums;
using Qualatra.Controls.Validations;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickAddPage : ListingBasePage
    {
        private QuickAddPage page;
        private CollectionView itemsCollectionView;

        /// <summary>
        /// Resources is replaced first, so it holds only ItemHeight and the four item templates
        /// when the later colour and size lookups run.
        /// </summary>
        private void InitializeComponent()
        {
            page = this;

            Resources = new ResourceDictionary();
            Resources.Add("ItemHeight", 70d);
            Resources.Add("ItemTemplate1", new DataTemplate(CreateItemTemplate1));
            Resources.Add("ItemTemplate2", new DataTemplate(CreateItemTemplate2));
            Resources.Add("ItemTemplate3", new DataTemplate(CreateItemTemplate3));
            Resources.Add("ItemTemplate4", new DataTemplate(CreateItemTemplate4));

            SetBinding(TitleProperty, new Binding("Title"));
            ViewModelLocator.SetAutowireViewModel(this, true);

            var addPieceItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                Text = Constants.miAddPiece,
                IconImageSource = CreateToolbarIcon("\uf067")
            };
            addPieceItem.SetBinding(MenuItem.CommandProperty, new Binding("AddPieceCommand"));
            ToolbarItems.Add(addPieceItem);

            var clearItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Text = Constants.miVider,
                IconImageSource = CreateToolbarIcon("\uf1f8")
            };
            clearItem.SetBinding(MenuItem.CommandProperty, new Binding("ClearCommand"));
            ToolbarItems.Add(clearItem);

            var selectAllItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                CommandParameter = "true",
                Text = Constants.miSelectAllText
            };
            selectAllItem.SetBinding(MenuItem.CommandProperty, new Binding("SelectionCommand"));
            ToolbarItems.Add(selectAllItem);

            var deselectAllItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                CommandParameter = "false",
                Text = Constants.miDeselectAllText
            };
            deselectAllItem.SetBinding(MenuItem.CommandProperty, new Binding("SelectionCommand"));
            ToolbarItems.Add(deselectAllItem);

            var editQuantityItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = Constants.miEditQte
            };
            editQuantityItem.SetBinding(MenuItem.CommandProperty, new Binding("EditQuantityCommand"));
            ToolbarItems.Add(editQuantityItem);

            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var headerFrame = new Frame
            {
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(3),
                CornerRadius = 10f
            };
            Grid.SetRow(headerFrame, 0);
            headerFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)FindResource("HeaderBackgroundLightColor"),
                (Color)FindResource("HeaderBackgroundDarkColor"));

            var headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var searchBar = new FinderSearchBarView();
            Grid.SetRow(searchBar, 0);
            searchBar.SetBinding(FinderSearchBarView.BarcodeSearchCommandProperty, new Binding("BarcodeSearchCommand"));
            searchBar.SetValue(FinderSearchBarView.IconTextProperty, "\uf002");
            searchBar.SetBinding(FinderSearchBarView.KeywordsProperty, new Binding("Keywords"));
            searchBar.SetBinding(FinderSearchBarView.OpenFinderCommandProperty, new Binding("OpenFinderCommand"));
            searchBar.SetBinding(FinderSearchBarView.ReturnCommandProperty, new Binding("SearchCommand"));
            headerGrid.Children.Add(searchBar);

            var filtersBar = new TopInfosBarFilters();
            Grid.SetColumn(filtersBar, 1);
            filtersBar.SetBinding(TopInfosBarFilters.IsFilterAppliedProperty, new Binding("IsFilterApplied"));
            filtersBar.SetBinding(TopInfosBarFilters.ShowFiltersCommandProperty, new Binding("ShowFiltersCommand"));
            headerGrid.Children.Add(filtersBar);

            headerFrame.Content = headerGrid;
            mainGrid.Children.Add(headerFrame);

            var tiersView = new InfosTiersView();
            Grid.SetRow(tiersView, 1);
            tiersView.SetBinding(BindableObject.BindingContextProperty, new Binding("Tiers"));
            mainGrid.Children.Add(tiersView);

            var filterSummary = new FilterSummaryView();
            Grid.SetRow(filterSummary, 2);
            filterSummary.SetBinding(FilterSummaryView.SummaryProperty, new Binding("FilterSummary"));
            mainGrid.Children.Add(filterSummary);

            var listGrid = new Grid();
            Grid.SetRow(listGrid, 3);
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            itemsCollectionView = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            itemsCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Items"));
            itemsCollectionView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding("LoadMoreCommand"));
            listGrid.Children.Add(itemsCollectionView);

            var totalsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(totalsGrid, 1);

            var linesCaption = new Label { Text = "Lignes :" };
            Grid.SetColumn(linesCaption, 0);
            totalsGrid.Children.Add(linesCaption);

            var linesValue = new Label { HorizontalTextAlignment = TextAlignment.Center };
            Grid.SetColumn(linesValue, 1);
            linesValue.SetBinding(Label.TextProperty, new Binding("LinesCount", BindingMode.TwoWay));
            totalsGrid.Children.Add(linesValue);

            var piecesCaption = new Label { Text = "Pièces :" };
            Grid.SetColumn(piecesCaption, 2);
            totalsGrid.Children.Add(piecesCaption);

            var piecesValue = new Label { HorizontalTextAlignment = TextAlignment.End };
            Grid.SetColumn(piecesValue, 3);
            piecesValue.SetBinding(Label.TextProperty, new Binding("PiecesCount", BindingMode.TwoWay));
            totalsGrid.Children.Add(piecesValue);

            var quantityCaption = new Label { Text = "Qté :" };
            Grid.SetColumn(quantityCaption, 4);
            totalsGrid.Children.Add(quantityCaption);

            var quantityValue = new Label { HorizontalTextAlignment = TextAlignment.End };
            Grid.SetColumn(quantityValue, 5);
            quantityValue.SetBinding(Label.TextProperty, new Binding("TotalQuantity", BindingMode.TwoWay));
            totalsGrid.Children.Add(quantityValue);

            listGrid.Children.Add(totalsGrid);
            mainGrid.Children.Add(listGrid);

            Content = mainGrid;
        }

        private FontImageSource CreateToolbarIcon(string glyph)
        {
            var icon = new FontImageSource
            {
                FontFamily = "FontAwesomeSolid",
                Glyph = glyph,
                Size = (double)FindResource("ToolbarIconSize")
            };
            icon.SetAppThemeColor(FontImageSource.ColorProperty,
                (Color)FindResource("ToolbarIconLightColor"),
                (Color)FindResource("ToolbarIconDarkColor"));
            return icon;
        }

        /// <summary>
        /// Searches the page dictionary before the application dictionary, so a page key overrides
        /// an application key, and returns null when neither has it.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
