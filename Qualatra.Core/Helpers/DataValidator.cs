/*
 * Checks a barcode string against the per-symbology rules in a static table and reports the
 * outcome as an OperationResults. ValidateBarcode runs its checks in a fixed order: null, then
 * length, then allowed characters, then an extra rule for UPC-E, ITF, Code 39 or Codabar. It stops
 * at the first failure, so a failed result has Success false and exactly one message. Symbologies
 * with no table entry, and those without an extra rule, come back as a success with no messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualatra.Core.Helpers
{
    /// <summary>
    /// Used to validate barcode data for potential errors
    /// </summary>
    public static class DataValidator
    {
        // Constraints for each barcode symbology
        static readonly Dictionary<Constants.BarcodeType, DataConstraint> _symbologyConstraints = new Dictionary<Constants.BarcodeType, DataConstraint>()
        {
            { Constants.BarcodeType.UPC_A,         new DataConstraint { MinLength = 11, MaxLength = 12, ValidChars = "0123456789" }},
            { Constants.BarcodeType.UPC_E,         new DataConstraint { ValidLengths = new List<int>{ 6, 7, 8, 11, 12 }, ValidChars = "0123456789" }},
            { Constants.BarcodeType.JAN13_EAN13,   new DataConstraint { MinLength = 12, MaxLength = 13, ValidChars = "0123456789" }},
            { Constants.BarcodeType.JAN8_EAN8,     new DataConstraint { MinLength = 7, MaxLength = 8, ValidChars = "0123456789" }},
            { Constants.BarcodeType.CODE39,        new DataConstraint { MinLength = 1, MaxLength = 255, ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ -.$/+%*" }},
            { Constants.BarcodeType.ITF,           new DataConstraint { MinLength = 2, MaxLength = 255, ValidChars = "0123456789" }},
            { Constants.BarcodeType.CODABAR_NW_7,  new DataConstraint { MinLength = 2, MaxLength = 255, ValidChars = "0123456789-$:/.+ABCD" }},
            { Constants.BarcodeType.CODE93,        new DataConstraint { MinLength = 1, MaxLength = 255, ValidChars = "ASCII 0-127"}},
            { Constants.BarcodeType.CODE128,       new DataConstraint { MinLength = 1, MaxLength = 253, ValidChars = "ASCII 0-127"}},
            { Constants.BarcodeType.GS1_128,       new DataConstraint { MinLength = 1, MaxLength = 253, ValidChars = "ASCII 0-127"}},
            { Constants.BarcodeType.GS1_DATABAR_OMNIDIRECTIONAL,  new DataConstraint { MinLength = 13, MaxLength = 13, ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ -.$/+%" }},
            { Constants.BarcodeType.GS1_DATABAR_TRUNCATED,        new DataConstraint { MinLength = 13, MaxLength = 13, ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ -.$/+%" }},
            { Constants.BarcodeType.GS1_DATABAR_LIMITED,          new DataConstraint { MinLength = 13, MaxLength = 13, ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ -.$/+%" }},
            { Constants.BarcodeType.GS1_DATABAR_EXPANDED,         new DataConstraint { MinLength = 2, MaxLength = 255, ValidChars = "0123456789\u0001\u001d\u009d\u001c" }}
        };

        /// <summary>
        /// Validates the barcode.
        /// </summary>
        /// <returns>The result of the validation, with its messages.</returns>
        /// <param name="type">Type of barcode</param>
        /// <param name="barcode">Barcode to validate</param>
        public static OperationResults ValidateBarcode(Constants.BarcodeType type, string barcode)
        {
            // Starts as Success = true with no messages. Every check below only flips it to false
            // and returns, so reaching the end means every applicable check passed.
            OperationResults opResult = new OperationResults();
            // Check if barcode is null
            if (barcode == null)
            {
                opResult.Success = false;
                opResult.AddMessage(Constants.DataCannotBeNull);
                return opResult;
            }
            // Lookup the constraints of the symbology
            DataConstraint constraint;
            // A type absent from the table skips every check and falls through to the final return
            // as a success.
            if (_symbologyConstraints.TryGetValue(type, out constraint))
            {
                // An explicit length list takes precedence over MinLength/MaxLength. For UPC-E,
                // lengths 6, 7, 8, 11 and 12 pass, while 9 or 10 fail even though they lie inside
                // that span.
                if (constraint.ValidLengths != null)
                {
                    // Is the barcode a valid length
                    if (!constraint.ValidLengths.Contains(barcode.Length))
                    {
                        opResult.Success = false;
                        opResult.AddMessage("barcode: " + barcode + "\nis not a valid length, valid lengths are: " + string.Join(",", constraint.ValidLengths));
                        return opResult;
                    }
                }
                else
                {
                    // Is the barcode the minimum length
                    if (barcode.Length < constraint.MinLength)
                    {
                        // Both bounds are inclusive. For UPC-A a length of 11 or 12 passes, 10
                        // fails here and 13 fails at the maximum check below.
                        opResult.Success = false;
                        opResult.AddMessage(string.Format("'{0}' does not meet minimum barcode length: {1}", barcode, constraint.MinLength));
                        return opResult;
                    }

                    // Is the barcode over the maximum length
                    if (barcode.Length > constraint.MaxLength)
                    {
                        opResult.Success = false;
                        opResult.AddMessage(string.Format("'{0}' is over the maximum length of: {1}", barcode, constraint.MaxLength));
                        return opResult;
                    }
                }

                // Are the characters of the barcode valid?
                if (constraint.ValidChars == "ASCII 0-127")
                {
                    // For the "ASCII 0-127" marker, every character must have a code of 127 or
                    // below. An accented letter fails here, while control characters pass.
                    if (barcode.All(a => a >= 0 && a <= 127) == false)
                    {
                        opResult.Success = false;
                        opResult.AddMessage("barcode: " + barcode + "\nmust contain the following characters: " + constraint.ValidChars);
                        return opResult;
                    }
                }
                else
                {
                    // Otherwise each character must occur in ValidChars, and the match is
                    // case-sensitive. For Code 39, "abc" fails at this step while "ABC" passes it.
                    if (barcode.All(a => constraint.ValidChars.Contains(a)) == false)
                    {
                        opResult.Success = false;
                        opResult.AddMessage("barcode: " + barcode + "\nmust contain the following characters: " + constraint.ValidChars);
                        return opResult;
                    }
                }

                // If any other barcodes need to be validated with this style they can be added to the else if blocks
                if (type == Constants.BarcodeType.UPC_E)
                {
                    // UPC-E passes with exactly 6 digits, or with any other allowed length (7, 8,
                    // 11 or 12) that begins with '0'. For example, "0123456" passes and "1234567"
                    // fails.
                    if ((barcode.Length == 6) || barcode.StartsWith("0", StringComparison.InvariantCulture))
                    {
                        return opResult;
                    }
                    opResult.Success = false;
                    opResult.AddMessage("UPC-E raw barcodes value must have length of 6 (no checksum, no start/stop) OR start (first character) with a zero '0','"
                                            + barcode + "' is invalid. Data for UPC-E symbology must be in '0xxxxxx' or 'xxxxxx' format");
                    return opResult;
                }
                else if (type == Constants.BarcodeType.ITF)
                {
                    // ITF needs an even number of digits: "1234" passes and "12345" fails. The
                    // minimum of 2 has already been enforced above.
                    if (barcode.Length % 2 == 0)
                        return opResult;
                    else
                    {
                        opResult.Success = false;
                        opResult.AddMessage(string.Format("barcode '{0}' is not valid '{1}'. Count of characters must be even number.", barcode, barcode.Length));
                        return opResult;
                    }
                }
                else if (type == Constants.BarcodeType.CODE39)
                {
                    // Code 39 data must carry the '*' start and stop characters itself. A lone "*"
                    // satisfies both tests because the same character is both first and last.
                    if (barcode.StartsWith("*", StringComparison.InvariantCulture) && barcode.EndsWith("*", StringComparison.InvariantCulture))
                        return opResult;
                    else
                    {
                        opResult.Success = false;
                        opResult.AddMessage("Barcode: '" + barcode + "\nCode39 Barcode text must start with '*' and end with '*'");
                        return opResult;
                    }
                }
                // The symbology branches above all return, so this plain if only runs for types
                // they did not handle.
                if (type == Constants.BarcodeType.CODABAR_NW_7)
                {
                    // Indexing is in range because the Codabar minimum length of 2 has already
                    // been checked.
                    if ("ABCD".Contains(barcode[0]) == false)
                    {
                        opResult.Success = false;
                        opResult.AddMessage("barcode: " + barcode + "\nNW_7 must begin with one of the following characters: ABCD");
                        return opResult;
                    }
                    // The last character must also be one of A, B, C or D.
                    if ("ABCD".Contains(barcode[barcode.Length - 1]) == false)
                    {
                        opResult.Success = false;
                        opResult.AddMessage("barcode: " + barcode + "\nNW_7 must begin with one of the following characters: ABCD");
                        return opResult;
                    }
                    // Interior characters, at positions 1 to Length-2, must not be A to D. "A123B"
                    // passes and "A1B2C" fails on the inner B; for a two-character value the
                    // interior is empty.
                    if ((barcode.Skip(1).Take(barcode.Length - 2)).Any(a => "ABCD".Contains(a)))
                    {
                        opResult.Success = false;
                        // characters ABCD may only exist as the start and stop characters at position 0 and n+1
                        opResult.AddMessage("barcode: " + barcode + "\nNW_7 must begin with one of the following characters: ABCD at pos(0), end with one of the following characters: ABCD at pos(n+1). Any option constraints below: ABCD should be met. Constraint.ValidChars are: " + constraint.ValidChars + "or must contain: A-Das well.");
                        return opResult;
                    }

                    // Codabar passed every check, so the untouched success result is returned.
                    return opResult;
                }
            }
            // Reached for types without a table entry and for symbologies with no extra rule, such
            // as UPC-A, EAN or the GS1 types. Success is still true here.
            return opResult;
        }
    }
}
