/*
 * Builds in code the visual tree for one photo card in a list: a styled Frame around a SwipeView
 * whose content is a two-column grid holding a product photo and a details grid. Labels, the photo
 * and the quantity view bind to the row's own binding context, while swipe item commands and the
 * quantity view's command bind to an element found by name among the entries of t. Styles,
 * converters, sizes and captions come from FindResource, which checks each entry of t before the
 * application resources. CreateFigureLabel builds three of the four caption-and-value labels in
 * the figures row.
 */
using System;
using Qualatra.Controls;
using Qualatra.Core.AppSettings;
using Qualatra.Core.Helpers;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    public partial class InventaireDetailPage : ListingBasePage
    {
        private sealed partial class g
        {
            /// <summary>
            /// Creates a new tree on every call and returns the root Frame as object, so each row
            /// gets its own controls. Resource and named-element lookups run during this call, so
            /// anything they need must already be reachable through t.
            /// </summary>
            internal object v()
            {
                var frame = new Frame();
                frame.Style = (Style)FindResource(a.k.azj(991));

                var swipeView = new SwipeView();

                // Each icon is its own FontImageSource sharing font family and size but with a
                // different glyph. Its color is a dynamic resource and follows resource changes at
                // runtime, whereas values read through FindResource are fixed once the card is
                // built.
                var deleteIcon = new FontImageSource
                {
                    FontFamily = a.k.azj(609),
                    Glyph = a.k.azj(969),
                    Size = (double)FindResource(a.k.azj(626))
                };
                deleteIcon.SetDynamicResource(FontImageSource.ColorProperty, a.k.azj(385));

                var deleteItem = new SwipeItem();
                deleteItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, a.k.azj(557));
                // The command comes from the named element, while the parameter binding has no
                // source and resolves against the card's binding context, so the command receives
                // data from the swiped row.
                deleteItem.SetBinding(MenuItem.CommandProperty, new Binding(a.k.azj(561), source: FindByName(a.k.azj(594))));
                deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding(a.k.azj(623)));
                deleteItem.Text = Constants.siDelete;
                deleteItem.IconImageSource = deleteIcon;

                // Execute mode makes a full swipe run the delete command directly instead of only
                // revealing the button.
                var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
                leftItems.Add(deleteItem);
                swipeView.LeftItems = leftItems;

                var toggleItem = new SwipeItem();
                // Background and text both read the same path through different converters, so one
                // row value drives both the color and the caption of this item.
                toggleItem.SetBinding(SwipeItem.BackgroundColorProperty, new Binding(a.k.azj(451), converter: (IValueConverter)FindResource(a.k.azj(405))));
                toggleItem.SetBinding(MenuItem.CommandProperty, new Binding(a.k.azj(474), source: FindByName(a.k.azj(594))));
                toggleItem.SetBinding(MenuItem.CommandParameterProperty, new Binding(a.k.azj(623)));
                toggleItem.SetBinding(MenuItem.TextProperty, new Binding(a.k.azj(451), converter: (IValueConverter)FindResource(a.k.azj(508))));

                var toggleIcon = new FontImageSource
                {
                    FontFamily = a.k.azj(609),
                    Glyph = a.k.azj(973),
                    Size = (double)FindResource(a.k.azj(626))
                };
                toggleIcon.SetDynamicResource(FontImageSource.ColorProperty, a.k.azj(385));
                toggleItem.IconImageSource = toggleIcon;

                // Reveal mode only shows the toggle and edit items, and the user must tap one.
                // Items appear in the order they are added.
                var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
                rightItems.Add(toggleItem);

                var editItem = new SwipeItem();
                editItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, a.k.azj(281));
                editItem.SetBinding(MenuItem.CommandProperty, new Binding(a.k.azj(299), source: FindByName(a.k.azj(594))));
                editItem.SetBinding(MenuItem.CommandParameterProperty, new Binding(a.k.azj(623)));
                // Visibility uses the same path as the toggle item but with no converter, so that
                // value is used directly as a boolean.
                editItem.SetBinding(SwipeItem.IsVisibleProperty, new Binding(a.k.azj(451)));
                editItem.Text = Constants.siEdit;

                var editIcon = new FontImageSource
                {
                    FontFamily = a.k.azj(609),
                    Glyph = a.k.azj(961),
                    Size = (double)FindResource(a.k.azj(626))
                };
                editIcon.SetDynamicResource(FontImageSource.ColorProperty, a.k.azj(385));
                editItem.IconImageSource = editIcon;

                rightItems.Add(editItem);
                swipeView.RightItems = rightItems;

                var itemGrid = new Grid { StyleId = a.k.azj(965) };
                // Column definitions are parsed from a string by the same converter XAML uses,
                // once per call. The photo goes in column 0 and the details grid in column 1.
                itemGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(330));

                var photo = new ProductPhoto();
                Grid.SetColumn(photo, 0);
                photo.SetBinding(ProductPhoto.PhotoSourceProperty, new Binding(a.k.azj(321)));
                itemGrid.Children.Add(photo);

                var detailsGrid = new Grid();
                Grid.SetColumn(detailsGrid, 1);
                detailsGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(343));
                detailsGrid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(366));

                // Spans all four rows of column 2. Its visibility reads the toggle item's path
                // through yet another converter, and its style is a dynamic resource.
                var stateMarker = new BoxView();
                Grid.SetRow(stateMarker, 0);
                Grid.SetRowSpan(stateMarker, 4);
                Grid.SetColumn(stateMarker, 2);
                stateMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(451), converter: (IValueConverter)FindResource(a.k.azj(381))));
                stateMarker.SetDynamicResource(VisualElement.StyleProperty, a.k.azj(130));
                detailsGrid.Children.Add(stateMarker);

                var titleLabel = new Label();
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 0);
                titleLabel.Style = (Style)FindResource(a.k.azj(144));
                titleLabel.SetBinding(Label.TextProperty, new Binding(a.k.azj(172)));
                detailsGrid.Children.Add(titleLabel);

                var codesLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(codesLayout, 1);
                Grid.SetColumn(codesLayout, 0);

                // Each code label is shown or hidden by the same converter applied to the value it
                // displays.
                var firstCodeLabel = new Label();
                firstCodeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(220), converter: (IValueConverter)FindResource(a.k.azj(176))));
                firstCodeLabel.SetBinding(Label.TextProperty, new Binding(a.k.azj(220)));
                codesLayout.Children.Add(firstCodeLabel);

                var secondCodeLabel = new Label();
                secondCodeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(233), converter: (IValueConverter)FindResource(a.k.azj(176))));
                secondCodeLabel.SetBinding(Label.TextProperty, new Binding(a.k.azj(233)));
                codesLayout.Children.Add(secondCodeLabel);

                detailsGrid.Children.Add(codesLayout);

                var figuresLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(figuresLayout, 2);
                Grid.SetColumn(figuresLayout, 0);

                // Built inline rather than through CreateFigureLabel: its value has no string
                // format and its visibility is not bound, so it stays visible while the other
                // figures can be hidden.
                var firstFigureLabel = new Label();
                firstFigureLabel.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString(a.k.azj(251));
                var firstFigureText = new FormattedString();
                firstFigureText.Spans.Add(new Span { Text = (string)FindResource(a.k.azj(241)) });
                firstFigureText.Spans.Add(new Span { Text = a.k.azj(14) });
                var firstFigureValue = new Span();
                firstFigureValue.SetBinding(Span.TextProperty, new Binding(a.k.azj(0)));
                firstFigureText.Spans.Add(firstFigureValue);
                firstFigureLabel.FormattedText = firstFigureText;
                figuresLayout.Children.Add(firstFigureLabel);

                figuresLayout.Children.Add(CreateFigureLabel(a.k.azj(36), a.k.azj(91)));
                figuresLayout.Children.Add(CreateFigureLabel(a.k.azj(84), a.k.azj(96)));
                figuresLayout.Children.Add(CreateFigureLabel(a.k.azj(101), a.k.azj(113)));

                detailsGrid.Children.Add(figuresLayout);

                // Spans all four rows of column 1 and follows the same pattern as the swipe items:
                // command from the named element, parameter from the row.
                var qteView = new ActionableQteView();
                Grid.SetRow(qteView, 0);
                Grid.SetRowSpan(qteView, 4);
                Grid.SetColumn(qteView, 1);
                qteView.SetBinding(ActionableQteView.ActionCommandProperty, new Binding(a.k.azj(65416), source: FindByName(a.k.azj(594))));
                qteView.SetBinding(ActionableQteView.ActionCommandParameterProperty, new Binding(a.k.azj(623)));
                qteView.SetBinding(ActionableQteView.AmountProperty, new Binding(a.k.azj(65449)));
                detailsGrid.Children.Add(qteView);

                // Nesting runs details grid into item grid, item grid into swipe view, swipe view
                // into frame, and the frame is the root returned.
                itemGrid.Children.Add(detailsGrid);
                swipeView.Content = itemGrid;
                frame.Content = swipeView;
                return frame;
            }

            /// <summary>
            /// captionKey is a resource key resolved through FindResource, and valuePath is a
            /// binding path on the row. Visibility binds to a property of the named element, so
            /// every label made here shares one visibility value. The value is formatted with a
            /// string format taken from resources.
            /// </summary>
            private Label CreateFigureLabel(string captionKey, string valuePath)
            {
                var label = new Label();
                label.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString(a.k.azj(251));
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(24), source: FindByName(a.k.azj(594))));

                var text = new FormattedString();
                text.Spans.Add(new Span { Text = (string)FindResource(captionKey) });
                text.Spans.Add(new Span { Text = a.k.azj(14) });
                var value = new Span();
                value.SetBinding(Span.TextProperty, new Binding(valuePath, stringFormat: (string)FindResource(a.k.azj(49))));
                text.Spans.Add(value);

                label.FormattedText = text;
                return label;
            }

            /// <summary>
            /// Walks t in order and returns the first match from a VisualElement's own Resources,
            /// so earlier entries take precedence over later ones and over application resources.
            /// Entries that are not VisualElements are skipped. Returns null when no dictionary has
            /// the key.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in t)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // The Application.Current check lets the lookup return null instead of throwing
                // when no application is running.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }

            /// <summary>
            /// Same walk as FindResource: calls Element.FindByName on each Element entry of t and
            /// returns the first non-null result, or null when no entry knows the name.
            /// </summary>
            private object FindByName(string name)
            {
                foreach (var parent in t)
                {
                    if (parent is Element element)
                    {
                        var found = element.FindByName<object>(name);
                        if (found != null)
                            return found;
                    }
                }

                return null;
            }
        }
    }
}
