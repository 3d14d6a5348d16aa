/*
 * Builds filter list items in code, each as a Frame whose content is a SwipeView wrapping a Grid.
 * Three builders fill the grid differently (icon plus caption, caption only, caption with a
 * converted colour) and all share CreateItemFrame for naming and styling. Bindings are given as
 * path strings, and style, colour and converter objects are looked up by key through FindResource,
 * page resources first, then application resources.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Extensions;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    public partial class PopFiltersPage
    {

        int slNavCounter = 0;

        public PopFiltersPage()
        {
            InitializeComponent();
        }

        // Filter item showing a font icon next to its caption.
        View CreateIconFilterItem(string frameStyleKey, string gridName, string columnDefinitions,
            string iconStyleKey, string iconFontFamily, string glyphPath, string iconColorKey, string textPath)
        {
            var grid = new Grid();
            var frame = CreateItemFrame(frameStyleKey, gridName, grid);

            // Parses a XAML-style width list, so "Auto,*" gives two columns: the icon goes in
            // column 0 and the caption in column 1.
            grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter()
                .ConvertFromInvariantString(columnDefinitions);

            var icon = new Image();
            Grid.SetColumn(icon, 0);
            icon.Style = (Style)FindResource(iconStyleKey);

            var iconSource = new FontImageSource { FontFamily = iconFontFamily };
            iconSource.SetBinding(FontImageSource.GlyphProperty, glyphPath);
            // Unboxing requires the key to resolve to a Color; a missing key yields null and the
            // cast throws.
            iconSource.Color = (Color)FindResource(iconColorKey);
            icon.Source = iconSource;
            grid.Children.Add(icon);

            var label = new Label();
            Grid.SetColumn(label, 1);
            label.SetBinding(Label.TextProperty, textPath);
            label.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(label);

            // The grid goes inside the SwipeView rather than directly in the frame; both other
            // builders follow the same layering.
            frame.Content = new SwipeView { Content = grid };
            return frame;
        }

        // Filter item showing only its caption.
        View CreateTextFilterItem(string frameStyleKey, string gridName, string textPath, TextAlignment verticalTextAlignment)
        {
            var grid = new Grid();
            var frame = CreateItemFrame(frameStyleKey, gridName, grid);

            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            label.VerticalTextAlignment = verticalTextAlignment;
            grid.Children.Add(label);

            frame.Content = new SwipeView { Content = grid };
            return frame;
        }

        // Filter item whose caption colour is bound through a converter.
        View CreateColoredTextFilterItem(string frameStyleKey, string gridName, TextAlignment horizontalTextAlignment,
            string textPath, string colorConverterKey, string colorPath, TextAlignment verticalTextAlignment)
        {
            var grid = new Grid();
            var frame = CreateItemFrame(frameStyleKey, gridName, grid);

            var label = new Label();
            Grid.SetRow(label, 0);
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.HorizontalTextAlignment = horizontalTextAlignment;
            label.SetBinding(Label.TextProperty, textPath);
            label.SetBinding(Label.TextColorProperty,
                new Binding(colorPath, converter: (IValueConverter)FindResource(colorConverterKey)));
            label.VerticalTextAlignment = verticalTextAlignment;
            grid.Children.Add(label);

            frame.Content = new SwipeView { Content = grid };
            return frame;
        }

        Frame CreateItemFrame(string frameStyleKey, string gridName, Grid grid)
        {
            var frame = new Frame();
            var scope = new NameScope();
            // A per-frame name scope lets every item register the same grid name without clashing
            // with other items or the page.
            NameScope.SetNameScope(frame, scope);
            ((INameScope)scope).RegisterName(gridName, grid);
            // Matches what x:Name does in XAML by exposing the name as StyleId, without
            // overwriting one already set.
            if (grid.StyleId == null)
                grid.StyleId = gridName;
            // A dynamic resource reference keeps the frame's style in step if the resource under
            // that key is replaced later.
            frame.SetDynamicResource(VisualElement.StyleProperty, frameStyleKey);
            return frame;
        }

        object FindResource(string key)
        {
            // Page resources take precedence, so a key defined both here and in the application
            // resolves to the page's value.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Callers cast this result directly, so a missing key surfaces at their cast rather
            // than here.
            return null;
        }
    }
}
