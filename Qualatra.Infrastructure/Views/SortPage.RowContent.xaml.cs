/*
 * Builds a row view in code: a two-column grid with a themed font-glyph image in column 0 and a
 * label in column 1, both bound against the row's binding context. A single tap anywhere on the
 * grid runs a command taken from a named element of this page.
 */
using App.Resources;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

#nullable enable
namespace Qualatra.Infrastructure.Views
{
    public partial class SortPage : PopupPage
    {
        private object BuildContent()
        {
            var grid = new Grid
            {
                Padding = (Thickness)GetStaticResource(ResourceStrings.GetString(8311)),
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(ResourceStrings.GetString(8565))
            };

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The command's source is an element found by name on this page, so the command comes
            // from the page, while the parameter set next binds against the row's own context.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding(ResourceStrings.GetString(8568), source: this.FindByName<object>(ResourceStrings.GetString(8538))));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ResourceStrings.GetString(8489));
            grid.GestureRecognizers.Add(tapGesture);

            var icon = new FontImageSource
            {
                FontFamily = ResourceStrings.GetString(8500),
                Glyph = ResourceStrings.GetString(8307),
                Size = (double)new FontSizeConverter().ConvertFromInvariantString(ResourceStrings.GetString(8455))
            };
            // SetAppThemeColor takes the light-theme color first and the dark-theme color second.
            icon.SetAppThemeColor(FontImageSource.ColorProperty,
                (Color)GetStaticResource(ResourceStrings.GetString(8456)),
                (Color)GetStaticResource(ResourceStrings.GetString(8932)));

            var checkImage = new Image();
            Grid.SetColumn(checkImage, 0);
            checkImage.SetBinding(VisualElement.IsVisibleProperty, ResourceStrings.GetString(8491));
            checkImage.Source = icon;
            grid.Children.Add(checkImage);

            var label = new Label { Margin = new Thickness(10, 0, 0, 0) };
            Grid.SetColumn(label, 1);
            label.SetBinding(Label.TextProperty, ResourceStrings.GetString(8901));
            grid.Children.Add(label);

            return grid;
        }

        /// <summary>
        /// Checks this page's resources first, then falls back to the application's; the fallback
        /// indexer throws if neither holds the key.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
