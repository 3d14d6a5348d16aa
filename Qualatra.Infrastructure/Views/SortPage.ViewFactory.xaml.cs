/*
 * A popup page that loads its layout from XAML, and a nested factory that builds one tappable row
 * in code. The row is a grid holding an icon image in column 0 and a text label in column 1. Its
 * tap command is bound to an object looked up by name on the page. Padding and icon colours come
 * from FindResource, which searches the Arguments elements, then the page, then the application.
 * Page must be set on the factory before BuildView runs, because BuildView calls Page.FindByName
 * directly.
 */
using System.Text;
using App.Resources;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Grid = Xamarin.Forms.Grid;

namespace Qualatra.Infrastructure.Views
{
    public partial class SortPage : PopupPage
    {
        private PopupPage popupPage;

        public SortPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// LoadFromXaml must run first, because FindByName can only see the elements that the
        /// loaded XAML registers.
        /// </summary>
        private void InitializeComponent()
        {
            this.LoadFromXaml(typeof(SortPage));
            popupPage = this.FindByName<PopupPage>(ResourceStrings.GetString(9740));
        }

        private sealed class ViewFactory
        {
            /// <summary>
            /// These are searched by FindResource before the page, in array order; entries that are
            /// not a VisualElement are skipped.
            /// </summary>
            internal object[] Arguments;
            internal SortPage Page;

            internal object BuildView()
            {
                string glyph = ResourceStrings.GetString(9746);

                var grid = new Grid();
                // Giving the grid its own name scope keeps names used inside each built row
                // separate from the page's names.
                NameScope.SetNameScope(grid, new NameScope());
                grid.Padding = (Thickness)FindResource(ResourceStrings.GetString(9750));
                // The string is parsed the way a XAML ColumnDefinitions attribute is, so it should
                // define at least the two columns used below.
                grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter()
                    .ConvertFromInvariantString(ResourceStrings.GetString(10004));

                var tapGesture = new TapGestureRecognizer();
                object commandSource = Page.FindByName<object>(ResourceStrings.GetString(8445));
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding(ResourceStrings.GetString(10011), source: commandSource));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                    new Binding(ResourceStrings.GetString(8392)));
                tapGesture.NumberOfTapsRequired = 1;
                grid.GestureRecognizers.Add(tapGesture);

                var image = new Image();
                Grid.SetColumn(image, 0);
                image.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(8394)));

                var icon = new FontImageSource();
                icon.FontFamily = ResourceStrings.GetString(8407);
                icon.Glyph = glyph;
                icon.Size = (double)new FontSizeConverter().ConvertFromInvariantString(ResourceStrings.GetString(8358));
                // The first resource applies under the light app theme and the second under the
                // dark theme.
                icon.SetOnAppTheme<object>(FontImageSource.ColorProperty,
                    FindResource(ResourceStrings.GetString(8363)),
                    FindResource(ResourceStrings.GetString(8327)));
                image.Source = icon;
                grid.Children.Add(image);

                var label = new Label();
                Grid.SetColumn(label, 1);
                label.Margin = new Thickness(10d, 0d, 0d, 0d);
                label.SetBinding(Label.TextProperty, new Binding(ResourceStrings.GetString(8292)));
                grid.Children.Add(label);

                return grid;
            }

            /// <summary>
            /// The first match wins, so a key defined on both the page and the application returns
            /// the page's value; if no owner has the key, the result is null.
            /// </summary>
            private object FindResource(string key)
            {
                if (Arguments != null)
                {
                    foreach (object parent in Arguments)
                    {
                        if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                }

                if (Page != null && Page.Resources.TryGetValue(key, out object pageValue))
                {
                    return pageValue;
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }

                return null;
            }
        }

        private sealed partial class BuildContext
        {
            internal object[] Arguments;
            internal SortPage Page;
        }
    }
}
