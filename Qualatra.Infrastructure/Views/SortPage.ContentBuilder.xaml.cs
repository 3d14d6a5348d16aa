/*
 * Builds a grid in code with an icon in column 0 and a text label in column 1, plus a single-tap
 * gesture that runs a command taken from a named element. ContentBuilder resolves resource keys
 * and element names by walking ParentValues before any fallback. Both lookups throw
 * KeyNotFoundException when nothing matches, so BuildContent fails unless the needed entries are
 * reachable. PageScope only holds context values and the owning page.
 */
using System.Collections.Generic;
using App.Resources;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Qualatra.Infrastructure.Views {
    public partial class SortPage : PopupPage {
        private sealed class ContentBuilder {
            internal object[] ParentValues;

            internal object BuildContent()
            {
                string glyph = ResourceStrings.GetString(8912);

                var grid = new Grid();
                grid.Padding = (Thickness)FindResource(ResourceStrings.GetString(8916));
                grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter()
                    .ConvertFromInvariantString(ResourceStrings.GetString(9170));

                // The command binding's source is the element FindReference locates, while the
                // parameter binding has no source and so resolves against the grid's own
                // BindingContext.
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding(ResourceStrings.GetString(9177), source: FindReference(ResourceStrings.GetString(9147))));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(ResourceStrings.GetString(9094)));
                grid.GestureRecognizers.Add(tap);

                var icon = new FontImageSource
                {
                    FontFamily = ResourceStrings.GetString(9109),
                    Glyph = glyph,
                    Size = (double)new FontSizeConverter().ConvertFromInvariantString(ResourceStrings.GetString(9060))
                };
                // The first resource is used under the light theme and the second under the dark
                // theme.
                icon.SetOnAppTheme<object>(FontImageSource.ColorProperty,
                    FindResource(ResourceStrings.GetString(9065)),
                    FindResource(ResourceStrings.GetString(9029)));

                var image = new Image();
                Grid.SetColumn(image, 0);
                image.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(9096)));
                image.Source = icon;
                grid.Children.Add(image);

                // The 10-unit left margin keeps the label text from touching the icon in the
                // neighbouring column.
                var label = new Label { Margin = new Thickness(10, 0, 0, 0) };
                Grid.SetColumn(label, 1);
                label.SetBinding(Label.TextProperty, new Binding(ResourceStrings.GetString(8994)));
                grid.Children.Add(label);

                return grid;
            }

            /// <summary>
            /// First match wins: parents are tried in array order, and only VisualElement entries
            /// with a non-null Resources dictionary count, then Application.Current.Resources; a
            /// key found nowhere throws.
            /// </summary>
            private object FindResource(string key)
            {
                if (ParentValues != null)
                {
                    foreach (object parent in ParentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                throw new KeyNotFoundException(key);
            }

            /// <summary>
            /// Only BindableObject entries with an attached name scope are searched, and a null
            /// result moves on to the next parent; there is no application fallback, so an
            /// unmatched name throws.
            /// </summary>
            private object FindReference(string name)
            {
                if (ParentValues != null)
                {
                    foreach (object parent in ParentValues)
                    {
                        if (parent is BindableObject bindable)
                        {
                            INameScope scope = NameScope.GetNameScope(bindable);
                            object found = scope?.FindByName(name);
                            if (found != null)
                                return found;
                        }
                    }
                }
                throw new KeyNotFoundException(name);
            }
        }

        private sealed partial class PageScope {
            internal object[] ContextValues;
            internal SortPage Page;

            /// <summary>
            /// Both fields stay null until assigned elsewhere.
            /// </summary>
            public PageScope()
            {
            }
        }
    }
}
