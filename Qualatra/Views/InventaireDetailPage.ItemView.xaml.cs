/*
 * Builds, in code, the visual tree for one row of a swipeable list: a Frame holding a SwipeView
 * whose content is a grid of labels, a state marker and an ActionableQteView. Bindings with no
 * explicit source read from the row's own binding context. Bindings to commands and to the
 * quantity visibility flag instead read from the element that CreateItemView finds by name on the
 * page. Styles, converters, formats and sizes are read through FindStaticResource, which checks
 * the page's resources before the application's.
 */
using Qualatra.Controls;
using Qualatra.Core.Helpers;
using Xamarin.Forms;

namespace Qualatra.Views {

    public partial class InventaireDetailPage : global::Qualatra.Controls.ListingBasePage {

        /// <summary>
        /// Each call returns a brand-new tree, so it can serve as a per-row template. Every command
        /// parameter binds to the same path on the row, so each command receives the row's item.
        /// </summary>
        private View CreateItemView() {
            // Commands live on this named page element rather than on the row item, so the
            // bindings that need them set it as their source.
            object pageReference = this.FindByName<object>(a.k.azj(2465));

            var itemFrame = new Frame();
            itemFrame.Style = (Style)FindStaticResource(a.k.azj(2862));

            var swipeView = new SwipeView();

            var deleteItem = new SwipeItem();
            // A dynamic resource is used here, so the colour follows later changes to that
            // resource key at runtime.
            deleteItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, a.k.azj(2684));
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding(a.k.azj(2432), source: pageReference));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding(a.k.azj(2494)));
            deleteItem.Text = Constants.siDelete;
            deleteItem.IconImageSource = CreateGlyph(a.k.azj(2840));
            // Execute mode runs the delete item when the swipe completes, rather than leaving it
            // revealed for a tap.
            swipeView.LeftItems = new SwipeItems { Mode = SwipeMode.Execute };
            swipeView.LeftItems.Add(deleteItem);

            var stateItem = new SwipeItem();
            // The background and the text of stateItem both bind to one row path through two
            // different converters, so a single value drives both its colour and its wording.
            stateItem.SetBinding(SwipeItem.BackgroundColorProperty,
                new Binding(a.k.azj(2322), converter: (IValueConverter)FindStaticResource(a.k.azj(2532))));
            stateItem.SetBinding(MenuItem.CommandProperty, new Binding(a.k.azj(2345), source: pageReference));
            stateItem.SetBinding(MenuItem.CommandParameterProperty, new Binding(a.k.azj(2494)));
            stateItem.SetBinding(MenuItem.TextProperty,
                new Binding(a.k.azj(2322), converter: (IValueConverter)FindStaticResource(a.k.azj(2379))));
            stateItem.IconImageSource = CreateGlyph(a.k.azj(2844));

            var editItem = new SwipeItem();
            editItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, a.k.azj(2408));
            editItem.SetBinding(MenuItem.CommandProperty, new Binding(a.k.azj(2426), source: pageReference));
            editItem.SetBinding(MenuItem.CommandParameterProperty, new Binding(a.k.azj(2494)));
            // This binding has no converter, so the value at that path must already be a bool for
            // editItem's visibility.
            editItem.SetBinding(SwipeItem.IsVisibleProperty, new Binding(a.k.azj(2322)));
            editItem.Text = Constants.siEdit;
            editItem.IconImageSource = CreateGlyph(a.k.azj(2832));

            // Reveal mode keeps the state and edit items on screen until one of them is tapped.
            swipeView.RightItems = new SwipeItems { Mode = SwipeMode.Reveal };
            swipeView.RightItems.Add(stateItem);
            swipeView.RightItems.Add(editItem);

            var grid = new Grid { StyleId = a.k.azj(2836) };
            // The column and row definitions are parsed from invariant strings, the same way XAML
            // attribute text would be. Children below use columns 0 to 2 and rows 0 to 2.
            grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(2201));
            grid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(2192));

            // stateMarker spans all three rows in column 2, and a converter on the row's state
            // path decides whether it shows.
            var stateMarker = new BoxView();
            Grid.SetRow(stateMarker, 0);
            Grid.SetRowSpan(stateMarker, 3);
            Grid.SetColumn(stateMarker, 2);
            stateMarker.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(a.k.azj(2322), converter: (IValueConverter)FindStaticResource(a.k.azj(2223))));
            stateMarker.SetDynamicResource(VisualElement.StyleProperty, a.k.azj(2228));
            grid.Children.Add(stateMarker);

            var titleLabel = new Label();
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            titleLabel.Style = (Style)FindStaticResource(a.k.azj(2242));
            titleLabel.SetBinding(Label.TextProperty, new Binding(a.k.azj(2270)));
            grid.Children.Add(titleLabel);

            var codesLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(codesLayout, 1);
            Grid.SetColumn(codesLayout, 0);
            codesLayout.Children.Add(CreateOptionalLabel(a.k.azj(2062)));
            codesLayout.Children.Add(CreateOptionalLabel(a.k.azj(2075)));
            grid.Children.Add(codesLayout);

            var quantitiesLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(quantitiesLayout, 2);
            Grid.SetColumn(quantitiesLayout, 0);

            quantitiesLayout.Children.Add(CreateCaptionedLabel(a.k.azj(2083), new Binding(a.k.azj(2098))));

            // All three quantity labels share one format resource and one visibility binding on
            // the page element, so they appear or hide together.
            var firstQuantityLabel = CreateCaptionedLabel(a.k.azj(2134),
                new Binding(a.k.azj(1933), stringFormat: (string)FindStaticResource(a.k.azj(2147))));
            firstQuantityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(2122), source: pageReference));
            quantitiesLayout.Children.Add(firstQuantityLabel);

            var secondQuantityLabel = CreateCaptionedLabel(a.k.azj(1926),
                new Binding(a.k.azj(1938), stringFormat: (string)FindStaticResource(a.k.azj(2147))));
            secondQuantityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(2122), source: pageReference));
            quantitiesLayout.Children.Add(secondQuantityLabel);

            var thirdQuantityLabel = CreateCaptionedLabel(a.k.azj(1943),
                new Binding(a.k.azj(1955), stringFormat: (string)FindStaticResource(a.k.azj(2147))));
            thirdQuantityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(2122), source: pageReference));
            quantitiesLayout.Children.Add(thirdQuantityLabel);

            grid.Children.Add(quantitiesLayout);

            // quantityView fills column 1 across all rows. Its action command receives the row
            // item, and its amount comes from the row.
            var quantityView = new ActionableQteView();
            Grid.SetRow(quantityView, 0);
            Grid.SetRowSpan(quantityView, 3);
            Grid.SetColumn(quantityView, 1);
            quantityView.SetBinding(ActionableQteView.ActionCommandProperty, new Binding(a.k.azj(1978), source: pageReference));
            quantityView.SetBinding(ActionableQteView.ActionCommandParameterProperty, new Binding(a.k.azj(2494)));
            quantityView.SetBinding(ActionableQteView.AmountProperty, new Binding(a.k.azj(2011)));
            grid.Children.Add(quantityView);

            swipeView.Content = grid;
            itemFrame.Content = swipeView;
            return itemFrame;
        }

        /// <summary>
        /// The font family is fixed for every glyph. Only the glyph code varies between the delete,
        /// state and edit icons.
        /// </summary>
        private FontImageSource CreateGlyph(string glyph) {
            var icon = new FontImageSource {
                FontFamily = a.k.azj(2480),
                Glyph = glyph,
                Size = (double)FindStaticResource(a.k.azj(2497))
            };
            icon.SetDynamicResource(FontImageSource.ColorProperty, a.k.azj(2512));
            return icon;
        }

        /// <summary>
        /// One path feeds both the visibility, through the converter, and the text, so the label
        /// hides according to the same value it displays.
        /// </summary>
        private Label CreateOptionalLabel(string path) {
            var label = new Label();
            label.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(path, converter: (IValueConverter)FindStaticResource(a.k.azj(2274))));
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        /// <summary>
        /// Produces a label made of three spans: a caption looked up by resource key, a separator,
        /// then the bound value.
        /// </summary>
        private Label CreateCaptionedLabel(string captionKey, Binding valueBinding) {
            var label = new Label();
            // FontSizeConverter accepts either a number or a named size in the invariant string.
            label.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString(a.k.azj(2093));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(new Span { Text = (string)FindStaticResource(captionKey) });
            formattedText.Spans.Add(new Span { Text = a.k.azj(2096) });
            var valueSpan = new Span();
            valueSpan.SetBinding(Span.TextProperty, valueBinding);
            formattedText.Spans.Add(valueSpan);

            label.FormattedText = formattedText;
            return label;
        }

        /// <summary>
        /// Page resources win over application resources when both define a key. A key found in
        /// neither makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out object value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
