using System;
using System.IO;
using System.Threading.Tasks;
using Prism.Ioc;
using Qualatra.Host;
using Xamarin.Forms;
using Xunit;

namespace Qualatra.Tests.App
{
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection { }

    /// <summary>Starts the app the way the host does, on a fresh data folder, and drives its UI thread.</summary>
    public sealed class AppRun
    {
        public Qualatra.App App { get; }
        public MainLoop Loop { get; }
        public string DataDir { get; }

        public AppRun(string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "qualatra-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("QUALATRA_DATA", DataDir);
            (App, Loop) = Program.Start();
        }

        public T Resolve<T>() => App.Container.Resolve<T>();

        public Page Page => Headless.VisiblePage(App);

        /// <summary>Runs work on the UI thread and pumps until it and what it started have settled.</summary>
        public T Run<T>(Func<Task<T>> work)
        {
            Task<T> task = null;
            Loop.Post(_ => task = work(), null);
            Loop.Pump(TimeSpan.FromMilliseconds(400), () => task != null && task.IsCompleted);
            return task.GetAwaiter().GetResult();
        }

        public void Run(Action work) => Run(() => { work(); return Task.FromResult(0); });

        /// <summary>Executes a bound command as a tap does, then lets the app settle.</summary>
        public void Tap(System.Windows.Input.ICommand command, object parameter = null) => Run(() => command.Execute(parameter));
    }
}
