/*
 * Builds in code the visual tree for one listing item: a Frame holding a grid with a photo, a red
 * marker and a details grid of labels plus an ActionableQteView. Bindings without an explicit
 * source resolve against the item's BindingContext. The visibility flags and the action command
 * are bound to an element that FindByName looks up while the view is built. Styles, converters,
 * captions and format strings all come through FindStaticResource, which checks the page's own
 * Resources first and then the application's. CreateOptionalLabel supplies text lines that hide
 * themselves based on their bound value.
 */
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Mvvm;
using Xamarin.Forms;
using Qualatra.Models;
using Prism.Behaviors;
using System.Diagnostics.CodeAnalysis;
using Xamarin.CommunityToolkit.ObjectModel;
using Newtonsoft.Json;
using Qualatra.Controls;
using Qualatra.Services;
using Acr.UserDialogs;
using Qualatra.Repositories;

namespace Qualatra.Views
{
    public partial class InventaireDetailShowPage : ListingBasePage
    {
        /// <summary>
        /// Builds a new, unbound element tree on each call and returns the Frame, so every item
        /// gets its own instances and none are shared between rows.
        /// </summary>
        private object CreateItemView()
        {
            // The frame is the returned root; mainGrid becomes its content only at the end, after
            // all children are attached.
            var frame = new Frame();
            var mainGrid = new Grid();
            mainGrid.StyleId = StringTable.Get(61583);

            frame.Style = (Style)FindStaticResource(StringTable.Get(61593));
            // Row and column definitions are parsed from strings by the same type converters XAML
            // uses, so those strings follow XAML grid syntax such as "Auto,*".
            mainGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(StringTable.Get(61377));
            mainGrid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(StringTable.Get(61381));

            var photo = new ProductPhoto();
            Grid.SetRow(photo, 0);
            Grid.SetColumn(photo, 0);
            // The path is relative to the item, so each row shows its own photo.
            photo.SetBinding(ProductPhoto.PhotoSourceProperty, new Binding(StringTable.Get(61407)));
            mainGrid.Children.Add(photo);

            // The marker fills column 1 across rows 0 to 2 in solid red, and its converter decides
            // whether the bound value shows it.
            var marker = new BoxView();
            Grid.SetRow(marker, 0);
            Grid.SetRowSpan(marker, 3);
            Grid.SetColumn(marker, 1);
            marker.BackgroundColor = Color.Red;
            marker.SetBinding(VisualElement.IsVisibleProperty, new Binding(StringTable.Get(61196), converter: (IValueConverter)FindStaticResource(StringTable.Get(61421))));
            mainGrid.Children.Add(marker);

            // Only the row is set, so detailsGrid sits in mainGrid's column 0 below the photo.
            var detailsGrid = new Grid();
            Grid.SetRow(detailsGrid, 1);
            detailsGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(StringTable.Get(61187));
            detailsGrid.ColumnSpacing = 0d;
            detailsGrid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(StringTable.Get(61208));
            detailsGrid.RowSpacing = 0d;

            // The title spans both detailsGrid columns, above the codes and the quantity control.
            var titleLabel = new Label();
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString(StringTable.Get(61229));
            titleLabel.Style = (Style)FindStaticResource(StringTable.Get(61219));
            titleLabel.SetBinding(Label.TextProperty, new Binding(StringTable.Get(61247)));
            detailsGrid.Children.Add(titleLabel);

            var codesLayout = new StackLayout();
            Grid.SetRow(codesLayout, 1);
            Grid.SetColumn(codesLayout, 0);
            codesLayout.Orientation = StackOrientation.Vertical;
            // The three labels stack vertically; any whose value the converter rejects collapses,
            // so no blank line is left behind.
            codesLayout.Children.Add(CreateOptionalLabel(StringTable.Get(61295)));
            codesLayout.Children.Add(CreateOptionalLabel(StringTable.Get(61308)));
            codesLayout.Children.Add(CreateOptionalLabel(StringTable.Get(61070)));
            detailsGrid.Children.Add(codesLayout);

            var quantitiesLayout = new StackLayout();
            Grid.SetRow(quantitiesLayout, 2);
            Grid.SetColumn(quantitiesLayout, 0);
            quantitiesLayout.Orientation = StackOrientation.Horizontal;

            var firstQuantityLayout = new StackLayout();
            // The 3-unit right margin separates the first quantity block from the second one
            // beside it.
            firstQuantityLayout.Margin = new Thickness(0d, 0d, 3d, 0d);
            firstQuantityLayout.Orientation = StackOrientation.Vertical;
            var firstQuantityCaption = new Label();
            firstQuantityCaption.Text = (string)FindStaticResource(StringTable.Get(61072));
            firstQuantityLayout.Children.Add(firstQuantityCaption);
            var firstQuantityValue = new Label();
            firstQuantityValue.SetBinding(Label.TextProperty, new Binding(StringTable.Get(61101)));
            firstQuantityLayout.Children.Add(firstQuantityValue);
            quantitiesLayout.Children.Add(firstQuantityLayout);

            var secondQuantityLayout = new StackLayout();
            secondQuantityLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(StringTable.Get(61093), source: FindByName(StringTable.Get(61121))));
            secondQuantityLayout.Orientation = StackOrientation.Vertical;
            var secondQuantityCaption = new Label();
            secondQuantityCaption.Text = (string)FindStaticResource(StringTable.Get(61150));
            secondQuantityLayout.Children.Add(secondQuantityCaption);
            var secondQuantityValue = new Label();
            // One resource format string is shared by the second, third and fourth quantity
            // values, so changing it changes all three.
            secondQuantityValue.SetBinding(Label.TextProperty, new Binding(StringTable.Get(61173), stringFormat: (string)FindStaticResource(StringTable.Get(61163))));
            secondQuantityLayout.Children.Add(secondQuantityValue);
            quantitiesLayout.Children.Add(secondQuantityLayout);
            detailsGrid.Children.Add(quantitiesLayout);

            var extraLayout = new StackLayout();
            // No column is set, so the row starts at column 0 and spans both columns under the
            // quantities.
            Grid.SetRow(extraLayout, 3);
            Grid.SetColumnSpan(extraLayout, 2);
            extraLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(StringTable.Get(61093), source: FindByName(StringTable.Get(61121))));
            extraLayout.Orientation = StackOrientation.Horizontal;

            var thirdQuantityLayout = new StackLayout();
            thirdQuantityLayout.Margin = new Thickness(3d, 0d, 3d, 0d);
            thirdQuantityLayout.Orientation = StackOrientation.Vertical;
            var thirdQuantityCaption = new Label();
            thirdQuantityCaption.Text = (string)FindStaticResource(StringTable.Get(60942));
            thirdQuantityLayout.Children.Add(thirdQuantityCaption);
            var thirdQuantityValue = new Label();
            thirdQuantityValue.SetBinding(Label.TextProperty, new Binding(StringTable.Get(60954), stringFormat: (string)FindStaticResource(StringTable.Get(61163))));
            thirdQuantityLayout.Children.Add(thirdQuantityValue);
            extraLayout.Children.Add(thirdQuantityLayout);

            var fourthQuantityLayout = new StackLayout();
            fourthQuantityLayout.Orientation = StackOrientation.Vertical;
            var fourthQuantityCaption = new Label();
            fourthQuantityCaption.Text = (string)FindStaticResource(StringTable.Get(60959));
            fourthQuantityLayout.Children.Add(fourthQuantityCaption);
            var fourthQuantityValue = new Label();
            fourthQuantityValue.SetBinding(Label.TextProperty, new Binding(StringTable.Get(60971), stringFormat: (string)FindStaticResource(StringTable.Get(61163))));
            fourthQuantityLayout.Children.Add(fourthQuantityValue);
            extraLayout.Children.Add(fourthQuantityLayout);
            detailsGrid.Children.Add(extraLayout);

            // Placed in rows 1 and 2 of column 1, beside the codes and quantities.
            var quantityView = new ActionableQteView();
            Grid.SetRow(quantityView, 1);
            Grid.SetRowSpan(quantityView, 2);
            Grid.SetColumn(quantityView, 1);
            // The command comes from the named element, while the parameter and amount come from
            // the item. One command therefore serves every row and receives that row's value when
            // it is invoked.
            quantityView.SetBinding(ActionableQteView.ActionCommandProperty, new Binding(StringTable.Get(60962), source: FindByName(StringTable.Get(61121))));
            quantityView.SetBinding(ActionableQteView.ActionCommandParameterProperty, new Binding(StringTable.Get(60995)));
            quantityView.SetBinding(ActionableQteView.AmountProperty, new Binding(StringTable.Get(60997)));
            detailsGrid.Children.Add(quantityView);

            mainGrid.Children.Add(detailsGrid);
            frame.Content = mainGrid;
            return frame;
        }

        /// <summary>
        /// Binds visibility and text to the same path. The converter shown maps the value to a
        /// bool, so an empty value can hide the label instead of showing blank text.
        /// </summary>
        private Label CreateOptionalLabel(string path)
        {
            var label = new Label();
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: (IValueConverter)FindStaticResource(StringTable.Get(61251))));
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        /// <summary>
        /// Returns the page-level entry when the page has Resources containing the key. Otherwise
        /// it reads Application.Current.Resources by indexer, which throws if the key is missing
        /// there too. Callers cast the result, so a resource of the wrong type fails at the cast.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
