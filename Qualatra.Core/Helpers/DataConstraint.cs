/*
 * Describes the input rules for one barcode symbology as DataValidator reads them. A rule gives
 * either an explicit set of allowed lengths or an inclusive MinLength to MaxLength range, plus the
 * allowed characters. A non-null ValidLengths makes the validator ignore the range entirely. A
 * ValidChars value of exactly "ASCII 0-127" is treated as a code-range marker rather than a list
 * of characters.
 */
using System.Collections.Generic;

namespace Qualatra.Core.Helpers
{
    /// <summary>
    /// The object that what should be the object data for each barcode symbology
    /// </summary>
    public class DataConstraint
    {
        int _minLength = 0;
        int _maxLength = 0;
        /// <summary>
        /// Null by default, which makes DataValidator fall back to the MinLength/MaxLength range.
        /// </summary>
        List<int> _validLengths = null;
        string _validChars = null;

        /// <summary>
        /// Gets or sets the minimum length for that symbology
        /// </summary>
        /// <value>The minimum length.</value>
        public int MinLength { get { return _minLength; } set { _minLength = value; } }

        /// <summary>
        /// Gets or sets the maximum length for that symbology
        /// </summary>
        /// <value>The maximum length.</value>
        public int MaxLength { get { return _maxLength; } set { _maxLength = value; } }

        /// <summary>
        /// Gets or sets all valid lengths for that symbology
        /// </summary>
        /// <value>The valid lengths.</value>
        public List<int> ValidLengths { get { return _validLengths; } set { _validLengths = value; } }

        /// <summary>
        /// Gets or sets all valid chars for that symbol
        /// </summary>
        /// <value>The valid chars.</value>
        public string ValidChars { get { return _validChars; } set { _validChars = value; } }
    }
}
