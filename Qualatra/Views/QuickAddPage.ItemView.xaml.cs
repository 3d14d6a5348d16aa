/*
 * Builds one item view of the quick-add listing in code: a styled Frame wrapping a two-row,
 * four-column Grid with the item's photo, name, a quantity control, an edit-mode divider and a row
 * of three optional detail labels. Item values are bound by path against the view's binding
 * context, while the tap and quantity-action commands bind to the object found under
 * "vmListingPage". Styles set with SetDynamicResource follow later resource changes. Sizes and
 * converters are read once through GetStaticResource, page resources first.
 */
namespace Qualatra.Views
{
	public partial class QuickAddPage : Qualatra.Controls.ListingBasePage
	{
		private object CreateQuickAddItemView()
		{
			var tapGestureRecognizer1 = new Xamarin.Forms.TapGestureRecognizer();
			var productPhoto1 = new Qualatra.Controls.ProductPhoto();
			var label1 = new Xamarin.Forms.Label();
			var actionableQteView1 = new Qualatra.Controls.ActionableQteView();
			var boxView1 = new Xamarin.Forms.BoxView();
			var label2 = new Xamarin.Forms.Label();
			var label3 = new Xamarin.Forms.Label();
			var label4 = new Xamarin.Forms.Label();
			var stackLayout1 = new Xamarin.Forms.StackLayout();
			var grid1 = new Xamarin.Forms.Grid();
			var frame1 = new Xamarin.Forms.Frame();
			// The frame gets its own name scope, so the "root" name registered for the grid is
			// kept apart from the page's names and from other item views.
			var namescope1 = new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(frame1, namescope1);
			((Xamarin.Forms.Internals.INameScope)namescope1).RegisterName("root", grid1);
			if (grid1.StyleId == null)
				grid1.StyleId = "root";
			frame1.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, "FrameGridFrameStyle");
			// Only column 2, holding the quantity control, takes the leftover width; the other
			// columns and both rows size to their content.
			grid1.SetValue(Xamarin.Forms.Grid.ColumnDefinitionsProperty, new Xamarin.Forms.ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto, auto, *, auto"));
			grid1.SetValue(Xamarin.Forms.Grid.RowDefinitionsProperty, new Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto, auto"));
			// A tap anywhere on the grid runs the view model's CommandTapped, with the item's
			// PhotoCommand value as its parameter.
			tapGestureRecognizer1.SetBinding(Xamarin.Forms.TapGestureRecognizer.CommandProperty, new Xamarin.Forms.Binding("CommandTapped", source: FindByName("vmListingPage")));
			tapGestureRecognizer1.SetBinding(Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new Xamarin.Forms.Binding("PhotoCommand"));
			grid1.GestureRecognizers.Add(tapGestureRecognizer1);
			productPhoto1.SetValue(Xamarin.Forms.Grid.RowProperty, 0);
			productPhoto1.SetValue(Xamarin.Forms.Grid.RowSpanProperty, 2);
			productPhoto1.SetValue(Xamarin.Forms.Grid.ColumnProperty, 0);
			// The cast unboxes the resource, so PhotoSize must be stored as a double; an integer
			// resource would throw InvalidCastException here.
			productPhoto1.HeightRequest = (double)GetStaticResource("PhotoSize");
			productPhoto1.SetBinding(Qualatra.Controls.ProductPhoto.PhotoSourceProperty, new Xamarin.Forms.Binding("PhotoUrl"));
			grid1.Children.Add(productPhoto1);
			label1.SetValue(Xamarin.Forms.Grid.RowProperty, 0);
			label1.SetValue(Xamarin.Forms.Grid.ColumnProperty, 1);
			label1.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, "TitleLabel");
			label1.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("Name"));
			grid1.Children.Add(label1);
			actionableQteView1.SetValue(Xamarin.Forms.Grid.RowProperty, 0);
			actionableQteView1.SetValue(Xamarin.Forms.Grid.RowSpanProperty, 2);
			actionableQteView1.SetValue(Xamarin.Forms.Grid.ColumnProperty, 2);
			// The quantity control sends the same PhotoCommand parameter as the tap, so both
			// commands receive the same item value.
			actionableQteView1.SetBinding(Qualatra.Controls.ActionableQteView.ActionCommandProperty, new Xamarin.Forms.Binding("CommandActionCommand", source: FindByName("vmListingPage")));
			actionableQteView1.SetBinding(Qualatra.Controls.ActionableQteView.ActionCommandParameterProperty, new Xamarin.Forms.Binding("PhotoCommand"));
			actionableQteView1.SetBinding(Qualatra.Controls.ActionableQteView.AmountProperty, new Xamarin.Forms.Binding("Qte"));
			grid1.Children.Add(actionableQteView1);
			boxView1.SetValue(Xamarin.Forms.Grid.RowProperty, 0);
			boxView1.SetValue(Xamarin.Forms.Grid.RowSpanProperty, 2);
			boxView1.SetValue(Xamarin.Forms.Grid.ColumnProperty, 3);
			// The divider in the last column shows only while the item's IsEditMode is true.
			boxView1.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("IsEditMode"));
			boxView1.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, "DividerBoxView");
			boxView1.WidthRequest = (double)GetStaticResource("DividerBoxWidth");
			grid1.Children.Add(boxView1);
			// Row 1 under the name holds the three detail labels side by side; each label decides
			// its own visibility.
			stackLayout1.SetValue(Xamarin.Forms.Grid.RowProperty, 1);
			stackLayout1.SetValue(Xamarin.Forms.Grid.ColumnProperty, 1);
			stackLayout1.SetValue(Xamarin.Forms.StackLayout.OrientationProperty, Xamarin.Forms.StackOrientation.Horizontal);
			label2.SetValue(Xamarin.Forms.View.MarginProperty, new Xamarin.Forms.Thickness(0, 0, 10, 0));
			// Visibility and text come from the same property, run through the
			// ReferencingVisibleToIntConverter resource for visibility.
			label2.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("QuantiteMin", converter: (Xamarin.Forms.IValueConverter)GetStaticResource("ReferencingVisibleToIntConverter")));
			label2.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("QuantiteMin"));
			stackLayout1.Children.Add(label2);
			label3.SetValue(Xamarin.Forms.View.MarginProperty, new Xamarin.Forms.Thickness(0, 0, 10, 0));
			label3.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("MinimumValueText", converter: (Xamarin.Forms.IValueConverter)GetStaticResource("ReferencingVisibleToIntConverter")));
			label3.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("MinimumValueText"));
			stackLayout1.Children.Add(label3);
			label4.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("PrixHT", converter: (Xamarin.Forms.IValueConverter)GetStaticResource("ReferencingVisibleToIntConverter")));
			label4.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("PrixHT"));
			stackLayout1.Children.Add(label4);
			grid1.Children.Add(stackLayout1);
			// The frame, not the grid, is the returned root, so the grid's gesture and layout sit
			// inside the frame's style.
			frame1.SetValue(Xamarin.Forms.ContentView.ContentProperty, grid1);
			return frame1;
		}

		private object GetStaticResource(string key)
		{
			// Keys are looked up in the page's own dictionary first; a key missing there, or a
			// page without resources, falls back to the application's dictionary.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Xamarin.Forms.Application.Current.Resources[key];
		}
	}
}
