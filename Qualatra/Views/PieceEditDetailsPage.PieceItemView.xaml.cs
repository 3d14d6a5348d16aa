/*
 * Builds one card for a piece in code rather than XAML: a Frame holding a SwipeView whose content
 * is a two-column grid with a product photo and a block of bound labels. Delete, edit, quantity
 * and price-tap actions bind their commands to the page element found under the name
 * "stateRunnable", so that element must be present when the method runs. Fixed sizes, column
 * widths and format strings come from GetStaticResource, which checks the page's resources and
 * then the application's, and throws if a key is in neither. Styles and colours are set as dynamic
 * resources, so they follow later changes to those dictionaries.
 */
using System.Collections.Generic;
using Qualatra.Controls;
using Qualatra.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Qualatra.Views {

    public partial class PieceEditDetailsPage : ListingBasePage {

        /// <summary>
        /// Creates a new visual tree on each call, so every item gets its own controls and
        /// bindings. The only value returned is the outer Frame, and every other element is reached
        /// through its Content.
        /// </summary>
        private View CreatePieceItemView() {
            var frame = new Frame();
            // The new name scope is attached to the frame, so names registered here stay separate
            // from the page's scope and from other cards.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);

            var swipeView = new SwipeView();
            var rootGrid = new Grid();
            nameScope.RegisterName("this", rootGrid);
            if (rootGrid.StyleId == null) {
                rootGrid.StyleId = "this";
            }

            frame.SetDynamicResource(VisualElement.StyleProperty, "Card");

            // This lookup runs in the page's own scope, not the card's scope. Every command
            // binding in the card uses the result as its source.
            var commandSource = this.FindByName<object>("stateRunnable");

            // Execute mode runs the delete command as soon as the swipe completes, without a
            // second tap.
            var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
            var deleteItem = new SwipeItem();
            deleteItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "Red200Accent");
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteCommand", source: commandSource));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext"));
            deleteItem.Text = Constants.siDelete;
            var deleteIcon = new FontImageSource {
                FontFamily = "Ionicons",
                Glyph = "\uf2ed"
            };
            // GetStaticResource throws KeyNotFoundException when the key is missing, and a
            // resource that is not a double leaves the default size.
            deleteIcon.Size = GetStaticResource("Gray300") is double deleteSize ? deleteSize : deleteIcon.Size;
            deleteIcon.SetDynamicResource(FontImageSource.ColorProperty, "Gray300");
            deleteItem.IconImageSource = deleteIcon;
            leftItems.Add(deleteItem);
            swipeView.LeftItems = leftItems;

            // Reveal mode only uncovers the edit item, and the user must then tap it to run the
            // command.
            var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
            var editItem = new SwipeItem();
            editItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "Red200Accent");
            editItem.SetBinding(MenuItem.CommandProperty, new Binding("EditCommand", source: commandSource));
            editItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext"));
            editItem.Text = Constants.siEdit;
            var editIcon = new FontImageSource {
                FontFamily = "Ionicons",
                Glyph = "\uf142"
            };
            editIcon.Size = GetStaticResource("Gray300") is double editSize ? editSize : editIcon.Size;
            editIcon.SetDynamicResource(FontImageSource.ColorProperty, "Gray300");
            editItem.IconImageSource = editIcon;
            rightItems.Add(editItem);
            swipeView.RightItems = rightItems;

            // Auto fits the photo to its own width, and Star gives the rest of the row to the
            // details.
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var photo = new ProductPhoto();
            Grid.SetColumn(photo, 0);
            photo.SetBinding(ProductPhoto.PhotoSourceProperty, new Binding("Thumbnail"));
            rootGrid.Children.Add(photo);

            var infoLayout = new StackLayout();
            Grid.SetColumn(infoLayout, 1);
            infoLayout.VerticalOptions = LayoutOptions.Center;

            // Four columns hold the title and category text, an auto column, then two columns
            // whose width comes from the "BoxHeight" resource. The cast throws
            // InvalidCastException if that resource is not a GridLength.
            var detailGrid = new Grid();
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)GetStaticResource("BoxHeight") });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)GetStaticResource("BoxHeight") });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var labelId = new Label();
            Grid.SetRow(labelId, 0);
            Grid.SetColumn(labelId, 0);
            // Spanning columns 0 and 1 lets a long ID use the auto column, which no other element
            // in this grid occupies.
            Grid.SetColumnSpan(labelId, 2);
            labelId.SetDynamicResource(VisualElement.StyleProperty, "LabelProductTitle");
            labelId.SetBinding(Label.TextProperty, new Binding("ID"));
            detailGrid.Children.Add(labelId);

            var actionableQte = new ActionableQteView();
            Grid.SetRow(actionableQte, 0);
            // Covers both rows in column 2, so the quantity control sits beside both the title
            // line and the category line.
            Grid.SetRowSpan(actionableQte, 2);
            Grid.SetColumn(actionableQte, 2);
            actionableQte.SetBinding(ActionableQteView.ActionCommandProperty, new Binding("InteractCommand", source: commandSource));
            actionableQte.SetBinding(ActionableQteView.ActionCommandParameterProperty, new Binding("BindingContext"));
            actionableQte.SetBinding(ActionableQteView.AmountProperty, new Binding("Quantity"));
            detailGrid.Children.Add(actionableQte);

            var labelPrice = new Label();
            Grid.SetRow(labelPrice, 0);
            Grid.SetColumn(labelPrice, 3);
            labelPrice.HorizontalTextAlignment = TextAlignment.End;
            // The format string is read once, when the card is built, unlike the dynamic styles.
            // The cast gives null for a null resource and throws for any value that is not a
            // string.
            labelPrice.SetBinding(Label.TextProperty, new Binding("PriceAndCurrency", BindingMode.OneWay, stringFormat: (string)GetStaticResource("LabelProductSPrice")));
            var titleTap = new TapGestureRecognizer();
            titleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("TitleCommand", source: commandSource));
            titleTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext"));
            titleTap.NumberOfTapsRequired = 1;
            labelPrice.GestureRecognizers.Add(titleTap);
            detailGrid.Children.Add(labelPrice);

            // This layout sits in row 1, column 0, below the ID. Its labels line up in one
            // horizontal run.
            var categoryLayout = new StackLayout();
            Grid.SetRow(categoryLayout, 1);
            Grid.SetColumn(categoryLayout, 0);
            categoryLayout.Orientation = StackOrientation.Horizontal;

            var labelCategory = new Label { LineBreakMode = LineBreakMode.TailTruncation };
            labelCategory.SetBinding(Label.TextProperty, new Binding("CategoryName"));
            categoryLayout.Children.Add(labelCategory);

            var labelSecond = new Label { LineBreakMode = LineBreakMode.TailTruncation };
            labelSecond.SetBinding(Label.TextProperty, new Binding { Path = "" });
            categoryLayout.Children.Add(labelSecond);

            var labelSiteType = new Label();
            // Puts a slash before the value, so a SiteTypeName of "Indoor" shows as "/Indoor" next
            // to the category.
            labelSiteType.SetBinding(Label.TextProperty, new Binding("SiteTypeName", stringFormat: "/{0}"));
            categoryLayout.Children.Add(labelSiteType);
            detailGrid.Children.Add(categoryLayout);

            var labelQuantity = new Label();
            Grid.SetRow(labelQuantity, 1);
            Grid.SetColumn(labelQuantity, 3);
            labelQuantity.HorizontalTextAlignment = TextAlignment.End;
            // Uses the same format resource as the price, so both right-aligned values in column 3
            // follow one pattern.
            labelQuantity.SetBinding(Label.TextProperty, new Binding("QuantityAndUnit", stringFormat: (string)GetStaticResource("LabelProductSPrice")));
            labelQuantity.VerticalOptions = LayoutOptions.Center;
            detailGrid.Children.Add(labelQuantity);

            infoLayout.Children.Add(detailGrid);
            rootGrid.Children.Add(infoLayout);
            // The grid is the swipeable content, and the frame wraps the SwipeView, so the card
            // keeps its frame style while its content slides.
            swipeView.Content = rootGrid;
            frame.Content = swipeView;
            return frame;
        }

        /// <summary>
        /// Looks in the page's own dictionary first, so a page-level key hides an application-level
        /// key with the same name.
        /// </summary>
        private object GetStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            // The null-conditional access covers the case where no Application instance exists,
            // and the lookup then falls through to the throw.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            // Throws instead of returning null, so a missing key stops the card from being built
            // rather than leaving a size or width unset.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
