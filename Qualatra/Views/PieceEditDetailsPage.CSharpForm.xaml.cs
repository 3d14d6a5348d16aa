/*
 * Builds the page in code, stacking a header, search bar, list header, single-selection line list
 * and expanded totals panel in grid rows 0 to 4, with themed colors and formats looked up through
 * FindStaticResource.
 */
using System;
using Qualatra.Common;
using Qualatra.Controls;
using Qualatra.Core.Commands;
using Qualatra.Core.Helpers;
using Qualatra.Core.Models;
using Qualatra.Models;
using Qualatra.Receptions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\PieceEditDetailsPage.xaml")]
    public partial class PieceEditDetailsPage : Qualatra.Controls.ListingBasePage {
        private void InitializeComponent() {
            var resources = new ResourceDictionary();
            Resources = resources;

            var firstTemplateLoader = new FirstTemplateLoader { Page = this };
            var firstTemplate = new DataTemplate(firstTemplateLoader.Load);
            firstTemplateLoader.Parents = new object[] { firstTemplate, resources, this };
            resources.Add(a.k.azj(56982), firstTemplate);

            var secondTemplateLoader = new SecondTemplateLoader { Page = this };
            var secondTemplate = new DataTemplate(secondTemplateLoader.Load);
            secondTemplateLoader.Parents = new object[] { secondTemplate, resources, this };
            resources.Add(a.k.azj(56998), secondTemplate);

            IconImageSource = new FontImageSource {
                FontFamily = a.k.azj(57012),
                Glyph = a.k.azj(57206)
            };

            var textAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(a.k.azj(56676));
            var emphasis = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString(a.k.azj(56235));

            var rootGrid = new Grid {
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(57029))
            };

            // Header
            var headerGrid = new Grid {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(56627))
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, FindStaticResource(a.k.azj(57067)), FindStaticResource(a.k.azj(56597)));

            var titleLabel = new Label();
            Grid.SetColumn(titleLabel, 0);
            titleLabel.SetBinding(Label.TextProperty, a.k.azj(56652));
            titleLabel.SetOnAppTheme<object>(Label.TextColorProperty, FindStaticResource(a.k.azj(56660)), FindStaticResource(a.k.azj(56682)));
            headerGrid.Children.Add(titleLabel);

            var summaryLabel = new Label { HorizontalTextAlignment = textAlignment };
            Grid.SetColumn(summaryLabel, 2);
            summaryLabel.SetBinding(Label.TextProperty, new Binding(a.k.azj(56692), stringFormat: a.k.azj(56696)));
            headerGrid.Children.Add(summaryLabel);
            rootGrid.Children.Add(headerGrid);

            // Search
            var searchFrame = new Frame {
                Margin = new Thickness(0, 0, 0, 7),
                Padding = new Thickness(3),
                CornerRadius = 10f
            };
            Grid.SetRow(searchFrame, 1);
            searchFrame.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, FindStaticResource(a.k.azj(56478)), FindStaticResource(a.k.azj(56494)));

            var searchBar = new FinderSearchBarView();
            searchBar.SetBinding(FinderSearchBarView.BarcodeSearchCommandProperty, a.k.azj(56498));
            searchBar.SetValue(FinderSearchBarView.IconTextProperty, a.k.azj(56970));
            searchBar.SetBinding(FinderSearchBarView.KeywordsProperty, a.k.azj(56519));
            searchBar.SetBinding(FinderSearchBarView.OpenFinderCommandProperty, a.k.azj(56543));
            searchBar.SetBinding(FinderSearchBarView.PlaceholderProperty, a.k.azj(56568));
            searchBar.SetBinding(FinderSearchBarView.ReturnCommandProperty, a.k.azj(56321));
            searchFrame.Content = searchBar;
            rootGrid.Children.Add(searchFrame);

            // Lines
            var listHeader = new PieceListHeaderView();
            Grid.SetRow(listHeader, 2);
            listHeader.SetBinding(PieceListHeaderView.ItemsCountProperty, a.k.azj(56360));
            rootGrid.Children.Add(listHeader);

            var collectionView = new CollectionView { SelectionMode = SelectionMode.Single };
            Grid.SetRow(collectionView, 3);
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, a.k.azj(56372));
            rootGrid.Children.Add(collectionView);

            // Totals
            var expander = new Expander { IsExpanded = true };
            Grid.SetRow(expander, 4);
            expander.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, FindStaticResource(a.k.azj(56410)), FindStaticResource(a.k.azj(56597)));

            var amountFormat = (string)FindStaticResource(a.k.azj(56245));

            var expanderHeader = new Grid {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(56431))
            };

            var stateLabel = new Label();
            stateLabel.SetBinding(Label.TextProperty, new Binding(a.k.azj(56447), converter: (IValueConverter)FindStaticResource(a.k.azj(56202)), source: expander));
            expanderHeader.Children.Add(stateLabel);

            var collapsedNetLabel = new Label {
                FontAttributes = emphasis,
                HorizontalTextAlignment = textAlignment,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(collapsedNetLabel, 1);
            collapsedNetLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(56447), converter: (IValueConverter)FindStaticResource(a.k.azj(56224)), source: expander));
            collapsedNetLabel.SetBinding(Label.TextProperty, new Binding(a.k.azj(56287), stringFormat: amountFormat));
            expanderHeader.Children.Add(collapsedNetLabel);

            var arrowIcon = new FontImageSource { FontFamily = a.k.azj(57012) };
            arrowIcon.SetBinding(FontImageSource.GlyphProperty, new Binding(a.k.azj(56447), converter: (IValueConverter)FindStaticResource(a.k.azj(56289)), source: expander));
            arrowIcon.Size = (double)new FontSizeConverter().ConvertFromInvariantString(a.k.azj(56076));
            arrowIcon.SetDynamicResource(FontImageSource.ColorProperty, a.k.azj(56079));

            var arrowImage = new Image {
                Margin = new Thickness(3, 0, 0, 0),
                Source = arrowIcon
            };
            Grid.SetColumn(arrowImage, 2);
            expanderHeader.Children.Add(arrowImage);
            expander.Header = expanderHeader;

            var totalsGrid = new Grid {
                Padding = new Thickness(3),
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(56083)),
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(56097))
            };
            totalsGrid.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, FindStaticResource(a.k.azj(56478)), FindStaticResource(a.k.azj(56494)));

            var valueStyle = new Style(typeof(Label));
            valueStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 10, 0) });
            totalsGrid.Resources.Add(a.k.azj(56131), valueStyle);

            void AddCaption(string text, int row, int column) {
                var caption = new Label { Text = text };
                Grid.SetRow(caption, row);
                Grid.SetColumn(caption, column);
                totalsGrid.Children.Add(caption);
            }

            Label AddAmount(string path, int row, int column, bool styled) {
                var amount = new Label { HorizontalTextAlignment = textAlignment };
                Grid.SetRow(amount, row);
                Grid.SetColumn(amount, column);
                if (styled) {
                    amount.SetDynamicResource(VisualElement.StyleProperty, a.k.azj(56131));
                }
                amount.SetBinding(Label.TextProperty, new Binding(path, stringFormat: amountFormat));
                totalsGrid.Children.Add(amount);
                return amount;
            }

            AddCaption(Qualatra.Core.Helpers.Constants.PieceRistPourcent, 0, 0);
            AddAmount(a.k.azj(56151), 0, 1, true);
            AddCaption(Qualatra.Core.Helpers.Constants.PieceTotalHtInit, 0, 2);
            AddAmount(a.k.azj(56178), 0, 3, false);

            AddCaption(Qualatra.Core.Helpers.Constants.PieceRist, 1, 0);
            AddAmount(a.k.azj(55964), 1, 1, true);
            AddCaption(Qualatra.Core.Helpers.Constants.PieceTotalHt, 1, 2);
            AddAmount(a.k.azj(55983), 1, 3, false);

            AddCaption(Qualatra.Core.Helpers.Constants.PieceRistTtc, 2, 0);
            AddAmount(a.k.azj(55989), 2, 1, true);
            AddCaption(Qualatra.Core.Helpers.Constants.PieceTotalTva, 2, 2);
            AddAmount(a.k.azj(56027), 2, 3, false);

            AddCaption(Qualatra.Core.Helpers.Constants.PieceTimbre, 3, 0);
            AddAmount(a.k.azj(56034), 3, 1, true);
            AddCaption(Qualatra.Core.Helpers.Constants.PieceTotalTtc, 3, 2);
            AddAmount(a.k.azj(56055), 3, 3, false);

            AddCaption(Qualatra.Core.Helpers.Constants.PieceVersement, 4, 0);
            AddAmount(a.k.azj(55838), 4, 1, true);
            AddCaption(Qualatra.Core.Helpers.Constants.PieceNet, 4, 2);
            var netLabel = AddAmount(a.k.azj(56287), 4, 3, false);
            netLabel.FontAttributes = emphasis;

            expander.Content = totalsGrid;
            rootGrid.Children.Add(expander);

            pageRoot = this;
            piecesList = collectionView;
            totalsExpander = expander;

            Content = rootGrid;
        }

        private object FindStaticResource(string key) {
            // Page resources win over application ones; a key missing from both makes the
            // application indexer throw.
            if (Resources != null && Resources.TryGetValue(key, out object value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
