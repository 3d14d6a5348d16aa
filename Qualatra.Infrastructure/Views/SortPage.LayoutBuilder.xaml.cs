/*
 * Builds in code one row of the sort popup: a themed font icon in column 0 and a bound text label
 * in column 1, inside a grid that runs a command when tapped. Resource and name lookups search the
 * ParentValues entries in order. If no entry has a resource, the lookup falls back to the
 * application's resources; if no entry has a name, it returns null. Keys and binding paths come
 * from ResourceStrings by numeric id.
 */
using System.Collections.Generic;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Prism.Ioc;
using Xamarin.Essentials;
using App.Resources;

namespace Qualatra.Infrastructure.Views
{
    public partial class SortPage : PopupPage
    {
        private sealed partial class LayoutBuilder
        {
            internal object BuildLayout()
            {
                var grid = new Grid();
                // The grid gets its own empty name scope, so FindByName can check the grid first
                // and then move on to the parents.
                NameScope.SetNameScope(grid, new NameScope());
                grid.Padding = (Thickness)FindResource(ResourceStrings.GetString(14416));
                grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(ResourceStrings.GetString(14670));

                var tapGesture = new TapGestureRecognizer();
                // The command source is looked up once, while the row is built, not again when a
                // tap happens.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding(ResourceStrings.GetString(14677), source: FindByName(grid, ResourceStrings.GetString(14647))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ResourceStrings.GetString(14594));
                tapGesture.NumberOfTapsRequired = 1;
                grid.GestureRecognizers.Add(tapGesture);

                var image = new Image();
                Grid.SetColumn(image, 0);
                // The icon's visibility is bound separately, so a row can hide its icon and still
                // show its label.
                image.SetBinding(VisualElement.IsVisibleProperty, ResourceStrings.GetString(14596));

                var icon = new FontImageSource
                {
                    FontFamily = ResourceStrings.GetString(14609),
                    Glyph = ResourceStrings.GetString(14412),
                    Size = (double)new FontSizeConverter().ConvertFromInvariantString(ResourceStrings.GetString(15072))
                };
                // The first color is used for the light app theme and the second for the dark one.
                icon.SetAppThemeColor(FontImageSource.ColorProperty,
                    (Color)FindResource(ResourceStrings.GetString(15077)),
                    (Color)FindResource(ResourceStrings.GetString(15041)));
                image.Source = icon;
                grid.Children.Add(image);

                var label = new Label();
                Grid.SetColumn(label, 1);
                // A left margin of 10 keeps the text away from the icon column.
                label.Margin = new Thickness(10, 0, 0, 0);
                label.SetBinding(Label.TextProperty, ResourceStrings.GetString(15070));
                grid.Children.Add(label);

                return grid;
            }

            /// <summary>
            /// The first matching entry in ParentValues wins, so their order sets which resource
            /// takes precedence.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var value in ParentValues)
                {
                    if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                        return resource;
                }
                // This fallback reads the key directly with no existence check.
                return Application.Current.Resources[key];
            }

            private object FindByName(Grid grid, string name)
            {
                var candidates = new List<object> { grid };
                candidates.AddRange(ParentValues);
                foreach (var value in candidates)
                {
                    if (value is BindableObject bindable)
                    {
                        // An element with no name scope gives null here and is skipped.
                        var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                // Null means that no scope in the chain, the grid included, defines the name.
                return null;
            }
        }

        private sealed partial class LayoutBuilder2
        {
            internal object[] ParentValues;
            internal SortPage Page;
        }
    }
}
