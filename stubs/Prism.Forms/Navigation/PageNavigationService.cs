// Stand-in for Prism.Navigation.INavigationService and its page navigation (Prism.Forms + Prism.Plugin.Popups):
// paths of page keys ("A", "A/B", "NavigationPage/A", "/A" absolute, "A?k=v"), pushes on Xamarin.Forms'
// NavigationPage or the modal stack, PopupPage targets on Rg's popup stack, and the view-model callbacks
// (IActiveAware set as a page is shown or popped, as Prism's page behaviours do on Appearing/Disappearing).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(Uri uri);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    public interface IPlatformNavigationService : INavigationService
    {
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);
    }

    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => navigationService is IPlatformNavigationService p ? p.NavigateAsync(name, parameters, useModalNavigation, animated) : navigationService.NavigateAsync(name, parameters);

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters, bool? useModalNavigation, bool? animated)
            => navigationService.NavigateAsync(name, parameters, useModalNavigation, animated ?? true);

        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => navigationService is IPlatformNavigationService p ? p.GoBackAsync(parameters, useModalNavigation, animated) : navigationService.GoBackAsync(parameters);
    }

    public class PageNavigationService : IPlatformNavigationService, IPageAware
    {
        private readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>The page this service navigates from; null for the application's own service.</summary>
        public Page Page { get; set; }

        /// <summary>A navigation service bound to the given page, made by the application's container.</summary>
        public static INavigationService For(Page page)
        {
            var nav = ((PrismApplicationBase)Application.Current).Container.Resolve<INavigationService>();
            if (nav is IPageAware aware) aware.Page = page;
            return nav;
        }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null, null, true);
        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => GoBackAsync(parameters, null, true);
        public Task<INavigationResult> NavigateAsync(Uri uri) => NavigateAsync(uri.OriginalString, null, null, true);
        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => NavigateAsync(uri.OriginalString, parameters, null, true);
        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null, null, true);
        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        /// <summary>
        /// Unlike Prism, this runs no IConfirmNavigation check before leaving the current page. It
        /// also sends no INavigatingAware or IInitialize callback to the new pages before they are
        /// shown. Only OnNavigatedFrom, OnNavigatedTo and IActiveAware are invoked, and only after
        /// every segment has been pushed.
        /// </summary>
        public virtual async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var result = new NavigationResult();
            try
            {
                if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException(nameof(name));
                var segments = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
                if (segments.Length == 0) throw new NavigationException($"'{name}' names no page.");
                var app = Application.Current;
                var current = TopPage();
                var anchor = name.StartsWith("/") ? null : Page ?? current;
                var modal = useModalNavigation;
                var shown = new List<(Page Page, NavigationParameters Parameters)>();
                List<Page> replaced = null;

                for (var i = 0; i < segments.Length; i++)
                {
                    var (page, segParams) = CreatePage(segments[i], parameters);
                    shown.Add((page, segParams));
                    if (page is NavigationPage np && i + 1 < segments.Length)
                    {
                        var (root, rootParams) = CreatePage(segments[++i], parameters);
                        shown.Add((root, rootParams));
                        await np.PushAsync(root, false);
                    }
                    if (anchor == null)
                    {
                        replaced = await ClearAllAsync(app);
                        app.MainPage = page;
                    }
                    else
                        await ShowAsync(anchor, page, modal, animated);
                    anchor = page;
                    modal = null;
                }

                var first = shown[0].Parameters;
                if (current != null) Invoke<INavigatedAware>(current, a => a.OnNavigatedFrom(first));
                foreach (var (page, segParams) in shown) Invoke<INavigatedAware>(page, a => a.OnNavigatedTo(segParams));
                foreach (var (page, _) in shown) Invoke<IActiveAware>(page, a => a.IsActive = true);
                if (replaced != null) foreach (var p in replaced) Destroy(p);
                result.Parameters = shown[shown.Count - 1].Parameters;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return result;
        }

        /// <summary>
        /// Prism asks IConfirmNavigation on the page being left and returns a failed result when it
        /// refuses. This stub pops without asking.
        /// </summary>
        public virtual async Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var result = new NavigationResult();
            try
            {
                var backParams = new NavigationParameters(parameters, NavigationMode.Back);
                result.Parameters = backParams;
                var page = Page ?? TopPage();
                var mainNav = Application.Current?.MainPage?.Navigation;
                Page popped;
                if (page is PopupPage popup && PopupNavigation.Instance.PopupStack.Contains(popup))
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, animated);
                    popped = popup;
                }
                else if (useModalNavigation != true && FindNavigationPage(page) is NavigationPage np && np.Navigation.NavigationStack.Count > 1)
                    popped = await np.PopAsync(animated);
                else if (mainNav != null && mainNav.ModalStack.Count > 0)
                    popped = await mainNav.PopModalAsync(animated);
                else
                    throw new NavigationException("There is no page to go back to.");

                Invoke<INavigatedAware>(Leaf(popped), a => a.OnNavigatedFrom(backParams));
                var target = TopPage();
                if (target != null) Invoke<INavigatedAware>(target, a => a.OnNavigatedTo(backParams));
                Invoke<IActiveAware>(Leaf(popped), a => a.IsActive = false);
                Destroy(popped);
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return result;
        }

        private (Page, NavigationParameters) CreatePage(string segment, INavigationParameters parameters)
        {
            var q = segment.IndexOf('?');
            var key = q < 0 ? segment : segment.Substring(0, q);
            var segParams = new NavigationParameters(q < 0 ? null : segment.Substring(q + 1));
            if (parameters != null) foreach (var kv in parameters) segParams.Add(kv.Key, kv.Value);
            segParams.Mode = NavigationMode.New;
            if (!_container.IsRegisteredForNavigation(key))
                throw new NavigationException($"No page is registered for navigation with the name '{key}'.");
            var page = _container.Resolve(typeof(object), key) as Page
                ?? throw new NavigationException($"The type registered as '{key}' is not a page.");
            return (page, segParams);
        }

        private static async Task ShowAsync(Page anchor, Page page, bool? useModalNavigation, bool animated)
        {
            if (page is PopupPage popup)
            {
                await PopupNavigation.Instance.PushAsync(popup, animated);
                return;
            }
            if (anchor is PopupPage) anchor = TopPage(includePopups: false);
            var navPage = anchor as NavigationPage ?? FindNavigationPage(anchor);
            if (useModalNavigation == true || page is NavigationPage || navPage == null)
                await Application.Current.MainPage.Navigation.PushModalAsync(page, animated);
            else
                await navPage.PushAsync(page, animated);
        }

        /// <summary>Takes every page off the screen before the main page is replaced; returns them for destruction.</summary>
        private static async Task<List<Page>> ClearAllAsync(Application app)
        {
            var pages = new List<Page>();
            foreach (var popup in PopupNavigation.Instance.PopupStack.Reverse())
            {
                await PopupNavigation.Instance.RemovePageAsync(popup, false);
                pages.Add(popup);
            }
            var nav = app.MainPage?.Navigation;
            while (nav != null && nav.ModalStack.Count > 0) pages.Add(await nav.PopModalAsync(false));
            if (app.MainPage != null) pages.Add(app.MainPage);
            return pages;
        }

        private static NavigationPage FindNavigationPage(Page page)
        {
            for (Element e = page; e != null; e = e.Parent)
                if (e is NavigationPage np) return np;
            return null;
        }

        /// <summary>The page on top: the last popup, else the last modal page, else the main page, down to its current child.</summary>
        internal static Page TopPage(bool includePopups = true)
        {
            if (includePopups && PopupNavigation.Instance.PopupStack.Count > 0) return PopupNavigation.Instance.PopupStack.Last();
            var main = Application.Current?.MainPage;
            if (main == null) return null;
            return Leaf(main.Navigation.ModalStack.LastOrDefault() ?? main);
        }

        private static Page Leaf(Page page)
        {
            while (true)
            {
                if (page is NavigationPage np && np.CurrentPage != null) page = np.CurrentPage;
                else if (page is TabbedPage tp && tp.CurrentPage != null) page = tp.CurrentPage;
                else if (page is FlyoutPage fp && fp.Detail != null) page = fp.Detail;
                else return page;
            }
        }

        private static void Invoke<T>(Page page, Action<T> action) where T : class
        {
            if (page is T p) action(p);
            if (page.BindingContext is T vm && !ReferenceEquals(vm, page)) action(vm);
        }

        private static void Destroy(Page page)
        {
            if (page is NavigationPage np)
                foreach (var child in np.Navigation.NavigationStack.Reverse()) Destroy(child);
            Invoke<IDestructible>(page, d => d.Destroy());
        }
    }

    internal static class ContainerNavigationExtensions
    {
        public static bool IsRegisteredForNavigation(this IContainerProvider container, string key)
            => container is IContainerRegistry registry && registry.IsRegistered(typeof(object), key);
    }
}
