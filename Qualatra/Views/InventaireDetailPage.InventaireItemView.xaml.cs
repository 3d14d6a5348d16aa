/*
 * Builds in code the visual tree for one item of the page's list: a Frame holding a SwipeView,
 * whose content is a four-row Grid of bound labels, an indicator and an ActionableQteView. Swipe
 * and quantity commands bind against an object looked up by name on the page, while labels bind
 * against the item's own binding context. Styles, converters, sizes and caption texts come from
 * FindStaticResource, which throws if a key is missing, so every key it is given must exist before
 * a view is built. Names, keys and binding paths are all resolved at run time through
 * ProtectedStrings.Get.
 */
using System.Collections.Generic;
using Qualatra.Controls;
using Qualatra.Core.Helpers;
using Qualatra.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace Qualatra.Views
{
    public partial class InventaireDetailPage : ListingBasePage
    {
        /// <summary>
        /// Each call builds a new, independent tree. Calls share nothing except the resources and
        /// the page-level source they look up.
        /// </summary>
        private object CreateInventaireItemView()
        {
            var frame = new Frame();
            var swipeView = new SwipeView();
            var grid = new Grid();

            // The name scope belongs to this frame, so the grid's name is registered once per tree
            // and does not clash with other item views built by later calls.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);
            string gridName = ProtectedStrings.Get(2027);
            ((INameScope)nameScope).RegisterName(gridName, grid);
            // StyleId takes the registered name only when nothing has set it yet.
            if (grid.StyleId == null)
            {
                grid.StyleId = gridName;
            }

            // A static lookup is resolved once here, so later changes to this resource do not
            // restyle the frame, unlike the SetDynamicResource calls below.
            frame.Style = (Style)FindStaticResource(ProtectedStrings.Get(2021));

            // Left swipe: delete
            var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
            // Because the mode is Execute, a completed left swipe runs the delete command directly
            // instead of leaving the item revealed.
            var deleteItem = new SwipeItem();
            deleteItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, ProtectedStrings.Get(1587));
            // The command comes from the named page-level source, but the parameter on the next
            // line binds against the item's context, so each row passes its own value.
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding(ProtectedStrings.Get(1607), source: FindReferencedSource()));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, ProtectedStrings.Get(1653));
            deleteItem.Text = Constants.siDelete;
            deleteItem.IconImageSource = CreateIcon(ProtectedStrings.Get(2015));
            leftItems.Add(deleteItem);
            swipeView.LeftItems = leftItems;

            // Right swipe: toggle and edit
            var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };

            // Background and text both bind to the same item path through two different
            // converters, so this item's colour and label follow that one value.
            var toggleItem = new SwipeItem();
            toggleItem.SetBinding(SwipeItem.BackgroundColorProperty, new Binding(ProtectedStrings.Get(1513), converter: (IValueConverter)FindStaticResource(ProtectedStrings.Get(1467))));
            toggleItem.SetBinding(MenuItem.CommandProperty, new Binding(ProtectedStrings.Get(1504), source: FindReferencedSource()));
            toggleItem.SetBinding(MenuItem.CommandParameterProperty, ProtectedStrings.Get(1653));
            toggleItem.SetBinding(MenuItem.TextProperty, new Binding(ProtectedStrings.Get(1513), converter: (IValueConverter)FindStaticResource(ProtectedStrings.Get(1282))));
            toggleItem.IconImageSource = CreateIcon(ProtectedStrings.Get(2003));
            rightItems.Add(toggleItem);

            var editItem = new SwipeItem();
            editItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, ProtectedStrings.Get(1327));
            editItem.SetBinding(MenuItem.CommandProperty, new Binding(ProtectedStrings.Get(1329), source: FindReferencedSource()));
            editItem.SetBinding(MenuItem.CommandParameterProperty, ProtectedStrings.Get(1653));
            // No converter is used, so the bound value is applied directly to IsVisible. This is
            // the same path that drives the toggle item.
            editItem.SetBinding(SwipeItem.IsVisibleProperty, ProtectedStrings.Get(1513));
            editItem.Text = Constants.siEdit;
            editItem.IconImageSource = CreateIcon(ProtectedStrings.Get(2007));
            rightItems.Add(editItem);
            swipeView.RightItems = rightItems;

            // The row and column definitions are parsed from strings by the same converters XAML
            // uses. The children below place content up to column 2 and row 3, so these strings
            // must give at least three columns and four rows.
            grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(ProtectedStrings.Get(1360));
            grid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(ProtectedStrings.Get(1367));

            // The indicator fills column 2 across all four rows. Its visibility comes from a
            // converter applied to the same item path as the toggle.
            var indicator = new BoxView();
            Grid.SetRow(indicator, 0);
            Grid.SetRowSpan(indicator, 4);
            Grid.SetColumn(indicator, 2);
            indicator.SetBinding(VisualElement.IsVisibleProperty, new Binding(ProtectedStrings.Get(1513), converter: (IValueConverter)FindStaticResource(ProtectedStrings.Get(1403))));
            indicator.SetDynamicResource(VisualElement.StyleProperty, ProtectedStrings.Get(1152));
            grid.Children.Add(indicator);

            var titleLabel = new Label();
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.Style = (Style)FindStaticResource(ProtectedStrings.Get(1182));
            titleLabel.SetBinding(Label.TextProperty, ProtectedStrings.Get(1194));
            grid.Children.Add(titleLabel);

            // Each reference line hides itself through CreateOptionalLabel, so missing values take
            // no space in the stack.
            var referencesLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(referencesLayout, 1);
            Grid.SetColumn(referencesLayout, 0);
            referencesLayout.Children.Add(CreateOptionalLabel(ProtectedStrings.Get(1242)));
            referencesLayout.Children.Add(CreateOptionalLabel(ProtectedStrings.Get(1239)));
            referencesLayout.Children.Add(CreateOptionalLabel(ProtectedStrings.Get(1273)));
            grid.Children.Add(referencesLayout);

            var firstDetailsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(firstDetailsLayout, 2);
            Grid.SetColumn(firstDetailsLayout, 0);

            var firstColumn = new StackLayout { Orientation = StackOrientation.Vertical };
            firstColumn.Children.Add(CreateCaptionLabel(ProtectedStrings.Get(1055)));
            var firstValue = new Label();
            firstValue.SetBinding(Label.TextProperty, ProtectedStrings.Get(1068));
            firstColumn.Children.Add(firstValue);
            firstDetailsLayout.Children.Add(firstColumn);

            var secondColumn = new StackLayout();
            // This visibility binds to the named page-level source rather than the item, so it
            // switches for every item view at once.
            secondColumn.SetBinding(VisualElement.IsVisibleProperty, new Binding(ProtectedStrings.Get(1060), source: FindReferencedSource()));
            secondColumn.Orientation = StackOrientation.Vertical;
            secondColumn.Children.Add(CreateCaptionLabel(ProtectedStrings.Get(1088)));
            secondColumn.Children.Add(CreateFormattedLabel(ProtectedStrings.Get(1127)));
            firstDetailsLayout.Children.Add(secondColumn);
            grid.Children.Add(firstDetailsLayout);

            var quantitiesLayout = new StackLayout();
            // No column is set, so this row sits in column 0 beneath the first details.
            Grid.SetRow(quantitiesLayout, 3);
            quantitiesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(ProtectedStrings.Get(1060), source: FindReferencedSource()));
            quantitiesLayout.Orientation = StackOrientation.Horizontal;

            var thirdColumn = new StackLayout { Orientation = StackOrientation.Vertical };
            thirdColumn.Children.Add(CreateCaptionLabel(ProtectedStrings.Get(1136)));
            thirdColumn.Children.Add(CreateFormattedLabel(ProtectedStrings.Get(908)));
            quantitiesLayout.Children.Add(thirdColumn);

            var fourthColumn = new StackLayout { Orientation = StackOrientation.Vertical };
            fourthColumn.Children.Add(CreateCaptionLabel(ProtectedStrings.Get(897)));
            fourthColumn.Children.Add(CreateFormattedLabel(ProtectedStrings.Get(925)));
            quantitiesLayout.Children.Add(fourthColumn);
            grid.Children.Add(quantitiesLayout);

            // The quantity view occupies column 1, rows 1 to 3, beside the text stacks in column
            // 0.
            var qteView = new ActionableQteView();
            Grid.SetRow(qteView, 1);
            Grid.SetRowSpan(qteView, 3);
            Grid.SetColumn(qteView, 1);
            qteView.SetBinding(ActionableQteView.ActionCommandProperty, new Binding(ProtectedStrings.Get(916), source: FindReferencedSource()));
            qteView.SetBinding(ActionableQteView.ActionCommandParameterProperty, ProtectedStrings.Get(1653));
            qteView.SetBinding(ActionableQteView.AmountProperty, ProtectedStrings.Get(949));
            grid.Children.Add(qteView);

            // Grid goes inside the SwipeView, which goes inside the frame. The frame is returned
            // because it is the root and holds the name scope.
            swipeView.Content = grid;
            frame.Content = swipeView;
            return frame;
        }

        /// <summary>
        /// Renders a font glyph as an icon. The size resource is unboxed to double, so it must be
        /// stored as a double. The colour is dynamic, so it follows later changes to that resource.
        /// </summary>
        private FontImageSource CreateIcon(string glyph)
        {
            var icon = new FontImageSource
            {
                FontFamily = ProtectedStrings.Get(1655),
                Glyph = glyph,
                Size = (double)FindStaticResource(ProtectedStrings.Get(1432))
            };
            icon.SetDynamicResource(FontImageSource.ColorProperty, ProtectedStrings.Get(1431));
            return icon;
        }

        /// <summary>
        /// Visibility and text bind to the same path, and the converter decides from that value
        /// whether the label shows.
        /// </summary>
        private Label CreateOptionalLabel(string path)
        {
            var label = new Label();
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: (IValueConverter)FindStaticResource(ProtectedStrings.Get(1214))));
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// textKey is a resource key, not a binding path. The caption is read once and does not
        /// change with the item.
        /// </summary>
        private Label CreateCaptionLabel(string textKey)
        {
            var label = new Label();
            label.SetDynamicResource(VisualElement.StyleProperty, ProtectedStrings.Get(1035));
            label.Text = (string)FindStaticResource(textKey);
            return label;
        }

        /// <summary>
        /// A format string from resources is applied to the bound value each time it changes.
        /// </summary>
        private Label CreateFormattedLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: (string)FindStaticResource(ProtectedStrings.Get(1117))));
            return label;
        }

        /// <summary>
        /// The lookup runs on each call, so the name must be registered on the page before item
        /// views are built.
        /// </summary>
        private object FindReferencedSource()
        {
            return this.FindByName<object>(ProtectedStrings.Get(1656));
        }

        /// <summary>
        /// Page resources are checked before application resources, so a page-level key takes
        /// precedence over an application-level one with the same name.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            throw new KeyNotFoundException(key);
        }
    }
}
