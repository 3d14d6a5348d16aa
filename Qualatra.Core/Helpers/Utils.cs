/*
 * Static helpers for the core: argument guards that throw on null or empty values, fixed-format
 * number-to-text conversions, a great-circle distance in metres returned inside an
 * OperationResultsWithData, mappings from piece type ids to tiers types, barcode escape decoding
 * and type-name lookup, comma-decimal parsing, and French labels for enum values. The Distance
 * overloads report bad input through the result's Success flag and messages instead of throwing,
 * while the guards and mappings throw. The class keeps no state; only IsUrl and FromUnixTime are
 * instance members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Qualatra.Core.Helpers;


namespace Qualatra.Core.Helpers
{
	public class Utils
    {

        /// <summary>
        /// Throws ArgumentNullException naming parameterName only for null; empty strings and empty
        /// arrays pass.
        /// </summary>
        public static void ThrowIfNull(object toBeChecked, string parameterName)
        {
            if (toBeChecked == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary>
        /// Null, an empty string and a zero-length array all throw ArgumentNullException. A
        /// whitespace-only string or an empty non-array collection passes. Null doesn't match the
        /// string type pattern, so it reaches the default branch and is caught there.
        /// </summary>
        public static void ThrowIfNullOrEmpty(object toBeChecked, string parameterName)
        {
            switch (toBeChecked)
            {
                case string str when string.IsNullOrEmpty(str):
                    throw new ArgumentNullException(parameterName);
                default:
                {
                    if (toBeChecked == null)
                    {
                        throw new ArgumentNullException(parameterName);
                    }

                    switch (toBeChecked)
                    {
                        // A property pattern, so new int[0] throws and new int[1] passes.
                        case Array {Length: 0}:
                            throw new ArgumentNullException(parameterName);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Does the same null and empty-string checks as ThrowIfNullOrEmpty, without the array
        /// case. It throws ArgumentException whose message is parameterName followed by
        /// Constants.ISEMPTY, so the name appears in the message and not in ParamName.
        /// </summary>
        public static void ThrowArgumentExceptionIfNullOrEmpty(object toBeChecked, string parameterName)
        {
            switch (toBeChecked)
            {
                case string str when string.IsNullOrEmpty(str):
                    throw new ArgumentException(parameterName + Constants.ISEMPTY);
                default:
                {
                    if (toBeChecked == null)
                    {
                        throw new ArgumentException(parameterName + Constants.ISEMPTY);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Always three decimals, using the current culture's separator, so 2.5 becomes "2.500" or
        /// "2,500" depending on the culture.
        /// </summary>
        public static string DoubleToText(double val)
        {
            return string.Format("{0:0.000}", val);
        }

        public static string DecimalToText(decimal val)
        {
            // Always two decimals, using the current culture's separator.
            return string.Format("{0:0.00}", val);
        }

        public static string IntToText(int val)
        {
            // The "0" custom format prints the plain digits with no group separators, so 12345
            // gives "12345".
            return string.Format("{0:0}", val);
        }

        /// <summary>
        /// Uses the spherical law of cosines on degree inputs. The central angle, turned to
        /// degrees, times 60 gives nautical miles, times 1.1515 gives statute miles, times 1.609344
        /// gives kilometres and times 1000 gives metres. For example, points one degree of latitude
        /// apart on the same meridian come out at about 111,190 m.
        /// </summary>
        public static OperationResultsWithData Distance(double lat1, double lon1, double lat2, double lon2)
        {
            var res = new OperationResultsWithData();
            try
            {
                var theta = lon1 - lon2;
                var dist = Math.Sin(Deg2Rad(lat1)) * Math.Sin(Deg2Rad(lat2)) + Math.Cos(Deg2Rad(lat1)) *
                    Math.Cos(Deg2Rad(lat2)) * Math.Cos(Deg2Rad(theta));
                // Rounding can push the cosine sum just past 1 for identical or very close points,
                // and Acos would then return NaN, so the value is clamped to [-1, 1] first.
                dist = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dist)));
                dist = Rad2Deg(dist);
                dist = dist * 60 * 1.1515;
                res.Data = dist * 1.609344 * 1000;
            }
            catch (Exception e)
            {
                // The exception text goes into the result's messages, and Data keeps whatever
                // value it had before the failure.
                res.Success = false;
                res.AddMessage(e.Message);
            }

            return res;
        }

        /// <summary>
        /// The first point is parsed with the invariant culture, so "48.85" parses while "48,85" or
        /// null fails. On failure the result has Success false, the Constants.InvalidGeolocData
        /// message and Data -1 instead of a distance.
        /// </summary>
        public static OperationResultsWithData Distance(string inlat1, string inlon1, double lat2, double lon2)
        {
            var res = new OperationResultsWithData();
            var lat1Parsed =
                double.TryParse(inlat1, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat1);
            var lon1Parsed =
                double.TryParse(inlon1, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon1);

            if (!lat1Parsed || !lon1Parsed)
            {
                res.Success = false;
                res.AddMessage(Constants.InvalidGeolocData);
                res.Data = -1;
                return res;
            }

            return Distance(lat1, lon1, lat2, lon2);
        }


        /// <summary>
        /// Converts degrees to radians, so 180 gives π; Rad2Deg is its inverse.
        /// </summary>
        public static double Deg2Rad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        public static double Rad2Deg(double rad)
        {
            return rad / Math.PI * 180.0;
        }

        /// <summary>
        /// Even ids 2 to 14 map to 2 and odd ids 1 to 13 map to 1. Anything else, such as 0, 15 or
        /// a negative id, throws ArgumentOutOfRangeException with Constants.UnkownPieceType as its
        /// message and no parameter name.
        /// </summary>
        public static int GetTypeTiersIdFromPieceTypeId(int pieceTypeId)
        {
            List<int> lstClientPieces = new List<int>();
            lstClientPieces.Add(2);
            lstClientPieces.Add(4);
            lstClientPieces.Add(6);
            lstClientPieces.Add(8);
            lstClientPieces.Add(10);
            lstClientPieces.Add(12);
            lstClientPieces.Add(14);
            List<int> lstFournisseurPieces = new List<int>() {1, 3, 5, 7, 9, 11, 13};
            if (lstClientPieces.Contains(pieceTypeId))
                return 2;
            if (lstFournisseurPieces.Contains(pieceTypeId))
                return 1;
            throw new ArgumentOutOfRangeException(null, Constants.UnkownPieceType);
        }

        /// <summary>
        /// Uses the same id sets as GetTypeTiersIdFromPieceTypeId but returns Clis for even ids and
        /// Frns for odd ones, so the two lists must change together.
        /// </summary>
        public static Constants.TiersTypeEnum GetTypeTiersEnumIdFromPieceTypeId(int pieceTypeId)
        {
            List<int> lstClientPieces = new List<int>();
            lstClientPieces.Add(2);
            lstClientPieces.Add(4);
            lstClientPieces.Add(6);
            lstClientPieces.Add(8);
            lstClientPieces.Add(10);
            lstClientPieces.Add(12);
            lstClientPieces.Add(14);
            List<int> lstFournisseurPieces = new List<int>() {1, 3, 5, 7, 9, 11, 13};
            if (lstClientPieces.Contains(pieceTypeId))
                return Constants.TiersTypeEnum.Clis;
            if (lstFournisseurPieces.Contains(pieceTypeId))
                return Constants.TiersTypeEnum.Frns;
            throw new ArgumentOutOfRangeException(null, Constants.UnkownPieceType);
        }

        #region BarCode Utlties

        /// <summary>
        /// Decodes text into lstBytes, clearing it first. '#' starts an escape: "##" gives one '#',
        /// and '#' plus two hex digits gives that byte. For example "A#41##" yields 0x41, 0x41,
        /// 0x23. Other characters are cast to a byte, which keeps only the low 8 bits. The method
        /// always returns true.
        /// </summary>
        public static bool Parse(string input, List<byte> lstBytes)
        {
            lstBytes.Clear();
            int parseLenth = input.Length;
            int startParsingPoint = 0;
            for (int i = startParsingPoint; i < parseLenth; i++)
            {
                if (input[i] != '#') //cheking if the current character is escape character (#)
                {
                    lstBytes.Add((byte) input[i]);
                    continue;
                }

                // A lone '#' at the very end is kept as a literal.
                if (i == (parseLenth - 1)) // if # is at the end add it to the list.
                {
                    lstBytes.Add((byte) '#');
                    break;
                }

                if (input[i + 1] == '#')
                {
                    lstBytes.Add((byte) '#');
                    i += 1;
                    continue;
                }

                // A '#' in the second-to-last position can't be followed by two digits, so both
                // remaining characters are added as they are and parsing stops. For example "#4"
                // yields '#' and '4'.
                if (i == (parseLenth - 2))
                {
                    lstBytes.Add((byte) input[i]);
                    lstBytes.Add((byte) input[i + 1]);
                    break;
                }

                // If either following character isn't hex, only the '#' is emitted, and later
                // iterations read the next characters normally, so "#G1" yields '#', 'G', '1'.
                if (!_isHexChar(input[i + 1]))
                {
                    lstBytes.Add((byte) input[i]);
                    continue;
                }

                if (!_isHexChar(input[i + 2]))
                {
                    lstBytes.Add((byte) input[i]);
                    continue;
                }

                // Two hex digits parse to 0–255, so the byte cast keeps the whole value. Adding 2
                // here plus the loop's i++ moves to the first unread character.
                byte hexByte = (byte) Int32.Parse(string.Format("{0}{1}", input[i + 1], input[i + 2]),
                    NumberStyles.HexNumber);
                lstBytes.Add(hexByte);
                i += 2;
            }

            return true;
        }

        /// <summary>
        /// True for 0–9, A–F and a–f, case-insensitively.
        /// </summary>
        public static bool _isHexChar(char ch)
        {
            return ("0123456789ABCDEFabcdef").IndexOf(ch) >= 0;
        }

        /// <summary>
        /// Lower-cases the input, switches on its length, then compares characters at fixed
        /// positions against each known name. For example "ITF" becomes "itf" and returns ITF. For
        /// length 4, index 0 is never compared. Any text that matches nothing, including the empty
        /// string, falls back to CODE128, and a null input throws on ToLower.
        /// </summary>
        public static Constants.BarcodeType GetBarcodeTypeFromText(string input)
        {
            string lowerInput = input.ToLower();

            switch (lowerInput.Length)
            {
                case 3:
                {
                    if (lowerInput[0] == 'i' && lowerInput[1] == 't' && lowerInput[2] == 'f')
                    {
                        return Constants.BarcodeType.ITF;
                    }
                    break;
                }
                case 4:
                {
                    if (lowerInput[3] == 'i' && lowerInput[2] == 'o' && lowerInput[1] == 'e')
                    {
                        return Constants.BarcodeType.UPC_E;
                    }

                    if (lowerInput[3] == 'l' && lowerInput[2] == 'c' && lowerInput[1] == 'a')
                    {
                        return Constants.BarcodeType.UPC_A;
                    }

                    break;
                }

                case 5:
                {
                    if (lowerInput[4] == 'n' && lowerInput[3] == 'i' && lowerInput[2] == 'a' && lowerInput[1] == '0' &&
                        lowerInput[0] == '3')
                    {
                        return Constants.BarcodeType.CODE39;
                    }

                    break;
                }

                case 6:
                {
                    if (lowerInput[5] == '8' && lowerInput[4] == 'l' && lowerInput[3] == 'c' && lowerInput[2] == 'a' &&
                        lowerInput[1] == 's' && lowerInput[0] == 'j')
                    {
                        return Constants.BarcodeType.JAN8_EAN8;
                    }

                    break;
                }

                case 7:
                {
                    if (lowerInput[6] == '1' && lowerInput[5] == '1' && lowerInput[4] == '9' && lowerInput[3] == '3' &&
                        lowerInput[2] == 's' && lowerInput[1] == 'c' && lowerInput[0] == 'j')
                    {
                        return Constants.BarcodeType.JAN13_EAN13;
                    }

                    if (lowerInput[6] == 'r' && lowerInput[5] == 'o' && lowerInput[4] == 'm' && lowerInput[3] == 'a' &&
                        lowerInput[2] == 'e' && lowerInput[1] == 'd' && lowerInput[0] == 'o')
                    {
                        return Constants.BarcodeType.CODABAR_NW_7;
                    }

                    if (lowerInput[6] == 'e' && lowerInput[5] == 'e' && lowerInput[4] == '9' && lowerInput[3] == 'd' &&
                        lowerInput[2] == 'o' && lowerInput[1] == 'c' && lowerInput[0] == 's')
                    {
                        return Constants.BarcodeType.CODE93;
                    }

                    break;
                }

                case 8:
                {
                    if (lowerInput[7] == '2' && lowerInput[6] == '1' && lowerInput[5] == 'e' && lowerInput[4] == 'd' &&
                        lowerInput[3] == 'o' && lowerInput[2] == 'c' && lowerInput[1] == 's' && lowerInput[0] == 'g')
                    {
                        return Constants.BarcodeType.CODE128;
                    }

                    if (lowerInput[7] == 'o' && lowerInput[6] == 'h' && lowerInput[5] == 's' && lowerInput[4] == 'n' &&
                        lowerInput[3] == 'i' && lowerInput[2] == 'd' && lowerInput[1] == 's' && lowerInput[0] == 'g')
                    {
                        return Constants.BarcodeType.GS1_128;
                    }

                    break;
                }

                case 10:
                {
                    if (lowerInput[9] == '0' && lowerInput[8] == '8' && lowerInput[7] == '1' && lowerInput[6] == '3' &&
                        lowerInput[5] == '9' && lowerInput[4] == '6' && lowerInput[3] == 'a' && lowerInput[2] == 'b' &&
                        lowerInput[1] == '2' && lowerInput[0] == 'g')
                    {
                        return Constants.BarcodeType.GS1_DATABAR_OMNIDIRECTIONAL;
                    }

                    if (lowerInput[9] == 'd' && lowerInput[8] == 'e' && lowerInput[7] == 'r' && lowerInput[6] == 'p' &&
                        lowerInput[5] == 'e' && lowerInput[4] == 'r' && lowerInput[3] == 'p' && lowerInput[2] == 't' &&
                        lowerInput[1] == 'n' && lowerInput[0] == 'g')
                    {
                        return Constants.BarcodeType.GS1_DATABAR_TRUNCATED;
                    }

                    if (lowerInput[9] == 't' && lowerInput[8] == 'i' && lowerInput[7] == 'm' && lowerInput[6] == 'i' &&
                        lowerInput[5] == 'l' && lowerInput[4] == 'r' && lowerInput[3] == 'p' && lowerInput[2] == 'o' &&
                        lowerInput[1] == 'r' && lowerInput[0] == 'g')
                    {
                        return Constants.BarcodeType.GS1_DATABAR_LIMITED;
                    }

                    break;
                }

                case 12:
                {
                    if (lowerInput[11] == 'd' && lowerInput[10] == 'e' && lowerInput[9] == 'n' && lowerInput[8] == 'a' &&
                        lowerInput[7] == 'p' && lowerInput[6] == 'x' && lowerInput[5] == 'e' && lowerInput[4] == 'b' &&
                        lowerInput[3] == 'r' && lowerInput[2] == 'a' && lowerInput[1] == 't' && lowerInput[0] == 'g')
                    {
                        return Constants.BarcodeType.GS1_DATABAR_EXPANDED;
                    }

                    break;
                }
            }

            return Constants.BarcodeType.CODE128;
        }

        internal bool IsUrl(string value)
        {
            var urlRegex = new System.Text.RegularExpressions.Regex(("^[a-z][a-z0-9(+]*://[^<>()\\s]+.[^<>()\\s]+(?<![.,])$"));
            return urlRegex.IsMatch(value);
        }

        /// <summary>
        /// Counts seconds from the Unix epoch and returns a UTC DateTime, so 86400 is exactly one
        /// day after the epoch and negative values fall before it.
        /// </summary>
        internal DateTime FromUnixTime(long seconds)
        {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return dtDateTime.AddSeconds(seconds);
        }

        #endregion

        /// <summary>
        /// Parses with ',' as the decimal separator. Any conversion failure, such as "" or "abc",
        /// returns 0, so a bad value looks the same as a real zero.
        /// </summary>
        public static decimal TextToDecimal(string strValue)
        {
            var tunisianCulture = new[]
            {
                new CultureInfo("fr-FR")
            };
            try
            {
                return Convert.ToDecimal(strValue, new NumberFormatInfo()
                {
                    NumberDecimalSeparator = ",",
                    CurrencyDecimalDigits = 2,
                    CurrencyDecimalSeparator = ",",
                    NumberDecimalDigits = 2
                });
            }
            catch (Exception ex)
            {
                return 0m;
            }
        }

        public static IEnumerable<T> GetValues<T>()
        {
            // Returns the members of enum T in the order of their underlying values. A non-enum T
            // makes Enum.GetValues throw ArgumentException as soon as the method is called.
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Gives the French label for each of the four handled actions. Any other value, such as an
        /// out-of-range cast int, throws ArgumentException naming defaultAction.
        /// </summary>
        public static string GetActionText(Constants.DefaultAction defaultAction)
        {
            switch (defaultAction)
            {
                case Constants.DefaultAction.Piece:
                    return "Pièces";
                case Constants.DefaultAction.Visite:
                    return "Visite";
                case Constants.DefaultAction.Transact:
                    return "Transaction";
                case Constants.DefaultAction.QuickAdd:
                    return "Ajout rapide";
                default:
                    throw new ArgumentException("Le type spécifié n'est pas valide.", "defaultAction");
            }
        }
        
        /// <summary>
        /// Theme codes 0, 1 and 2 map to French labels; any other number throws ArgumentException
        /// naming theme.
        /// </summary>
        public static string GetThemeText(int theme)
        {
            switch (theme)
            {
                case 0:
                    return "Systèm";
                case 1:
                    return "Sombre";
                case 2:
                    return "Clair";
                default:
                    throw new ArgumentException("Le type spécifié n'est pas valide.", "theme");
            }
        }

        /// <summary>
        /// Divides by 1024 until the value is under 1024 or the TB unit is reached, then prints up
        /// to two decimals with the unit. For example 1536 gives "1.5 KB", and 2^50 bytes gives
        /// "1024 TB" because there is no larger unit. Negative input stays in B.
        /// </summary>
        public static string HumanReadableSizeFileSize(double len)
        {
            string[] sizes = {"B", "KB", "MB", "GB", "TB"};
            int order = 0;
            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len = len / 1024;
            }

// Adjust the format string to your preferences. For example "{0:0.#}{1}" would
// show a single decimal place, and no space.
            return String.Format("{0:0.##} {1}", len, sizes[order]);
        }
    }
}
