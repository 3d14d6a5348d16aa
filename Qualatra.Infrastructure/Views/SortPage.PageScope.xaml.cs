/*
 * Builds one tappable row of the sort popup in code: a grid with a check icon in column 0 and a
 * label in column 1. A tap on the row sends its bound parameter to a command on a named element.
 * Resources and named elements are looked up through ContextValues in order. Resource lookup then
 * falls back to the application's resources, and both lookups throw KeyNotFoundException when
 * nothing matches.
 */
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms.Xaml;
using Qualatra.Core.ModelViews;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Rg.Plugins.Popup.Enums;
using Qualatra.Infrastructure.ViewModels;
using App.Resources;

namespace Qualatra.Infrastructure.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SortPage : PopupPage
	{
		private sealed partial class PageScope
		{
			internal object BuildView()
			{
				var grid = new Grid();
				// Gives the row its own name scope, apart from the scopes searched by FindByName.
				NameScope.SetNameScope(grid, new NameScope());
				grid.Padding = (Thickness)FindResource(ResourceStrings.GetString(9013));
				// The column string is parsed the way a XAML attribute would be, which defines the
				// two columns used below.
				grid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(ResourceStrings.GetString(15411)));

				// Tapping a row hands its option to the command of the named element.
				var tapGesture = new TapGestureRecognizer();
				// The command source is resolved once, while the row is built, and the path is
				// read on that element rather than on the row's binding context.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(ResourceStrings.GetString(15414), source: FindByName(ResourceStrings.GetString(15384))));
				// With no source set, the parameter binds against the row's own BindingContext.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(ResourceStrings.GetString(15847)));
				tapGesture.NumberOfTapsRequired = 1;
				grid.GestureRecognizers.Add(tapGesture);

				var checkIcon = new Image();
				Grid.SetColumn(checkIcon, 0);
				checkIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(ResourceStrings.GetString(15849)));
				var iconSource = new FontImageSource
				{
					FontFamily = ResourceStrings.GetString(15858),
					Glyph = ResourceStrings.GetString(9009),
					Size = (double)new FontSizeConverter().ConvertFromInvariantString(ResourceStrings.GetString(15813))
				};
				// Both theme colours are looked up now, so both keys must exist or building
				// throws.
				iconSource.SetOnAppTheme(FontImageSource.ColorProperty, FindResource(ResourceStrings.GetString(15814)), FindResource(ResourceStrings.GetString(15778)));
				checkIcon.Source = iconSource;
				grid.Children.Add(checkIcon);

				var titleLabel = new Label();
				Grid.SetColumn(titleLabel, 1);
				titleLabel.Margin = new Thickness(10, 0, 0, 0);
				titleLabel.SetBinding(Label.TextProperty, new Binding(ResourceStrings.GetString(15747)));
				grid.Children.Add(titleLabel);

				return grid;
			}

			private object FindResource(string key)
			{
				// Entries are checked in array order, so the first match wins over any later
				// duplicate key.
				foreach (var value in ContextValues)
				{
					if (value is IResourcesProvider provider && provider.IsResourcesCreated && provider.Resources.TryGetValue(key, out var resource))
						return resource;
					if (value is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var entry))
						return entry;
				}

				// Application resources are only the last fallback.
				if (Application.Current is IResourcesProvider application && application.IsResourcesCreated && application.Resources.TryGetValue(key, out var appResource))
					return appResource;

				throw new KeyNotFoundException("Resource not found: " + key);
			}

			private object FindByName(string name)
			{
				foreach (var value in ContextValues)
				{
					// Values without a name scope yield null and are skipped.
					if (value is BindableObject bindable && NameScope.GetNameScope(bindable)?.FindByName(name) is object target)
						return target;
				}

				throw new KeyNotFoundException("Element not found: " + name);
			}
		}

		private sealed partial class PageContext
		{
			internal object[] ContextValues;
			internal SortPage Page;
		}
	}
}
