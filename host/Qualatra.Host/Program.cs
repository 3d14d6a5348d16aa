// The start on this machine: does headless what MainActivity does on a phone, then prints the page reached.
using System;
using System.Linq;
using Qualatra.Droid;
using Xamarin.Forms;

namespace Qualatra.Host
{
    public static class Program
    {
        /// <summary>Starts the app as MainActivity does and runs it until it has settled on a page.</summary>
        public static (App app, MainLoop loop) Start()
        {
            var loop = Headless.Init();
            App app = null;
            loop.Post(_ =>
            {
                Forms.SetFlags("Brush_Experimental", "Expander_Experimental", "IndicatorView_Experimental");
                app = new App(new AndroidInitializer());
                Application.Current = app;
                HeadlessAppearing.Track(app);
                app.SendStart();
            }, null);
            loop.Pump(TimeSpan.FromSeconds(1), () => Headless.VisiblePage(app) != null);
            return (app, loop);
        }

        public static int Main()
        {
            var (app, _) = Start();
            var page = Headless.VisiblePage(app);
            if (page == null)
            {
                Console.WriteLine("No page was reached.");
                return 1;
            }
            Console.WriteLine($"Page: {page.GetType().Name}  \"{page.Title}\"");
            foreach (var text in Headless.Texts(page))
                Console.WriteLine("  " + text);
            return 0;
        }
    }
}
