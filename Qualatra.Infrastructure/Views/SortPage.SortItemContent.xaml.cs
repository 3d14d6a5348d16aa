/*
 * Builds in code a tappable row for a sort list: a grid with an icon column and a text column,
 * where tapping runs a command found on a named element of the page. The check icon's visibility
 * and the label's text are bound to the row's data. Styled values are resolved through
 * LookupResource, which prefers the page's resources over the application's.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using App.Resources;

namespace Qualatra.Infrastructure.Views
{
    public partial class SortPage : PopupPage
    {
        private View BuildSortItemContent()
        {
            var grid = new Grid();
            grid.Padding = (Thickness)LookupResource(ResourceStrings.GetString(16371));
            // Column widths are parsed with the converter XAML uses, so the resource string must
            // use XAML column-definition syntax.
            grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter()
                .ConvertFromInvariantString(ResourceStrings.GetString(14577));

            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding(ResourceStrings.GetString(14580), source: this.FindByName<object>(ResourceStrings.GetString(14550))));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(ResourceStrings.GetString(14501)));
            tapGesture.NumberOfTapsRequired = 1;
            grid.GestureRecognizers.Add(tapGesture);

            var checkImage = new Image();
            Grid.SetColumn(checkImage, 0);
            checkImage.SetBinding(VisualElement.IsVisibleProperty, ResourceStrings.GetString(14503));

            var checkIcon = new FontImageSource
            {
                FontFamily = ResourceStrings.GetString(14512),
                Glyph = ResourceStrings.GetString(16367),
                Size = (double)new FontSizeConverter().ConvertFromInvariantString(ResourceStrings.GetString(14467))
            };
            // The first resource is used under the light theme and the second under the dark
            // theme.
            checkIcon.SetOnAppTheme<object>(FontImageSource.ColorProperty,
                LookupResource(ResourceStrings.GetString(14468)),
                LookupResource(ResourceStrings.GetString(14432)));
            checkImage.Source = checkIcon;
            grid.Children.Add(checkImage);

            var titleLabel = new Label();
            Grid.SetColumn(titleLabel, 1);
            titleLabel.Margin = new Thickness(10, 0, 0, 0);
            titleLabel.SetBinding(Label.TextProperty, ResourceStrings.GetString(14401));
            grid.Children.Add(titleLabel);

            return grid;
        }

        /// <summary>
        /// A page-level entry overrides an application-wide entry with the same key. If neither
        /// dictionary has the key, the application dictionary's indexer throws.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
