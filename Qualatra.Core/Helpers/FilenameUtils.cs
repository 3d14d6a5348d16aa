/*
 * Produces file names from a new random GUID in its default 36-character hyphenated form, with no
 * extension or directory.
 */
using System;
using System.IO;

namespace Qualatra.Core.Helpers
{
    /// <summary>
    /// File name utils.
    /// </summary>
    public static class FilenameUtils
    {
        /// <summary>
        /// Gets the unique file name.
        /// </summary>
        /// <returns>A unique file name.</returns>
        public static string GetUniqueFileName()
        {
            return string.Format("{0}", Guid.NewGuid());
        }
    }
}
