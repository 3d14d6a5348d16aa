// Stand-in for Rebex.IO (Rebex.Common): FileSet and the transfer options, as the app calls them.
// Patterns are file-name masks (* and ?) matched in the base folder only.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rebex.IO
{
    public enum TraversalMode { NonRecursive, MatchFilesShallow }

    public enum TransferMethod { Copy }

    // Same order as the app's Constants.ActionToDoOnExistingFiles, which is cast to it.
    public enum ActionOnExistingFiles
    {
        ThrowException, SkipAll, OverwriteAll, OverwriteOlder, OverwriteDifferentSize, ResumeIfPossible, Rename,
        OverwriteDifferentChecksum
    }

    public class FileSet
    {
        private readonly List<string> _patterns = new List<string>();

        public FileSet(string basePath) { BasePath = basePath; }

        public FileSet(string basePath, string pattern) : this(basePath) { Include(pattern); }

        internal string BasePath { get; }

        public FileSet Include(string pattern)
        {
            _patterns.Add(pattern);
            return this;
        }

        public IList<string> GetLocalItems()
        {
            if (!Directory.Exists(BasePath)) return new List<string>();
            return Directory.GetFiles(BasePath).Where(f => IsMatch(Path.GetFileName(f))).ToList();
        }

        internal bool IsMatch(string name) => _patterns.Any(p => MaskMatch(p, name));

        internal static bool HasMask(string path) => path.IndexOfAny(new[] { '*', '?' }) >= 0;

        internal static bool MaskMatch(string mask, string name) =>
            Regex.IsMatch(name, "^" + Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
    }
}
