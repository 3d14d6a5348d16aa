/*
 * Loads the popup page's layout from XAML, caches its named controls, and provides four item
 * templates that differ only in frame style key, grid name and bound text path. Each template
 * property calls CreateFilterTemplate again on every read, so every access returns a new
 * DataTemplate. The cached control fields stay null until init runs.
 */
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views {
    public partial class PopFiltersPage : Rg.Plugins.Popup.Pages.PopupPage {

        private Rg.Plugins.Popup.Pages.PopupPage PopFiltersPopup;
        private CollectionView DetailsCollectionView;
        private ImageButton FacebookButton;
        private ImageButton InstagrambButton;
        private Button ButtonLogin;

        private void init() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Qualatra.Views.PopFiltersPage));
            // The XAML name looked up here differs from the field's name.
            PopFiltersPopup = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Rg.Plugins.Popup.Pages.PopupPage>(this, "PopFiltersPage");
            DetailsCollectionView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>(this, "GroupDetailsCollectionView");
            FacebookButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ImageButton>(this, "FacebookButton");
            InstagrambButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ImageButton>(this, "InstagrambButton");
            ButtonLogin = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "ButtonLogin");
        }

        private DataTemplate FirstFilterTemplate => CreateFilterTemplate("FirstFilterFrameStyle", "FirstFilterGrid", "FirstFilterText");

        private DataTemplate SecondFilterTemplate => CreateFilterTemplate("SecondFilterFrameStyle", "SecondFilterGrid", "SecondFilterText");

        private DataTemplate ThirdFilterTemplate => CreateFilterTemplate("ThirdFilterFrameStyle", "ThirdFilterGrid", "ThirdFilterText");

        private DataTemplate FourthFilterTemplate => CreateFilterTemplate("FourthFilterFrameStyle", "FourthFilterGrid", "FourthFilterText");

        /// <summary>
        /// Each item built from the template gets its own NameScope on its frame, so the same grid
        /// name can be registered once per item without clashing with other items.
        /// </summary>
        private static DataTemplate CreateFilterTemplate(string frameStyleKey, string gridName, string textPath) {
            return new DataTemplate(() => {
                var frame = new Frame();
                var nameScope = new NameScope();
                NameScope.SetNameScope(frame, nameScope);

                var grid = new Grid();
                ((INameScope)nameScope).RegisterName(gridName, grid);
                grid.StyleId = gridName;

                // A dynamic resource keeps the frame style in step with later changes to the
                // resource entry under this key.
                frame.SetDynamicResource(VisualElement.StyleProperty, frameStyleKey);

                var label = new Label { VerticalTextAlignment = TextAlignment.Center };
                // The path resolves against each item's BindingContext, so "FirstFilterText" reads
                // that property from the bound item.
                label.SetBinding(Label.TextProperty, textPath);
                grid.Children.Add(label);

                // The frame's content is the swipe view, which in turn holds the grid and its
                // label.
                frame.Content = new SwipeView { Content = grid };
                return frame;
            });
        }
    }
}
