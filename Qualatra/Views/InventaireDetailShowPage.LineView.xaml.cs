/*
 * Builds in code the visual template for one line of the inventory detail list: a styled Frame
 * around a Grid of labels, a red marker strip and a quantity control. Styles, converters and
 * caption texts are looked up first in the page's resources and then in the application's.
 * Bindings without an explicit source resolve against the line's own item. The amount blocks and
 * the quantity command bind to the page itself, so page-level settings and actions apply to every
 * line.
 */
using Qualatra.Controls;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventaireDetailShowPage : ListingBasePage
    {

        /// <summary>
        /// Page-level entries take precedence over application-wide ones with the same key. Callers
        /// cast the result directly, so a resource of the wrong type fails at the cast.
        /// </summary>
        private object FindResource(string key)
        {
            // The null check lets a page without its own dictionary fall straight through to the
            // application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Column 0 takes the remaining width, while columns 1 and 2 size to the quantity control
        /// and the marker. All four rows size to their content.
        /// </summary>
        private Frame CreateLineView()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var marker = new BoxView
            {
                BackgroundColor = Color.Red
            };
            // The marker's visibility is derived from the item's IsMarked through a converter.
            // Spanning rows 0 to 3 in the last column turns it into a vertical strip along the
            // right edge.
            marker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMarked", converter: (IValueConverter)FindResource("MarkerVisibilityConverter")));
            Grid.SetRow(marker, 0);
            Grid.SetRowSpan(marker, 4);
            Grid.SetColumn(marker, 2);
            grid.Children.Add(marker);

            var title = new Label
            {
                Style = (Style)FindResource("LineTitleStyle")
            };
            title.SetBinding(Label.TextProperty, new Binding("Title"));
            Grid.SetRow(title, 0);
            Grid.SetColumn(title, 0);
            // The title spans columns 0 and 1 because the quantity control in column 1 only starts
            // at row 1, so the title can use that space.
            Grid.SetColumnSpan(title, 2);
            grid.Children.Add(title);

            // Each detail label takes its visibility from the same property it displays, passed
            // through TextVisibilityConverter.
            var details = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    CreateOptionalLabel("Detail1"),
                    CreateOptionalLabel("Detail2"),
                    CreateOptionalLabel("Detail3")
                }
            };
            Grid.SetRow(details, 1);
            Grid.SetColumn(details, 0);
            grid.Children.Add(details);

            var firstValue = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new Label
                    {
                        // Captions are fixed resource strings, not bindings, so they are the same
                        // on every line.
                        Text = (string)FindResource("FirstValueCaption")
                    },
                    CreateBoundLabel("FirstValue", null)
                }
            };

            var secondValue = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new Label
                    {
                        Text = (string)FindResource("SecondValueCaption")
                    },
                    CreateBoundLabel("SecondValue", (string)FindResource("AmountFormat"))
                }
            };
            // Binding to the page's ShowAmounts rather than the item lets one page setting show or
            // hide the second value on all lines at once.
            secondValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAmounts", source: this));

            var values = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    firstValue,
                    secondValue
                }
            };
            Grid.SetRow(values, 2);
            Grid.SetColumn(values, 0);
            grid.Children.Add(values);

            var amounts = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            new Label
                            {
                                Text = (string)FindResource("ThirdValueCaption")
                            },
                            CreateBoundLabel("ThirdValue", (string)FindResource("AmountFormat"))
                        }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            new Label
                            {
                                Text = (string)FindResource("FourthValueCaption")
                            },
                            CreateBoundLabel("FourthValue", (string)FindResource("AmountFormat"))
                        }
                    }
                }
            };
            amounts.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAmounts", source: this));
            // No column is set, so this row stays in column 0 only.
            Grid.SetRow(amounts, 3);
            grid.Children.Add(amounts);

            var quantity = new ActionableQteView();
            // Source this binds the command found on the page, and the "." parameter passes the
            // whole line item, so the command knows which line was acted on.
            quantity.SetBinding(ActionableQteView.ActionCommandProperty, new Binding(nameof(ViewModelBase.CallActionCommand), source: this));
            quantity.SetBinding(ActionableQteView.ActionCommandParameterProperty, new Binding("."));
            quantity.SetBinding(ActionableQteView.AmountProperty, new Binding("Quantite"));
            // Rows 1 to 3 of column 1 place the control beside the details, values and amounts,
            // below the title.
            Grid.SetRow(quantity, 1);
            Grid.SetRowSpan(quantity, 3);
            Grid.SetColumn(quantity, 1);
            grid.Children.Add(quantity);

            return new Frame
            {
                Style = (Style)FindResource("LineFrameStyle"),
                Content = grid
            };
        }

        /// <summary>
        /// Unlike CreateBoundLabel, this must be an instance method because it reads the converter
        /// through FindResource.
        /// </summary>
        private Label CreateOptionalLabel(string path)
        {
            var label = new Label();
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: (IValueConverter)FindResource("TextVisibilityConverter")));
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        /// <summary>
        /// A null stringFormat shows the bound value unformatted, as for FirstValue, while the
        /// amount values pass the AmountFormat resource.
        /// </summary>
        private static Label CreateBoundLabel(string path, string stringFormat)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }

    }
}
