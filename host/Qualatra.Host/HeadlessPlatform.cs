// Headless platform services for Xamarin.Forms: what the Android platform gives Forms on a phone
// (main thread, timers, sizes, colours), here for a console host with no screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Qualatra.Host
{
    /// <summary>The UI thread: a queue of work run one item at a time on the thread that pumps it.</summary>
    public sealed class MainLoop : SynchronizationContext
    {
        /// <summary>
        /// Unbounded and thread-safe. Post adds from any thread, but only Pump takes items out, so
        /// work waits until some thread pumps.
        /// </summary>
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        /// <summary>
        /// Null until Pump first runs; it is then set to whichever thread pumps.
        /// </summary>
        public Thread Thread { get; private set; }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        /// <summary>
        /// On the pump thread this runs inline, since waiting there would block the only thread
        /// that empties the queue. Elsewhere it posts and blocks until the item has run, even if
        /// the item threw. Before any Pump, Thread is null, so every caller posts and waits.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        /// <summary>Runs queued work until none has come for <paramref name="idle"/> or <paramref name="until"/> holds.</summary>
        public void Pump(TimeSpan idle, Func<bool> until = null, TimeSpan? max = null)
        {
            // Claims the calling thread as the UI thread and installs this context, so awaits made
            // on it resume through Post.
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            // Enforces a hard limit of max, 60 seconds by default, even while work keeps arriving.
            var end = DateTime.UtcNow + (max ?? TimeSpan.FromSeconds(60));
            while (DateTime.UtcNow < end)
            {
                // Runs once per turn, so dialogs raised by the last item are released before the
                // loop waits again.
                Headless.SendPendingDialogs();
                // Waits up to idle for one item. An idle wait ends the pump only when until is
                // absent or returns true. For example, with idle at 200 ms and no until, the pump
                // returns after the first 200 ms without work.
                if (queue.TryTake(out var item, idle))
                    item.Item1(item.Item2);
                else if (until == null || until())
                    return;
            }
        }
    }

    /// <summary>
    /// Every 16 ms a timer thread posts SendSignals onto the loop. Animation signals therefore run
    /// on the UI thread, and only while it is pumped.
    /// </summary>
    sealed class HeadlessTicker : Ticker
    {
        readonly MainLoop loop;
        Timer timer;
        public HeadlessTicker(MainLoop loop) { this.loop = loop; }
        protected override void EnableTimer() => timer = new Timer(_ => loop.Post(s => SendSignals(), null), null, 16, 16);
        /// <summary>
        /// Disposing stops new ticks, but items already posted still run.
        /// </summary>
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        readonly MainLoop loop;
        public HeadlessPlatformServices(MainLoop loop) { this.loop = loop; }
        /// <summary>
        /// Before any Pump, loop.Thread is null, so every thread reports that an invoke is
        /// required.
        /// </summary>
        public bool IsInvokeRequired => Thread.CurrentThread != loop.Thread;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        /// <summary>
        /// Forms sees Android, so OnPlatform and RuntimePlatform branches take their Android
        /// values.
        /// </summary>
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new HeadlessTicker(loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Hashes the UTF-8 bytes; Convert.ToHexString returns uppercase hex.
        /// </summary>
        public string GetHash(string input) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Returns fixed sizes for each NamedSize; Default and any other value fall through to 14.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 18, NamedSize.Title => 22, NamedSize.Header => 16, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14 };
        /// <summary>
        /// Every view measures as 0 by 0, so native measurement contributes no size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");
        public void QuitApplication() { }
        /// <summary>
        /// The callback runs on the loop each interval until it returns false, and the timer is
        /// then disposed. timer is declared before it is assigned so the lambda can capture it.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => loop.Post(s => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }
    }

    sealed class HeadlessResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Sets up Forms the way the Android platform does, then prints what a user would see.</summary>
    public static class Headless
    {
        /// <summary>
        /// Holds every alert, choice list and prompt that Print records, in order. It is shared
        /// across Init calls and never cleared here.
        /// </summary>
        public static readonly List<string> Dialogs = new List<string>();
        static bool started;

        /// <summary>
        /// Platform services, device info and resources are replaced with a new loop on every call.
        /// The dialog subscriptions are made only once, guarded by started, so repeated calls do
        /// not record each dialog twice.
        /// </summary>
        public static MainLoop Init()
        {
            var loop = new MainLoop();
            Device.PlatformServices = new HeadlessPlatformServices(loop);
            Device.Info = new HeadlessDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, HeadlessResources>();
            if (started) return loop;
            started = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, "Xamarin.SendAlert", (p, a) =>
            {
                Print($"[dialog] {a.Title}: {a.Message} [{a.Accept}|{a.Cancel}]");
                // Answers with the accept button when there is one; an alert with only a cancel
                // button resolves false.
                a.SetResult(a.Accept != null);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, "Xamarin.ShowActionSheet", (p, a) =>
            {
                Print($"[choices] {a.Title}: {string.Join(" | ", a.Buttons ?? Enumerable.Empty<string>())}");
                // Always picks the cancel button, which may be null.
                a.SetResult(a.Cancel);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(Dialogs, "Xamarin.SendPrompt", (p, a) =>
            {
                Print($"[prompt] {a.Title}: {a.Message}");
                // Resolves as if the user dismissed the prompt.
                a.SetResult(null);
            });
            return loop;
        }

        /// <summary>
        /// Found by name with non-public flags included, so the property is reached whatever its
        /// access level.
        /// </summary>
        static readonly System.Reflection.PropertyInfo platformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        /// <summary>A page holds its dialogs until a renderer shows it: this hands on those of the pages in view.</summary>
        public static void SendPendingDialogs()
        {
            var app = Application.Current;
            // Toggling IsPlatformEnabled to true and straight back to false releases a page's held
            // dialogs and leaves it marked not enabled. Pages that are already enabled are
            // skipped. When MainPage is also the visible page, it is toggled twice.
            foreach (var page in new[] { app?.MainPage, VisiblePage(app) })
                if (page != null && !(bool)platformEnabled.GetValue(page)) { platformEnabled.SetValue(page, true); platformEnabled.SetValue(page, false); }
        }

        /// <summary>
        /// Records the line and echoes it to the console.
        /// </summary>
        static void Print(string line) { Dialogs.Add(line); Console.WriteLine(line); }

        /// <summary>The page a user sees on top: the last modal page, else the current page of the main page.</summary>
        public static Page VisiblePage(Application app)
        {
            Page page = app?.MainPage;
            if (page == null) return null;
            // The top popup sits above everything and is returned as is, without descending into
            // it.
            var popup = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null) return popup;
            var modal = page.Navigation.ModalStack.LastOrDefault();
            if (modal != null) page = modal;
            // Descends through the current page of navigation and tabbed pages and the detail of
            // flyout pages until none applies. For example, a NavigationPage showing a TabbedPage
            // on tab B returns B.
            while (true)
            {
                if (page is NavigationPage np && np.CurrentPage != null) page = np.CurrentPage;
                else if (page is TabbedPage tp && tp.CurrentPage != null) page = tp.CurrentPage;
                else if (page is FlyoutPage fp && fp.Detail != null) page = fp.Detail;
                else return page;
            }
        }

        /// <summary>The page's title and the texts shown on it, in the order they stand.</summary>
        public static List<string> Texts(Element root)
        {
            var texts = new List<string>();
            void Walk(Element e)
            {
                // A hidden element drops its whole subtree.
                if (e is VisualElement v && !v.IsVisible) return;
                // Placeholders are used only when Text is null. An empty Text is kept instead,
                // then discarded below as whitespace, so an empty Entry contributes nothing.
                string text = e switch
                {
                    Label l => l.Text ?? l.FormattedText?.ToString(),
                    Button b => b.Text,
                    Entry en => en.Text ?? en.Placeholder,
                    Editor ed => ed.Text,
                    SearchBar sb => sb.Text ?? sb.Placeholder,
                    Span s => s.Text,
                    _ => null
                };
                if (!string.IsNullOrWhiteSpace(text)) texts.Add(text.Trim());
                // Item views are expanded from their source. Each item's template, or the one its
                // selector picks, is instantiated fresh and bound to the item, and a ViewCell is
                // walked through its View.
                if (e is ItemsView iv && iv.ItemsSource != null && iv.ItemTemplate != null)
                    foreach (var item in iv.ItemsSource)
                    {
                        var template = iv.ItemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(item, iv) : iv.ItemTemplate;
                        if (template.CreateContent() is Element content)
                        {
                            if (content is BindableObject bo) bo.BindingContext = item;
                            Walk(content is ViewCell vc ? vc.View : content);
                        }
                    }
                // Children are walked after the element's own text, giving depth-first order.
                foreach (var child in ((IElementController)e).LogicalChildren) Walk(child);
            }
            Walk(root);
            return texts;
        }
    }

    /// <summary>
    /// The pixel size equals the scaled size times ScalingFactor: 360 × 3 = 1080 and 640 × 3 =
    /// 1920.
    /// </summary>
    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }
}
