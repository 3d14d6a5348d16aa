/*
 * Builds, in code, the view for one piece row in a list: a Frame wrapping a SwipeView whose
 * content is a two-row, four-column Grid. Item controls bind to the piece itself for Quantity,
 * Width, Height, Name and Amount. Commands come from the element named PageRootView, so actions
 * reach page-level handlers while each row keeps its own binding context. Styles and colors are
 * dynamic resources that follow later resource changes. Sizes, widths and formats are read once
 * through GetStaticResource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Qualatra.Controls;
using Qualatra.Core.Helpers;

namespace Qualatra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[XamlFilePath("Views\\PieceEditDetailsPage.xaml")]
	public partial class PieceEditDetailsPage : global::Qualatra.Controls.ListingBasePage
	{
		/// <summary>
		/// Looks the key up in the page's resources first, then in the application's, and returns
		/// null when neither has it. With a null result, the (double) and (GridLength) casts below
		/// throw, so those keys must exist.
		/// </summary>
		object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}

		Frame CreatePieceItemView()
		{
			// Row bindings use this element as their source, so their paths resolve against the
			// page root rather than the piece bound to the row.
			var pageRootView = FindByName("PageRootView");

			var removeIcon = new FontImageSource();
			var removeItem = new SwipeItem();
			var leftItems = new SwipeItems();
			var editIcon = new FontImageSource();
			var editItem = new SwipeItem();
			var rightItems = new SwipeItems();
			var quantityLabel = new Label();
			var actionableQte = new ActionableQteView();
			var tapGestureRecognizer = new TapGestureRecognizer();
			var checkAmountLabel = new Label();
			var widthLabel = new Label();
			var heightLabel = new Label();
			var nameLabel = new Label();
			var dimensionsLayout = new StackLayout();
			var amountLabel = new Label();
			var gridContainer = new Grid();
			var swipeView = new SwipeView();
			var frame = new Frame();

			// A name scope of its own lets the row's name "GridContainer" be registered for every
			// row built, without clashing with names in the page's scope.
			var nameScope = new NameScope();
			NameScope.SetNameScope(frame, nameScope);
			((INameScope)nameScope).RegisterName("GridContainer", gridContainer);
			if (gridContainer.StyleId == null)
				gridContainer.StyleId = "GridContainer";

			frame.SetDynamicResource(VisualElement.StyleProperty, "FrameContainer");

			// Execute mode runs the remove command as soon as the left swipe completes, with no
			// button shown first.
			leftItems.SetValue(SwipeItems.ModeProperty, SwipeMode.Execute);
			removeItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "PrimaryColor");
			// The CommandParameter binding "." passes the row's own piece to the command.
			removeItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.RemovePieceCommand", source: pageRootView));
			removeItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
			removeItem.SetValue(MenuItem.TextProperty, Constants.siDelete);
			removeIcon.SetValue(FontImageSource.FontFamilyProperty, "IconFontFamily");
			removeIcon.SetValue(FontImageSource.GlyphProperty, "DeleteGlyph");
			removeIcon.Size = (double)GetStaticResource("IconSize");
			removeIcon.SetDynamicResource(FontImageSource.ColorProperty, "WhiteColor");
			removeItem.SetValue(MenuItem.IconImageSourceProperty, removeIcon);
			leftItems.Add(removeItem);
			swipeView.SetValue(SwipeView.LeftItemsProperty, leftItems);

			// Reveal mode only uncovers the edit button, so the command runs when that button is
			// tapped.
			rightItems.SetValue(SwipeItems.ModeProperty, SwipeMode.Reveal);
			editItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "ColorAccent");
			editItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.EditPieceCommand", source: pageRootView));
			editItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
			editItem.SetValue(MenuItem.TextProperty, Constants.siEdit);
			editIcon.SetValue(FontImageSource.FontFamilyProperty, "IconFontFamily");
			editIcon.SetValue(FontImageSource.GlyphProperty, "EditGlyph");
			editIcon.Size = (double)GetStaticResource("IconSize");
			editIcon.SetDynamicResource(FontImageSource.ColorProperty, "WhiteColor");
			editItem.SetValue(MenuItem.IconImageSourceProperty, editIcon);
			rightItems.Add(editItem);
			swipeView.SetValue(SwipeView.RightItemsProperty, rightItems);

			// Column 0 is a fixed 70 wide and column 1 takes the remaining space. Columns 2 and 3
			// take widths from the IconSize-style static resources. Both rows share the height
			// equally.
			gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
			gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)GetStaticResource("ActionsColWidth") });
			gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)GetStaticResource("DigitsColFr") });
			gridContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			gridContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			quantityLabel.SetValue(Grid.RowProperty, 0);
			quantityLabel.SetValue(Grid.ColumnProperty, 0);
			// Spanning two columns lets the quantity text use the fixed column plus the star
			// column in row 0.
			quantityLabel.SetValue(Grid.ColumnSpanProperty, 2);
			quantityLabel.SetDynamicResource(VisualElement.StyleProperty, "MiniTitleLabelStyle");
			quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity"));
			gridContainer.Children.Add(quantityLabel);

			actionableQte.SetValue(Grid.RowProperty, 0);
			// The quantity control spans both rows of column 2, beside the two amount labels in
			// column 3.
			actionableQte.SetValue(Grid.RowSpanProperty, 2);
			actionableQte.SetValue(Grid.ColumnProperty, 2);
			// Unlike the swipe items, this path reads a Bindings property on the root element, not
			// its BindingContext.
			actionableQte.SetBinding(ActionableQteView.ActionCommandProperty, new Binding("Bindings.ActionCommand", source: pageRootView));
			actionableQte.SetBinding(ActionableQteView.ActionCommandParameterProperty, new Binding("."));
			actionableQte.SetBinding(ActionableQteView.AmountProperty, new Binding("Amount"));
			gridContainer.Children.Add(actionableQte);

			checkAmountLabel.SetValue(Grid.RowProperty, 0);
			checkAmountLabel.SetValue(Grid.ColumnProperty, 3);
			checkAmountLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
			// The format string comes from a static resource. A missing key yields null, and the
			// text is then shown without formatting.
			checkAmountLabel.SetBinding(Label.TextProperty, new Binding("Bindings.CheckBoxFormat", BindingMode.OneWay, stringFormat: (string)GetStaticResource("AtSign")));
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("Bindings.WidgetTapedCommand", source: pageRootView));
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			// A single tap is enough to run the tap command, again with the row's piece as
			// parameter.
			tapGestureRecognizer.SetValue(TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
			checkAmountLabel.GestureRecognizers.Add(tapGestureRecognizer);
			gridContainer.Children.Add(checkAmountLabel);

			// Without a column span, this layout sits only in the fixed 70-wide column. That is
			// why the width and height labels truncate at the tail.
			dimensionsLayout.SetValue(Grid.RowProperty, 1);
			dimensionsLayout.SetValue(Grid.ColumnProperty, 0);
			dimensionsLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
			widthLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
			widthLabel.SetBinding(Label.TextProperty, new Binding("Width"));
			dimensionsLayout.Children.Add(widthLabel);
			heightLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
			heightLabel.SetBinding(Label.TextProperty, new Binding("Height"));
			dimensionsLayout.Children.Add(heightLabel);
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name", stringFormat: "@{0}"));
			dimensionsLayout.Children.Add(nameLabel);
			gridContainer.Children.Add(dimensionsLayout);

			amountLabel.SetValue(Grid.RowProperty, 1);
			amountLabel.SetValue(Grid.ColumnProperty, 3);
			amountLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
			amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: (string)GetStaticResource("AtSign")));
			amountLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			gridContainer.Children.Add(amountLabel);

			// The nesting is Grid inside SwipeView inside Frame. The Frame is returned as the
			// row's root, so it also owns the name scope set above.
			swipeView.SetValue(ContentView.ContentProperty, gridContainer);
			frame.SetValue(ContentView.ContentProperty, swipeView);
			return frame;
		}
	}
}
