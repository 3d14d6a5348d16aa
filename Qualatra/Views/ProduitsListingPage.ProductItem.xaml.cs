/*
 * Builds in code the visual tree for one product list item: a Frame holding a SwipeView whose
 * content is a two-column grid with a photo and a stack of detail rows. Delete, edit and
 * long-press commands bind to an element of the page found by name. Every other path-only binding
 * resolves against the item's own BindingContext. Small helpers build the rows, columns and
 * labels, and FindStaticResource resolves keys from the page's resources first and then from the
 * application's.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;
using Qualatra.Controls;
using Qualatra.Core.Helpers;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitsListingPage : ListingBasePage
    {
        /// <summary>
        /// CreateProductItem looks up a named element with FindByName, and that element exists only
        /// after InitializeComponent has built the XAML tree.
        /// </summary>
        public ProduitsListingPage()
        {
            InitializeComponent();
        }

        private object CreateProductItem()
        {
            // The command bindings below use this element as their Source, so the commands come
            // from the page rather than from the item being shown.
            object page = this.FindByName<object>(a.k.azj(85423));

            var frame = new Frame();
            frame.Style = (Style)FindStaticResource(a.k.azj(85813));

            var deleteIcon = new FontImageSource();
            deleteIcon.FontFamily = a.k.azj(85438);
            deleteIcon.Glyph = a.k.azj(85795);
            // The cast unboxes the resource value, so it must be stored as a double; a resource
            // held as an int would throw InvalidCastException here.
            deleteIcon.Size = (double)FindStaticResource(a.k.azj(85455));
            // A dynamic resource keeps following the resource, so the color changes if the value
            // is replaced at runtime, unlike the static lookups that copy a value once.
            deleteIcon.SetDynamicResource(FontImageSource.ColorProperty, a.k.azj(85470));

            var deleteItem = new SwipeItem();
            deleteItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, a.k.azj(85626));
            // The command comes from the page, while the parameter on the next line has no Source
            // and so resolves against the item's data, telling the shared command which product to
            // act on.
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding(a.k.azj(85390), source: page));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding(a.k.azj(85436)));
            deleteItem.Text = Constants.siDelete;
            deleteItem.IconImageSource = deleteIcon;

            // With Execute, a full swipe from the left runs the delete command at once. With
            // Reveal on the right, the edit button only shows and must then be tapped.
            var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
            leftItems.Add(deleteItem);

            var editIcon = new FontImageSource();
            editIcon.FontFamily = a.k.azj(85438);
            editIcon.Glyph = a.k.azj(85799);
            editIcon.Size = (double)FindStaticResource(a.k.azj(85455));
            editIcon.SetDynamicResource(FontImageSource.ColorProperty, a.k.azj(85470));

            var editItem = new SwipeItem();
            editItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, a.k.azj(85474));
            editItem.SetBinding(MenuItem.CommandProperty, new Binding(a.k.azj(85492), source: page));
            editItem.SetBinding(MenuItem.CommandParameterProperty, new Binding(a.k.azj(85436)));
            editItem.Text = Constants.siEdit;
            editItem.IconImageSource = editIcon;

            var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
            rightItems.Add(editItem);

            var swipeView = new SwipeView();
            swipeView.LeftItems = leftItems;
            swipeView.RightItems = rightItems;

            var productGrid = new Grid();
            productGrid.StyleId = a.k.azj(85819);
            // The long-press command and its parameter follow the same split as the swipe items:
            // the command comes from the page and the parameter is the item's own data.
            productGrid.SetBinding(TouchEffect.LongPressCommandProperty, new Binding(a.k.azj(85267), source: page));
            productGrid.SetBinding(TouchEffect.LongPressCommandParameterProperty, new Binding(a.k.azj(85436)));
            // The converter parses the same comma-separated text that XAML accepts; for example,
            // "Auto,*" gives a sized first column for the photo and a star column for the details.
            productGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(85323));

            var photo = new ProductPhoto();
            Grid.SetColumn(photo, 0);
            photo.SetBinding(ProductPhoto.PhotoSourceProperty, new Binding(a.k.azj(85314)));
            productGrid.Children.Add(photo);

            var detailsGrid = new Grid();
            Grid.SetColumn(detailsGrid, 1);
            detailsGrid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(85328));

            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 0);
            headerGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(a.k.azj(85371));

            var nameLabel = new Label();
            Grid.SetColumn(nameLabel, 0);
            nameLabel.FontSize = ParseFontSize(a.k.azj(85363));
            nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, a.k.azj(85131));
            nameLabel.SetBinding(Label.TextProperty, new Binding(a.k.azj(85127)));
            headerGrid.Children.Add(nameLabel);

            var synchIcon = new SynchIcon();
            Grid.SetColumn(synchIcon, 1);
            synchIcon.SetBinding(SynchIcon.StatusProperty, new Binding(a.k.azj(85139)));
            headerGrid.Children.Add(synchIcon);

            detailsGrid.Children.Add(headerGrid);

            // Rows 1 to 4 sit under the header in row 0, and each row is a horizontal StackLayout
            // placed through the Grid.Row attached property.
            var infoRow = CreateRow(1);
            infoRow.Children.Add(CreateSpanLabel(a.k.azj(85154)));
            infoRow.Children.Add(CreateSpanLabel(a.k.azj(85159)));
            infoRow.Children.Add(CreateSpanLabel(a.k.azj(85169)));
            detailsGrid.Children.Add(infoRow);

            var coloredRow = CreateRow(2);
            // The binding source is the page, so this flag hides or shows the row on every item at
            // once, not per product.
            coloredRow.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(85195), source: page));
            coloredRow.Children.Add(CreateColoredColumn(a.k.azj(85207), a.k.azj(85023)));
            coloredRow.Children.Add(CreateColoredColumn(a.k.azj(85011), a.k.azj(85036)));
            detailsGrid.Children.Add(coloredRow);

            var figuresRow = CreateRow(3);
            figuresRow.SetBinding(VisualElement.IsVisibleProperty, new Binding(a.k.azj(85024), source: page));
            // Every column in this row gets the same value font size as the info labels; only the
            // title key and the value path change.
            figuresRow.Children.Add(CreateStyledColumn(a.k.azj(85086), a.k.azj(85079), a.k.azj(85162)));
            figuresRow.Children.Add(CreateStyledColumn(a.k.azj(85090), a.k.azj(85115), a.k.azj(85162)));
            figuresRow.Children.Add(CreateStyledColumn(a.k.azj(85110), a.k.azj(84879), a.k.azj(85162)));
            figuresRow.Children.Add(CreateStyledColumn(a.k.azj(84890), a.k.azj(84883), a.k.azj(85162)));
            figuresRow.Children.Add(CreateStyledColumn(a.k.azj(84910), a.k.azj(84903), a.k.azj(85162)));
            detailsGrid.Children.Add(figuresRow);

            var totalsRow = CreateRow(4);
            // The totals use their own value font size, so they can be sized apart from the
            // figures above.
            totalsRow.Children.Add(CreateStyledColumn(a.k.azj(84914), a.k.azj(84932), a.k.azj(84942)));
            totalsRow.Children.Add(CreateStyledColumn(a.k.azj(84959), a.k.azj(84968), a.k.azj(84942)));
            detailsGrid.Children.Add(totalsRow);

            productGrid.Children.Add(detailsGrid);

            swipeView.Content = productGrid;
            frame.Content = swipeView;
            return frame;
        }

        /// <summary>
        /// The row is set before the stack has a parent, and the detail grid reads the attached
        /// value once the stack is added to it.
        /// </summary>
        private static StackLayout CreateRow(int row)
        {
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };
            Grid.SetRow(stack, row);
            return stack;
        }

        /// <summary>
        /// With a fixed width of 100 and no spacing, the nth column starts at the same offset in
        /// every row that uses these columns.
        /// </summary>
        private static StackLayout CreateColumn()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                WidthRequest = 100d
            };
        }

        /// <summary>
        /// The bound text sits in a Span inside a FormattedString instead of on Label.Text, and the
        /// right margin of 3 separates neighbouring labels in the info row.
        /// </summary>
        private static Label CreateSpanLabel(string path)
        {
            var span = new Span();
            span.SetBinding(Span.TextProperty, new Binding(path));
            var formatted = new FormattedString();
            formatted.Spans.Add(span);

            var label = new Label();
            label.Margin = new Thickness(0d, 0d, 3d, 0d);
            label.FontSize = ParseFontSize(a.k.azj(85162));
            label.FormattedText = formatted;
            return label;
        }

        private StackLayout CreateColoredColumn(string titleKey, string valuePath)
        {
            var column = CreateColumn();

            var title = new Label();
            title.FontSize = ParseFontSize(a.k.azj(85162));
            // The title is read once, when the item is built, so later changes to that resource do
            // not reach existing items.
            title.Text = (string)FindStaticResource(titleKey);
            title.SetDynamicResource(Label.TextColorProperty, a.k.azj(85216));
            column.Children.Add(title);

            column.Children.Add(CreateValueLabel(valuePath, a.k.azj(85162)));
            return column;
        }

        private StackLayout CreateStyledColumn(string titleKey, string valuePath, string valueFontSize)
        {
            var column = CreateColumn();

            var title = new Label();
            title.SetDynamicResource(VisualElement.StyleProperty, a.k.azj(85066));
            title.Text = (string)FindStaticResource(titleKey);
            column.Children.Add(title);

            column.Children.Add(CreateValueLabel(valuePath, valueFontSize));
            return column;
        }

        private Label CreateValueLabel(string valuePath, string fontSize)
        {
            var value = new Label();
            value.FontSize = ParseFontSize(fontSize);
            // The format string from the resources is applied to the bound value; for example,
            // "{0:N2}" would show 1234.5 as 1,234.50 in an English culture.
            value.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: (string)FindStaticResource(a.k.azj(85237))));
            return value;
        }

        private static double ParseFontSize(string value)
        {
            // FontSizeConverter accepts plain numbers as well as named sizes such as "Small", and
            // the result is unboxed to double.
            return (double)new FontSizeConverter().ConvertFromInvariantString(value);
        }

        private object FindStaticResource(string key)
        {
            // Page resources are checked first, so a page can override an application-wide key.
            // The null check covers a page that defines no resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The ResourceDictionary indexer throws KeyNotFoundException when the key is missing
            // here too, so a missing key fails the whole item build.
            return Application.Current.Resources[key];
        }
    }
}
