/*
 * Builds this popup page's visual tree in code. LoadLayout first hands off to InitializeComponent
 * when a resource loader or a XAML file provider can supply content for the page. Otherwise it
 * constructs a centered 300 by 390 grid holding a title, seven option lists stacked in one row, a
 * caption with a separator line, a sort list and an action button. Each list draws its items
 * through a DataTemplate whose LoadTemplate delegate points at a builder object carrying the
 * template, list, grid and page. Colors and styles come from GetStaticResource, which searches the
 * page's resources before the application's.
 */
using System.Reflection;
using App.Resources;
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
namespace Qualatra.Infrastructure.Views
{
	public partial class SortPage : PopupPage
	{
		/// <summary>
		/// Returns right after InitializeComponent in either delegation case, so the hand-built
		/// layout below runs only when neither the resource loader nor the file provider can supply
		/// content.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void LoadLayout()
		{
			// Because of the short-circuiting &&, CanProvideContentFor is consulted only when
			// ResourceLoader.IsEnabled is true. The query names the page by its assembly, a
			// resource path and this instance.
			if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled && global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery
			{
				AssemblyName = typeof(SortPage).GetTypeInfo().Assembly.GetName(),
				ResourcePath = ResourceStrings.GetString(11038),
				Instance = this
			})) {
				InitializeComponent();
				return;
			}
			// The provider delegate is null-checked before it is invoked. It receives the runtime
			// type from GetType(), so a subclass is looked up under its own type rather than
			// SortPage.
			if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(GetType()) != null) {
				InitializeComponent();
				return;
			}
			// Reuses a name scope already attached to the page and creates one only when none
			// exists, then registers the page in it under a name.
			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName(ResourceStrings.GetString(9458), this);
			// Only fills StyleId when nothing has assigned it yet, so an earlier value is kept.
			if (StyleId == null) {
				StyleId = ResourceStrings.GetString(9458);
			}
			// Stores the page in the popupPage field before any child is created.
			popupPage = this;
			SetBinding(Page.TitleProperty, new Binding(ResourceStrings.GetString(9464)));
			// Setting this to true makes Prism's ViewModelLocator create a view model and attach
			// it as the BindingContext that every Binding on this page resolves against.
			SetValue(ViewModelLocator.AutowireViewModelProperty, true);
			// The Thickness(5) entry goes into the page's own dictionary, so a later
			// GetStaticResource call with that key finds it locally without reaching the
			// application resources.
			Resources.Add(ResourceStrings.GetString(9470), new Thickness(5.0));

			Grid mainGrid = new Grid();
			mainGrid.Padding = new Thickness(15.0);
			// SetAppThemeColor applies the first color in the light theme and the second in the
			// dark theme. The casts throw if a resource is not a Color.
			mainGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)GetStaticResource(ResourceStrings.GetString(9418)), (Color)GetStaticResource(ResourceStrings.GetString(9682)));
			mainGrid.HeightRequest = 390.0;
			mainGrid.HorizontalOptions = LayoutOptions.Center;
			// Rows are parsed from a string with the invariant-culture converter, and the children
			// below use rows 0 through 4.
			mainGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(ResourceStrings.GetString(9648)));
			mainGrid.VerticalOptions = LayoutOptions.Center;
			mainGrid.WidthRequest = 300.0;

			Label titleLabel = new Label();
			Grid.SetRow(titleLabel, 0);
			titleLabel.Text = ResourceStrings.GetString(9605);
			mainGrid.Children.Add(titleLabel);

			// All seven option lists sit in row 1, and each has its own IsVisible binding, so the
			// bound flags decide which list shows. If several flags are true, those lists overlap
			// in the same cell.
			DataTemplate optionsTemplate1 = new DataTemplate();
			CollectionView optionsList1 = new CollectionView();
			Grid.SetRow(optionsList1, 1);
			optionsList1.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(9615)));
			optionsList1.SetBinding(ItemsView.ItemsSourceProperty, new Binding(ResourceStrings.GetString(9569)));
			optionsList1.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 3.0 };
			// The CollectionView calls the LoadTemplate delegate whenever it needs an item view.
			// The builder receives the template, list, grid and page in that order through its
			// array.
			ViewFactory viewFactory = new ViewFactory();
			viewFactory.Arguments = new object[] { optionsTemplate1, optionsList1, mainGrid, this };
			viewFactory.Page = this;
			((IDataTemplate)optionsTemplate1).LoadTemplate = viewFactory.BuildView;
			optionsList1.ItemTemplate = optionsTemplate1;
			mainGrid.Children.Add(optionsList1);

			DataTemplate optionsTemplate2 = new DataTemplate();
			CollectionView optionsList2 = new CollectionView();
			Grid.SetRow(optionsList2, 1);
			optionsList2.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(9582)));
			optionsList2.SetBinding(ItemsView.ItemsSourceProperty, new Binding(ResourceStrings.GetString(9539)));
			optionsList2.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 3.0 };
			// This block repeats the first list's pattern with a different builder type and
			// different binding paths. The next five blocks follow the same shape.
			BuildContext buildContext = new BuildContext();
			buildContext.Arguments = new object[] { optionsTemplate2, optionsList2, mainGrid, this };
			buildContext.Page = this;
			((IDataTemplate)optionsTemplate2).LoadTemplate = buildContext.BuildContent;
			optionsList2.ItemTemplate = optionsTemplate2;
			mainGrid.Children.Add(optionsList2);

			DataTemplate optionsTemplate3 = new DataTemplate();
			CollectionView optionsList3 = new CollectionView();
			Grid.SetRow(optionsList3, 1);
			optionsList3.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(9552)));
			optionsList3.SetBinding(ItemsView.ItemsSourceProperty, new Binding(ResourceStrings.GetString(9509)));
			optionsList3.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 3.0 };
			ContentBuilder contentBuilder = new ContentBuilder();
			contentBuilder.ParentValues = new object[] { optionsTemplate3, optionsList3, mainGrid, this };
			contentBuilder.Page = this;
			((IDataTemplate)optionsTemplate3).LoadTemplate = contentBuilder.BuildContent;
			optionsList3.ItemTemplate = optionsTemplate3;
			mainGrid.Children.Add(optionsList3);

			DataTemplate optionsTemplate4 = new DataTemplate();
			CollectionView optionsList4 = new CollectionView();
			Grid.SetRow(optionsList4, 1);
			optionsList4.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(9522)));
			optionsList4.SetBinding(ItemsView.ItemsSourceProperty, new Binding(ResourceStrings.GetString(9480)));
			optionsList4.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 3.0 };
			PageScope pageScope = new PageScope();
			pageScope.ContextValues = new object[] { optionsTemplate4, optionsList4, mainGrid, this };
			pageScope.Page = this;
			((IDataTemplate)optionsTemplate4).LoadTemplate = pageScope.BuildView;
			optionsList4.ItemTemplate = optionsTemplate4;
			mainGrid.Children.Add(optionsList4);

			DataTemplate optionsTemplate5 = new DataTemplate();
			CollectionView optionsList5 = new CollectionView();
			Grid.SetRow(optionsList5, 1);
			optionsList5.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(9498)));
			optionsList5.SetBinding(ItemsView.ItemsSourceProperty, new Binding(ResourceStrings.GetString(9965)));
			optionsList5.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 3.0 };
			PageContext pageContext = new PageContext();
			pageContext.ContextValues = new object[] { optionsTemplate5, optionsList5, mainGrid, this };
			pageContext.Page = this;
			((IDataTemplate)optionsTemplate5).LoadTemplate = pageContext.BuildContent;
			optionsList5.ItemTemplate = optionsTemplate5;
			mainGrid.Children.Add(optionsList5);

			DataTemplate optionsTemplate6 = new DataTemplate();
			CollectionView optionsList6 = new CollectionView();
			Grid.SetRow(optionsList6, 1);
			optionsList6.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(9921)));
			optionsList6.SetBinding(ItemsView.ItemsSourceProperty, new Binding(ResourceStrings.GetString(9941)));
			optionsList6.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 3.0 };
			SortPageContext sortPageContext = new SortPageContext();
			sortPageContext.ParentValues = new object[] { optionsTemplate6, optionsList6, mainGrid, this };
			sortPageContext.Page = this;
			((IDataTemplate)optionsTemplate6).LoadTemplate = sortPageContext.BuildContent;
			optionsList6.ItemTemplate = optionsTemplate6;
			mainGrid.Children.Add(optionsList6);

			DataTemplate optionsTemplate7 = new DataTemplate();
			CollectionView optionsList7 = new CollectionView();
			Grid.SetRow(optionsList7, 1);
			optionsList7.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(9903)));
			optionsList7.SetBinding(ItemsView.ItemsSourceProperty, new Binding(ResourceStrings.GetString(9859)));
			optionsList7.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 3.0 };
			LayoutBuilder layoutBuilder = new LayoutBuilder();
			layoutBuilder.ParentValues = new object[] { optionsTemplate7, optionsList7, mainGrid, this };
			layoutBuilder.Page = this;
			((IDataTemplate)optionsTemplate7).LoadTemplate = layoutBuilder.BuildLayout;
			optionsList7.ItemTemplate = optionsTemplate7;
			mainGrid.Children.Add(optionsList7);

			// The caption row (row 2) is a two-column grid: the label sits in column 0 and a
			// 1-unit-high BoxView, centered vertically, sits in column 1 as a rule line.
			Grid captionGrid = new Grid();
			Grid.SetRow(captionGrid, 2);
			captionGrid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(ResourceStrings.GetString(9875)));
			Label captionLabel = new Label();
			Grid.SetColumn(captionLabel, 0);
			captionLabel.Text = ResourceStrings.GetString(9880);
			captionLabel.SetAppThemeColor(Label.TextColorProperty, (Color)GetStaticResource(ResourceStrings.GetString(9835)), (Color)GetStaticResource(ResourceStrings.GetString(9854)));
			captionGrid.Children.Add(captionLabel);
			BoxView separator = new BoxView();
			Grid.SetColumn(separator, 1);
			separator.HeightRequest = 1.0;
			separator.VerticalOptions = LayoutOptions.Center;
			// The separator uses SetDynamicResource with the same key the caption reads statically
			// for its light-theme color. The line therefore tracks runtime changes to that
			// resource, while the label keeps the value read at build time.
			separator.SetDynamicResource(BoxView.ColorProperty, ResourceStrings.GetString(9835));
			captionGrid.Children.Add(separator);
			mainGrid.Children.Add(captionGrid);

			// Unlike the option lists, the sort list in row 3 gets no IsVisible binding here.
			DataTemplate sortTemplate = new DataTemplate();
			CollectionView sortList = new CollectionView();
			Grid.SetRow(sortList, 3);
			sortList.SetBinding(ItemsView.ItemsSourceProperty, new Binding(ResourceStrings.GetString(9814)));
			sortList.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 3.0 };
			LayoutBuilder2 layoutBuilder2 = new LayoutBuilder2();
			layoutBuilder2.ParentValues = new object[] { sortTemplate, sortList, mainGrid, this };
			layoutBuilder2.Page = this;
			((IDataTemplate)sortTemplate).LoadTemplate = layoutBuilder2.CreateContent;
			sortList.ItemTemplate = sortTemplate;
			mainGrid.Children.Add(sortList);

			// The button in row 4 is right-aligned and has a larger top margin (7 against 3
			// elsewhere) to separate it from the list. Its command is bound to the view model. Its
			// style is read once, while its text color is dynamic.
			Button actionButton = new Button();
			Grid.SetRow(actionButton, 4);
			actionButton.Margin = new Thickness(3.0, 7.0, 3.0, 3.0);
			actionButton.SetBinding(Button.CommandProperty, new Binding(ResourceStrings.GetString(9760)));
			actionButton.HorizontalOptions = LayoutOptions.End;
			actionButton.Style = (Style)GetStaticResource(ResourceStrings.GetString(9770));
			actionButton.SetDynamicResource(Button.TextColorProperty, ResourceStrings.GetString(9784));
			mainGrid.Children.Add(actionButton);

			// Content is assigned last, so the page takes the finished tree in a single step.
			Content = mainGrid;
		}

		/// <summary>
		/// Looks in the page's Resources first and falls back to the Application.Current.Resources
		/// indexer. A key found in neither throws from that indexer instead of returning null. For
		/// example, the key added with Thickness(5) resolves locally, while theme color keys not
		/// defined on the page come from the application.
		/// </summary>
		private object GetStaticResource(string key)
		{
			object value;
			if (Resources.TryGetValue(key, out value)) {
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
