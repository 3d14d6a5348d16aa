using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Security;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xunit;
using ICommand = System.Windows.Input.ICommand;

namespace Qualatra.Tests.App
{
    /// <summary>Stands behind the licence check in tests only: every context is open.</summary>
    public class OpenLicence : ILicenseManager
    {
        public Task<bool> IsLicValid() => Task.FromResult(true);
        public Task<OperationResultsWithData> Validate() => Task.FromResult(new OperationResultsWithData());
        public LicInfos LicenseSummary() => new LicInfos();
        public Task<OperationResults> CanAccess(Constants.Context ctxt) => Task.FromResult(new OperationResults());
    }

    static class Ui
    {
        public static T Vm<T>(this AppRun run) => Assert.IsType<T>(run.Page.BindingContext);

        /// <summary>Taps the dashboard tile of a page and returns that page's view model.</summary>
        public static T Open<T>(this AppRun run, string page)
        {
            run.Tap(run.Vm<DashboardPageViewModel>().HomePageItems.First(t => t.CommandParameter == page).Command, page);
            return run.Vm<T>();
        }

        /// <summary>Taps the control of the visible page that binds the command: a toolbar item, button, gesture, swipe item
        /// or entry, on the page, in its template, or in an item template filled with the item given. Without an item, a control
        /// outside the item templates is taken whose parameter is the one given. Fails when the page binds the command nowhere
        /// that a user can reach, or when the control is disabled. A tab shows its tabbed page's toolbar too.</summary>
        public static void Press(this AppRun run, System.Windows.Input.ICommand command, object item = null)
        {
            IEnumerable<(ICommand Command, object Parameter, bool Templated)> Reach(object filler) => Controls(run.Page, filler, false)
                .Concat((run.Page.Parent as TabbedPage)?.ToolbarItems.SelectMany(t => Controls(t, filler, false)) ?? Enumerable.Empty<(ICommand, object, bool)>());
            var control = Reach(null).FirstOrDefault(c => c.Command == command && (item == null || Equals(c.Parameter, item)));
            if (control.Command == null && item != null)
                control = Reach(item).FirstOrDefault(c => c.Command == command && c.Templated);
            Assert.True(control.Command != null, $"{run.Page.GetType().Name} binds the command to no control.");
            Assert.True(command.CanExecute(control.Parameter), $"The control of {run.Page.GetType().Name} is disabled.");
            run.Tap(command, control.Parameter);
        }

        /// <summary>The commands bound to the visible controls under an element, with their parameters.</summary>
        static IEnumerable<(ICommand Command, object Parameter, bool Templated)> Controls(BindableObject e, object item, bool templated)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            foreach (var field in e.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
                if (field.GetValue(null) is BindableProperty p && p.ReturnType == typeof(ICommand) && e.GetValue(p) is ICommand c)
                {
                    var parameter = e.GetType().GetField(p.PropertyName + "ParameterProperty", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;
                    yield return (c, parameter == null ? null : e.GetValue(parameter), templated);
                }
            var children = e is Element el ? ((IElementController)el).LogicalChildren.Cast<BindableObject>() : Enumerable.Empty<BindableObject>();
            if (e is Page page) children = children.Concat(page.ToolbarItems);
            if (e is View view) children = children.Concat(view.GestureRecognizers.OfType<BindableObject>()).Concat(view.Behaviors);
            if (e is SwipeView swipe) children = children.Concat(new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }.SelectMany(i => i).OfType<BindableObject>());
            if (e is Cell cell) children = children.Concat(cell.ContextActions);
            if (e is ViewCell viewCell && viewCell.View != null) children = children.Append(viewCell.View);
            var template = (e as ItemsView)?.ItemTemplate ?? (e as ListView)?.ItemTemplate;
            if (template is DataTemplateSelector selector) template = item == null ? null : selector.SelectTemplate(item, e);
            if (template != null && (item != null || !templated))
            {
                var content = (BindableObject)template.CreateContent();
                ((Element)content).Parent = (Element)e;
                content.BindingContext = item;
                children = children.Append(content);
                templated = true;
            }
            foreach (var child in children)
                foreach (var control in Controls(child, item, templated))
                    yield return control;
        }

        /// <summary>The stand-in camera sees a CODE 128 image of the code.</summary>
        public static void Scan(this AppRun run, System.Windows.Input.ICommand scan, string code)
        {
            var image = System.IO.Path.Combine(run.DataDir, "scan.png");
            var pixels = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.CODE_128, Options = { Width = 300, Height = 80 } }.Write(code);
            using (var img = SixLabors.ImageSharp.Image.LoadPixelData<SixLabors.ImageSharp.PixelFormats.Bgra32>(pixels.Pixels, pixels.Width, pixels.Height)) SixLabors.ImageSharp.ImageExtensions.SaveAsPng(img, image);
            System.Environment.SetEnvironmentVariable("QUALATRA_SCAN", image);
            try { run.Press(scan); }
            finally { System.Environment.SetEnvironmentVariable("QUALATRA_SCAN", null); }
        }

        /// <summary>The back button, as Prism handles it on a device: back through the page's navigation service.</summary>
        public static void Back(this AppRun run) => run.Run(() => ((Prism.Navigation.INavigationService)typeof(Qualatra.Infrastructure.ViewModels.NavigationViewModel)
            .GetField("NavigationService", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(run.Page.BindingContext)).GoBackAsync());
    }
}
