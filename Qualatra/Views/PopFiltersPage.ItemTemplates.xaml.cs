/*
 * Builds in code two card-style item templates, one showing an icon glyph bound to IconName beside
 * a description and one showing only the description. Both wrap their content in a SwipeView
 * inside a Frame styled by "CardViewLight3". FindStaticResource supplies the fixed colour and
 * image style.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopFiltersPage
    {
        private DataTemplate CreateIconItemTemplate()
        {
            // The factory runs for every item the template creates, so each item gets its own
            // Frame, Grid and bindings.
            return new DataTemplate(() =>
            {
                var frame = new Frame();
                // This is a dynamic reference, so the card style follows later changes to
                // "CardViewLight3", unlike the colour and image style, which are read only when an
                // item is built.
                frame.SetDynamicResource(VisualElement.StyleProperty, "CardViewLight3");

                // The Auto column shrinks to the icon's width, and the Star column gives the label
                // all remaining space.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var iconSource = new FontImageSource
                {
                    FontFamily = "FAS",
                    Color = (Color)FindStaticResource("TextColor")
                };
                iconSource.SetBinding(FontImageSource.GlyphProperty, "IconName");

                var image = new Image
                {
                    Style = (Style)FindStaticResource("ImageNormalButton"),
                    Source = iconSource
                };
                Grid.SetColumn(image, 0);
                grid.Children.Add(image);

                var label = new Label { VerticalOptions = LayoutOptions.Center };
                // Both templates expect each bound item to expose Value.Description.
                label.SetBinding(Label.TextProperty, "Value.Description");
                Grid.SetColumn(label, 1);
                grid.Children.Add(label);

                frame.Content = new SwipeView { Content = grid };
                return frame;
            });
        }

        private DataTemplate CreateTextItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var frame = new Frame();
                frame.SetDynamicResource(VisualElement.StyleProperty, "CardViewLight3");

                var label = new Label { VerticalTextAlignment = TextAlignment.Center };
                label.SetBinding(Label.TextProperty, "Value.Description");

                var grid = new Grid();
                grid.Children.Add(label);

                frame.Content = new SwipeView { Content = grid };
                return frame;
            });
        }

        private object FindStaticResource(string key)
        {
            // Page-level resources take precedence over application resources with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // This returns null when there is no current Application.
            return Application.Current?.Resources[key];
        }
    }
}
