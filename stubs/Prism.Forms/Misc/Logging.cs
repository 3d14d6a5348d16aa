// Stand-in for Prism.Logging (Prism.Core 7.x): the logger contract, its enums and a logger writing to the debug output.
using System.Diagnostics;

namespace Prism.Logging
{
    public enum Category { Debug, Exception, Info, Warn }

    public enum Priority { None, High, Medium, Low }

    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public class DebugLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
            => Debug.WriteLine($"{category.ToString().ToUpperInvariant()}: {message}. Priority: {priority}.");
    }
}
