/*
 * Builds, in code, one tappable two-column grid row: an icon in the first column and a bound text
 * label in the second. The tap command comes from an element looked up by name, and the icon's
 * light and dark theme colors come from resource lookups. Both lookups fall back to the objects in
 * ParentValues, so that field should be filled before CreateContent runs. Without it, names
 * resolve only in the grid's own scope and colors only in application resources.
 */
using Qualatra.Core.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Qualatra.Core.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using App.Resources;

namespace Qualatra.Infrastructure.Views
{
    public partial class SortPage : PopupPage
    {
        private sealed partial class LayoutBuilder2
        {
            /// <summary>
            /// Objects enclosing this template, searched in order whenever a name or resource
            /// lookup misses locally; when null, those searches skip straight to their last
            /// fallback.
            /// </summary>
            internal object[] ParentValues;

            internal object CreateContent()
            {
                var grid = new Grid();
                var nameScope = new NameScope();
                // The grid gets a fresh, empty scope, so FindByName(grid, ...) below finds nothing
                // there and resolves through ParentValues.
                NameScope.SetNameScope(grid, nameScope);
                grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter()
                    .ConvertFromInvariantString(ResourceStrings.GetString(15025));

                var tapGesture = new TapGestureRecognizer();
                // The explicit source makes the command path resolve on the named element rather
                // than on the row's BindingContext, while the parameter below binds against the
                // row's own data.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding(ResourceStrings.GetString(15028), source: FindByName(grid, ResourceStrings.GetString(14999))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ResourceStrings.GetString(15252));
                tapGesture.NumberOfTapsRequired = 1;
                grid.GestureRecognizers.Add(tapGesture);

                var icon = new Image();
                Grid.SetColumn(icon, 0);
                icon.SetBinding(VisualElement.IsVisibleProperty, ResourceStrings.GetString(15254));
                var iconSource = new FontImageSource
                {
                    FontFamily = ResourceStrings.GetString(15203),
                    Glyph = ResourceStrings.GetString(15021),
                    Size = (double)new FontSizeConverter().ConvertFromInvariantString(ResourceStrings.GetString(15218))
                };
                // Two resources supply the light and dark colors; if a key resolves nowhere,
                // FindResource returns null and unboxing that to Color throws.
                iconSource.SetAppThemeColor(FontImageSource.ColorProperty,
                    (Color)FindResource(ResourceStrings.GetString(15223)),
                    (Color)FindResource(ResourceStrings.GetString(15187)));
                icon.Source = iconSource;
                grid.Children.Add(icon);

                var title = new Label();
                Grid.SetColumn(title, 1);
                title.Margin = new Thickness(10, 0, 0, 0);
                title.SetBinding(Label.TextProperty, ResourceStrings.GetString(15152));
                grid.Children.Add(title);

                return grid;
            }

            private object FindByName(BindableObject root, string name)
            {
                // Checks the root's own scope first, then each parent's scope in order; the first
                // non-null hit wins and non-bindable parents are skipped.
                var value = (NameScope.GetNameScope(root) as INameScope)?.FindByName(name);
                if (value != null)
                    return value;

                if (ParentValues == null)
                    return null;

                foreach (var parent in ParentValues)
                {
                    if (!(parent is BindableObject bindable))
                        continue;

                    value = (NameScope.GetNameScope(bindable) as INameScope)?.FindByName(name);
                    if (value != null)
                        return value;
                }

                return null;
            }

            private object FindResource(string key)
            {
                if (ParentValues != null)
                {
                    foreach (var parent in ParentValues)
                    {
                        // Parents are searched before the application, so the first parent holding
                        // the key overrides any application entry with the same key.
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }
        }
    }
}
