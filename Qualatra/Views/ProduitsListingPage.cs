/*
 * Builds, in code, the visual template for one product entry in a listing page: a framed,
 * swipeable grid with a header, a reference line, two detail rows whose visibility follows page
 * state, and a summary row. Helper methods produce the rows, span labels, titled detail columns
 * and swipe items. Bindings given the page as source reach page-level commands and flags, while
 * the rest resolve against the item's binding context. Resources are looked up by key in the page
 * first, then in the application, and font sizes are parsed from strings.
 */
using System.Collections.Generic;
using Qualatra.Controls;
using Qualatra.Core.Helpers;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace Qualatra.Views
{
	public partial class ProduitsListingPage : ListingBasePage
	{
		/// <summary>
		/// Stacks five sections in the grid's single column at row indexes 0 to 4, then wraps the
		/// grid in a SwipeView and a Frame.
		/// </summary>
		private View CreateProductItemView()
		{
			var itemGrid = new Grid
			{
				RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("")
			};
			// The long-press command comes from the page, but its parameter (next line) binds to
			// the item's own context, so the command receives the tapped item.
			itemGrid.SetBinding(TouchEffect.LongPressCommandProperty, new Binding("", source: this));
			itemGrid.SetBinding(TouchEffect.LongPressCommandParameterProperty, new Binding(""));
			itemGrid.SetValue(TouchEffect.NativeAnimationProperty, true);

			// header: product name and sync status
			var nameLabel = new Label
			{
				FontSize = ConvertFontSize(""),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			nameLabel.SetDynamicResource(VisualElement.StyleProperty, "");
			nameLabel.SetBinding(Label.TextProperty, "");

			var synchIcon = new SynchIcon();
			synchIcon.SetBinding(SynchIcon.StatusProperty, "");

			var headerGrid = new Grid
			{
				ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("")
			};
			// The name label sits in column 0 and the sync icon in column 1 of the header's own
			// column set.
			headerGrid.Children.Add(nameLabel, 0, 0);
			headerGrid.Children.Add(synchIcon, 1, 0);
			itemGrid.Children.Add(headerGrid, 0, 0);

			var referenceRow = CreateRow();
			referenceRow.Children.Add(CreateSpanLabel(""));
			referenceRow.Children.Add(CreateSpanLabel(""));
			referenceRow.Children.Add(CreateSpanLabel(""));
			itemGrid.Children.Add(referenceRow, 0, 1);

			var firstDetailsRow = CreateRow();
			// Visibility is bound to the page, not the item, so the row shows or hides for every
			// item together.
			firstDetailsRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("", source: this));
			firstDetailsRow.Children.Add(CreateDetailColumn("", "", ""));
			firstDetailsRow.Children.Add(CreateDetailColumn("", "", ""));
			itemGrid.Children.Add(firstDetailsRow, 0, 2);

			var secondDetailsRow = CreateRow();
			secondDetailsRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("", source: this));
			secondDetailsRow.Children.Add(CreateDetailColumn("", "", ""));
			secondDetailsRow.Children.Add(CreateDetailColumn("", "", ""));
			secondDetailsRow.Children.Add(CreateDetailColumn("", "", ""));
			secondDetailsRow.Children.Add(CreateDetailColumn("", "", ""));
			secondDetailsRow.Children.Add(CreateDetailColumn("", "", ""));
			itemGrid.Children.Add(secondDetailsRow, 0, 3);

			var summaryRow = CreateRow();
			summaryRow.Children.Add(CreateDetailColumn("", "", ""));
			summaryRow.Children.Add(CreateDetailColumn("", "", ""));
			// The converter must resolve as a resource, or FindStaticResource throws and the whole
			// item view fails to build.
			summaryRow.Children.Add(CreateDetailColumn("", "", "", (IValueConverter)FindStaticResource("")));
			itemGrid.Children.Add(summaryRow, 0, 4);

			// swipe actions
			var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
			// Execute mode runs the delete command as soon as the swipe completes, without first
			// showing a button.
			leftItems.Add(CreateSwipeItem(Constants.siDelete, "", "", ""));

			// Reveal mode only exposes the edit button, which the user must then tap.
			var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
			rightItems.Add(CreateSwipeItem(Constants.siEdit, "", "", ""));

			var swipeView = new SwipeView
			{
				LeftItems = leftItems,
				RightItems = rightItems,
				Content = itemGrid
			};

			// The frame's style is applied around the swipe view, so swiping moves the content
			// inside the frame.
			return new Frame
			{
				Style = (Style)FindStaticResource(""),
				Content = swipeView
			};
		}

		private SwipeItem CreateSwipeItem(string text, string glyph, string backgroundColorKey, string commandPath)
		{
			var item = new SwipeItem
			{
				Text = text,
				IconImageSource = CreateSwipeIcon(glyph)
			};
			item.SetDynamicResource(SwipeItem.BackgroundColorProperty, backgroundColorKey);
			// The command is read from the page, while the parameter on the next line comes from
			// the item's context.
			item.SetBinding(MenuItem.CommandProperty, new Binding(commandPath, source: this));
			item.SetBinding(MenuItem.CommandParameterProperty, new Binding(""));
			return item;
		}

		private FontImageSource CreateSwipeIcon(string glyph)
		{
			// The size resource is cast to double, so a resource of any other type throws
			// InvalidCastException.
			var icon = new FontImageSource
			{
				FontFamily = "",
				Glyph = glyph,
				Size = (double)FindStaticResource("")
			};
			icon.SetDynamicResource(FontImageSource.ColorProperty, "");
			return icon;
		}

		private static StackLayout CreateRow()
		{
			// Spacing is zero, so gaps come only from child margins, such as the 3-unit right
			// margin of span labels.
			return new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
		}

		private static Label CreateSpanLabel(string path)
		{
			// The span has no source of its own and resolves its path against the binding context
			// inherited through the label.
			var span = new Span();
			span.SetBinding(Span.TextProperty, path);

			var formattedText = new FormattedString();
			formattedText.Spans.Add(span);

			return new Label
			{
				Margin = new Thickness(0, 0, 3, 0),
				FontSize = ConvertFontSize(""),
				FormattedText = formattedText
			};
		}

		/// <summary>
		/// The title is read once when the column is built and does not track later resource
		/// changes. The fixed 100 width keeps the columns of different rows aligned.
		/// </summary>
		private StackLayout CreateDetailColumn(string titleKey, string valuePath, string valueFontSize, IValueConverter converter = null)
		{
			var titleLabel = new Label { Text = (string)FindStaticResource(titleKey) };
			titleLabel.SetDynamicResource(VisualElement.StyleProperty, "");

			var valueLabel = new Label { FontSize = ConvertFontSize(valueFontSize) };
			valueLabel.SetBinding(Label.TextProperty,
				new Binding(valuePath, converter: converter, stringFormat: (string)FindStaticResource("")));

			var column = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				WidthRequest = 100
			};
			column.Children.Add(titleLabel);
			column.Children.Add(valueLabel);
			return column;
		}

		private object FindStaticResource(string key)
		{
			object value;
			// Page resources win over application resources when both define the same key.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}

		private static double ConvertFontSize(string size)
		{
			// The converter returns a boxed double, which the cast unboxes.
			return (double)new FontSizeConverter().ConvertFromInvariantString(size);
		}
	}
}
