// What a platform renderer does as pages come into view and leave it: Appearing on the page now shown,
// Disappearing on the one it hides, and it marks the page shown as on screen (navigation and modal stacks; Rg's popup stack sends its own).
using System.Linq;
using Xamarin.Forms;

namespace Qualatra.Host
{
    public static class HeadlessAppearing
    {
        static Page shown;
        // A renderer marks its page as on screen; until then Forms holds the page's dialogs back.
        static readonly System.Reflection.PropertyInfo PlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

        public static void Track(Application app)
        {
            shown = null;
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) { Hook(app.MainPage); Update(app); } };
            app.ModalPushed += (s, e) => { Hook(e.Modal); Update(app); };
            app.ModalPopped += (s, e) => Update(app);
        }

        static void Hook(Page page)
        {
            if (!(page is NavigationPage np)) return;
            np.Pushed += (s, e) => Update(Application.Current);
            np.Popped += (s, e) => Update(Application.Current);
            np.PoppedToRoot += (s, e) => Update(Application.Current);
        }

        static void Update(Application app)
        {
            Page page = app.MainPage;
            var modal = page?.Navigation.ModalStack.LastOrDefault();
            if (modal != null) page = modal;
            while (page is NavigationPage np && np.CurrentPage != null) page = np.CurrentPage;
            if (page == shown) return;
            shown?.SendDisappearing();
            shown = page;
            if (page != null) PlatformEnabled.SetValue(page, true);
            page?.SendAppearing();
        }
    }
}
