/*
 * Builds a tappable row for a sort option: a two-column grid with an icon beside a text label, all
 * bound to the row's binding context. A tap runs a command found on a named element of the page
 * and passes a property of the row's context as its parameter. Keys, paths and sizes come from
 * ResourceStrings lookups, and styling values resolve through LookupStaticResource.
 */
using App.Resources;
using Xamarin.Forms;

namespace Qualatra.Infrastructure.Views {
    public partial class SortPage : Rg.Plugins.Popup.Pages.PopupPage {

        private View BuildSortOptionView() {
            string glyph = ResourceStrings.GetString(15758);

            var grid = new Grid();
            grid.Padding = (Thickness) LookupStaticResource(ResourceStrings.GetString(15762));
            // Column widths are parsed from a string by the same converter XAML uses for a
            // ColumnDefinitions attribute.
            grid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(ResourceStrings.GetString(16016)));

            var tap = new TapGestureRecognizer();
            // The command comes from the named element, not the row's context, so every row shares
            // one command.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(ResourceStrings.GetString(16023), source: FindByName(ResourceStrings.GetString(15993))));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(ResourceStrings.GetString(15940)));
            tap.NumberOfTapsRequired = 1;
            grid.GestureRecognizers.Add(tap);

            var icon = new Image();
            Grid.SetColumn(icon, 0);
            icon.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(15942)));

            var iconSource = new FontImageSource();
            iconSource.FontFamily = ResourceStrings.GetString(15955);
            iconSource.Glyph = glyph;
            iconSource.Size = (double) new FontSizeConverter().ConvertFromInvariantString(ResourceStrings.GetString(15906));
            // Picks the first color under the light theme and the second under the dark theme.
            iconSource.SetAppThemeColor(
                FontImageSource.ColorProperty,
                (Color) LookupStaticResource(ResourceStrings.GetString(15911)),
                (Color) LookupStaticResource(ResourceStrings.GetString(15875)));
            icon.Source = iconSource;
            grid.Children.Add(icon);

            var label = new Label();
            Grid.SetColumn(label, 1);
            label.Margin = new Thickness(10, 0, 0, 0);
            label.SetBinding(Label.TextProperty, new Binding(ResourceStrings.GetString(16352)));
            grid.Children.Add(label);

            return grid;
        }

        /// <summary>
        /// Page-level resources take precedence, and the application's dictionary is searched only
        /// when the page has none or lacks the key.
        /// </summary>
        private object LookupStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
