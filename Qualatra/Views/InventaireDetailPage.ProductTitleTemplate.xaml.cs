/*
 * Builds one list row's visual tree in code: a Frame wrapping a SwipeView whose content is a Grid
 * of product details. Each call to LoadDataTemplate creates a new tree and a new NameScope, and
 * registers the inner grid in that scope. Most bindings read the row's own data, such as
 * ProductTitle, ImageUrl and Qte.PlannedBalance. Command and editability bindings instead take the
 * named grid as their source, found through FindReference. Every resource comes from
 * FindStaticResource, which searches parentValues and then the application resources, so a missing
 * key throws and stops the row from being built.
 */
using System.Collections.Generic;
using Qualatra.Controls;
using Qualatra.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Qualatra.Views {
    public partial class InventaireDetailPage : ListingBasePage {
        private sealed partial class ItemTemplate {
            internal object LoadDataTemplate() {
                Frame frame = new Frame();
                SwipeView swipeView = new SwipeView();
                Grid swipeItemsTemplate = new Grid();
                NameScope nameScope = new NameScope();
                // The scope is attached to the frame and the grid is registered before any
                // FindReference call below, because FindReference looks in this scope first and
                // throws if the name is found nowhere.
                NameScope.SetNameScope(frame, nameScope);
                ((INameScope)nameScope).RegisterName("swipeItemsTemplate", swipeItemsTemplate);
                // StyleId takes the registered name only when nothing has set it already, so an
                // existing StyleId is kept.
                if (swipeItemsTemplate.StyleId == null) {
                    swipeItemsTemplate.StyleId = "swipeItemsTemplate";
                }

                frame.Style = (Style)FindStaticResource("primaryDarkColor");

                SwipeItem deleteItem = new SwipeItem();
                deleteItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "red");
                // The source is the named grid, resolved once while the tree is built, not the
                // row's BindingContext; with path "." the bound value is that grid object itself.
                deleteItem.SetBinding(MenuItem.CommandProperty, new Binding(".", source: FindReference(nameScope, "swipeItemsTemplate")));
                deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext"));
                deleteItem.Text = Constants.siDelete;
                deleteItem.IconImageSource = CreateIcon("");
                // Execute mode runs the single left item's command when the swipe completes,
                // instead of leaving the item revealed to be tapped.
                SwipeItems leftItems = new SwipeItems { Mode = SwipeMode.Execute };
                leftItems.Add(deleteItem);
                swipeView.LeftItems = leftItems;

                SwipeItem titleItem = new SwipeItem();
                // The background color and the text of this item both come from ProductTitle, each
                // through its own converter.
                titleItem.SetBinding(SwipeItem.BackgroundColorProperty, new Binding("ProductTitle", converter: (IValueConverter)FindStaticResource("NotNullConverter")));
                titleItem.SetBinding(MenuItem.CommandProperty, new Binding(".", source: FindReference(nameScope, "swipeItemsTemplate")));
                titleItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext"));
                titleItem.SetBinding(MenuItem.TextProperty, new Binding("ProductTitle", converter: (IValueConverter)FindStaticResource("NullToStringConverter")));
                titleItem.IconImageSource = CreateIcon("");

                SwipeItem editItem = new SwipeItem();
                editItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "red");
                // Unlike the delete and title items, this command is read from the IsExecuting
                // path of the named grid.
                editItem.SetBinding(MenuItem.CommandProperty, new Binding("IsExecuting", source: FindReference(nameScope, "swipeItemsTemplate")));
                editItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext"));
                // IsVisible is bound to ProductTitle through VisibilityConverter, so the item shows
                // only when the line has a title.
                editItem.SetBinding(SwipeItem.IsVisibleProperty, new Binding("ProductTitle", converter: (IValueConverter)FindStaticResource("VisibilityConverter")));
                editItem.Text = Constants.siEdit;
                editItem.IconImageSource = CreateIcon("");

                // Reveal mode leaves the right items open until one is tapped; they appear in the
                // order added, title first, then edit.
                SwipeItems rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
                rightItems.Add(titleItem);
                rightItems.Add(editItem);
                swipeView.RightItems = rightItems;

                // The outer grid declares one Auto column and one Auto row, parsed from invariant
                // strings just as the XAML type converters would parse them.
                swipeItemsTemplate.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto"));
                swipeItemsTemplate.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto"));

                ProductPhoto productPhoto = new ProductPhoto();
                Grid.SetRow(productPhoto, 0);
                Grid.SetColumn(productPhoto, 0);
                productPhoto.SetBinding(ProductPhoto.PhotoSourceProperty, new Binding("ImageUrl"));
                swipeItemsTemplate.Children.Add(productPhoto);

                BoxView busyOverlay = new BoxView();
                Grid.SetRow(busyOverlay, 0);
                // The overlay sits in column 1 and spans three rows starting at row 0.
                Grid.SetRowSpan(busyOverlay, 3);
                Grid.SetColumn(busyOverlay, 1);
                // The overlay shows only while the row's IsExecuting value, passed through
                // VisibilityConverter, makes it visible; it is styled through the dynamic
                // WhiteTransparent resource.
                busyOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExecuting", converter: (IValueConverter)FindStaticResource("VisibilityConverter")));
                busyOverlay.SetDynamicResource(VisualElement.StyleProperty, "WhiteTransparent");
                swipeItemsTemplate.Children.Add(busyOverlay);

                Grid detailsGrid = new Grid();
                Grid.SetRow(detailsGrid, 1);
                // "*,Auto" gives the text column all remaining width and sizes column 1 to the
                // quantity view placed in it; spacing is zeroed in both directions.
                detailsGrid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,Auto"));
                detailsGrid.ColumnSpacing = 0.0;
                detailsGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto,Auto"));
                detailsGrid.RowSpacing = 0.0;

                Label titleLabel = new Label();
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 0);
                Grid.SetColumnSpan(titleLabel, 2);
                // The font size set directly here takes precedence over any FontSize setter in
                // LargeLabelStyle, since explicitly set values override style setters.
                titleLabel.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("Small"));
                titleLabel.Style = (Style)FindStaticResource("LargeLabelStyle");
                titleLabel.SetBinding(Label.TextProperty, new Binding("ProductTitle"));
                detailsGrid.Children.Add(titleLabel);

                StackLayout flagsLayout = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(flagsLayout, 1);
                Grid.SetColumn(flagsLayout, 0);
                // Each flag label shows or hides on its own, according to its property, so the
                // stack can hold anywhere from zero to three visible lines.
                flagsLayout.Children.Add(CreateFlagLabel("IsBarCodeEditable"));
                flagsLayout.Children.Add(CreateFlagLabel("IsCaligraphied"));
                flagsLayout.Children.Add(CreateFlagLabel("HasInstructions"));
                detailsGrid.Children.Add(flagsLayout);

                StackLayout colorLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(colorLayout, 2);
                Grid.SetColumn(colorLayout, 0);

                StackLayout colorValueLayout = new StackLayout {
                    Margin = new Thickness(0.0, 0.0, 3.0, 0.0),
                    Orientation = StackOrientation.Vertical
                };
                colorValueLayout.Children.Add(new Label { Text = (string)FindStaticResource("LabelStyle") });
                Label colorLabel = new Label();
                colorLabel.SetBinding(Label.TextProperty, new Binding("Color"));
                colorValueLayout.Children.Add(colorLabel);
                colorLayout.Children.Add(colorValueLayout);

                StackLayout barCodeLayout = new StackLayout();
                // Visibility depends on IsColorshadeEditable read from the named grid, not from
                // the row data, so all rows' bar code blocks follow the same source.
                barCodeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsColorshadeEditable", source: FindReference(nameScope, "swipeItemsTemplate")));
                barCodeLayout.Orientation = StackOrientation.Vertical;
                barCodeLayout.Children.Add(new Label { Text = (string)FindStaticResource("LabelStyle") });
                barCodeLayout.Children.Add(CreateFormattedLabel("BarCode"));
                colorLayout.Children.Add(barCodeLayout);
                detailsGrid.Children.Add(colorLayout);

                StackLayout codesLayout = new StackLayout();
                Grid.SetRow(codesLayout, 3);
                Grid.SetColumnSpan(codesLayout, 2);
                // This block uses the same IsColorshadeEditable source as the bar code block, so
                // the two show and hide together.
                codesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsColorshadeEditable", source: FindReference(nameScope, "swipeItemsTemplate")));
                codesLayout.Orientation = StackOrientation.Horizontal;

                StackLayout firstCodeLayout = new StackLayout {
                    Margin = new Thickness(3.0, 0.0, 3.0, 0.0),
                    Orientation = StackOrientation.Vertical
                };
                firstCodeLayout.Children.Add(new Label { Text = (string)FindStaticResource("") });
                firstCodeLayout.Children.Add(CreateFormattedLabel(""));
                codesLayout.Children.Add(firstCodeLayout);

                StackLayout productCodeLayout = new StackLayout { Orientation = StackOrientation.Vertical };
                productCodeLayout.Children.Add(new Label { Text = (string)FindStaticResource("LabelStyle") });
                productCodeLayout.Children.Add(CreateFormattedLabel("ProductCode"));
                codesLayout.Children.Add(productCodeLayout);
                detailsGrid.Children.Add(codesLayout);

                // The quantity view fills column 1 across detail rows 1 and 2, beside the flags
                // and the color block.
                ActionableQteView actionableQteView = new ActionableQteView();
                Grid.SetRow(actionableQteView, 1);
                Grid.SetRowSpan(actionableQteView, 2);
                Grid.SetColumn(actionableQteView, 1);
                // The command comes from the Qte.Planned path on the named grid, while the amount
                // shown comes from the row's own Qte.PlannedBalance.
                actionableQteView.SetBinding(ActionableQteView.ActionCommandProperty, new Binding("Qte.Planned", source: FindReference(nameScope, "swipeItemsTemplate")));
                actionableQteView.SetBinding(ActionableQteView.ActionCommandParameterProperty, new Binding("BindingContext"));
                actionableQteView.SetBinding(ActionableQteView.AmountProperty, new Binding("Qte.PlannedBalance"));
                detailsGrid.Children.Add(actionableQteView);

                swipeItemsTemplate.Children.Add(detailsGrid);
                // The nesting is grid inside swipe view inside frame; the frame that is returned
                // is the element holding the name scope.
                swipeView.Content = swipeItemsTemplate;
                frame.Content = swipeView;
                return frame;
            }

            /// <summary>
            /// Builds an icon from the Material Design Icons font, using the "file#family" form of
            /// FontFamily. The size is unboxed from the RegularIconSize resource, so that resource
            /// must be a double. The color is set as a dynamic resource, so it follows later
            /// changes to primaryColor.
            /// </summary>
            private FontImageSource CreateIcon(string glyph) {
                FontImageSource icon = new FontImageSource {
                    FontFamily = "MaterialDesignIcons-Webfont.ttf#Material Design Icons",
                    Glyph = glyph,
                    Size = (double)FindStaticResource("RegularIconSize")
                };
                icon.SetDynamicResource(FontImageSource.ColorProperty, "primaryColor");
                return icon;
            }

            /// <summary>
            /// Binds one path twice: through VisibilityConverter for IsVisible, and directly for
            /// Text, so the label shows the value it is conditioned on.
            /// </summary>
            private Label CreateFlagLabel(string path) {
                Label label = new Label();
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: (IValueConverter)FindStaticResource("VisibilityConverter")));
                label.SetBinding(Label.TextProperty, new Binding(path));
                return label;
            }

            /// <summary>
            /// Looks up BarcodeStringFormat again on every call and applies it as the binding's
            /// StringFormat to whatever path is passed in, not only BarCode.
            /// </summary>
            private Label CreateFormattedLabel(string path) {
                Label label = new Label();
                label.SetBinding(Label.TextProperty, new Binding {
                    Path = path,
                    StringFormat = (string)FindStaticResource("BarcodeStringFormat")
                });
                return label;
            }

            /// <summary>
            /// Returns the first match found by walking parentValues in order, so a nearer parent's
            /// key hides the same key in outer parents and in the application.
            /// </summary>
            private object FindStaticResource(string key) {
                foreach (object parent in parentValues) {
                    // IsResourcesCreated is tested before Resources, so a parent that has no
                    // dictionary of its own is skipped rather than given an empty one.
                    if (parent is IResourcesProvider provider && provider.IsResourcesCreated && provider.Resources.TryGetValue(key, out object value)) {
                        return value;
                    }
                }
                // Application.Current may be null; in that case the application resources are
                // skipped and the lookup falls through to the exception.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue)) {
                    return appValue;
                }
                // A key absent at every level throws, which aborts LoadDataTemplate instead of
                // leaving a property unset.
                throw new KeyNotFoundException(key);
            }

            /// <summary>
            /// Resolves a name first in the template's own scope, then in each parent's scope in
            /// parentValues order, returning the first non-null hit.
            /// </summary>
            private object FindReference(INameScope nameScope, string name) {
                object value = nameScope.FindByName(name);
                if (value != null) {
                    return value;
                }
                foreach (object parent in parentValues) {
                    if (parent is BindableObject bindable) {
                        // Parents that are not BindableObject, or that have no name scope, are
                        // passed over through the type test and the null-conditional call.
                        value = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (value != null) {
                            return value;
                        }
                    }
                }
                // The exception carries the name that was asked for, the same way
                // FindStaticResource reports the missing key.
                throw new KeyNotFoundException(name);
            }
        }
    }
}
