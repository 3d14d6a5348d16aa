/*
 * String helpers for truncation, centring, e-mail format checks, timestamped file names, URL slugs
 * and comparison-aware substring search. Each method stands alone and none share state.
 */
using System;
using System.Globalization;
using System.Linq;
using Qualatra.Core.Extensions;
namespace Qualatra.Core.Extensions
{
	public static class StringExtensions
    {
        public static string SafeSubString(this string data, int length)
        {
        
            // Null or empty input returns null, not the empty string.
            if (string.IsNullOrEmpty(data))
                return null;

            int actLength = data.Length;
            return data.Substring(0, actLength < length ? actLength : length);
        }
        
        public static string PadBoth(this string str, int length)
        {
            int spaces = length - str.Length;
            // PadLeft first widens the string by half the spare width, rounded down, and PadRight
            // fills the rest. For example "ab" padded to 7 has 5 spare, so padLeft is 4, giving "
            // ab" and then "  ab   ".
            int padLeft = spaces/2 + str.Length;
            return str.PadLeft(padLeft).PadRight(length);
        }

        public static bool IsValidEmail(this string email)
        {
            try
            {
                // The match ignores case and is anchored by \A and \z. A match that runs past 250
                // ms throws, and so does a null input; the catch turns both into false.
                return System.Text.RegularExpressions.Regex.IsMatch(email,
                    @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\z",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase,
                    System.TimeSpan.FromMilliseconds(250));
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public static string AppendTimeStamp(this string fileName)
        {
            // Puts the local time in yyyyMMddHHmmssfff form between the name and the extension and
            // drops any directory part, so "dir/a.pdf" becomes "a" plus 17 digits plus ".pdf".
            return string.Concat(
                System.IO.Path.GetFileNameWithoutExtension(fileName),
                System.DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                System.IO.Path.GetExtension(fileName)
            );
        }

        /// <summary>
        /// Lower-cases the text, splits accented letters with FormD and drops the combining marks,
        /// then keeps only a–z, 0–9, whitespace and dashes. For example " Été-Café " becomes
        /// "ete-cafe"; inner spaces are kept.
        /// </summary>
        public static string ToUrlString(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return "";

            // remote diacritics and replace spaces
            var clean = str.Trim()
                .ToLowerInvariant()
                .Normalize(System.Text.NormalizationForm.FormD)
                .Select(x => new {Original = x, Category = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(x)})
                .Where(x => x.Category != UnicodeCategory.NonSpacingMark)
                .Select(x => x.Original);

            // recompile string
            var sb = new System.Text.StringBuilder();
            foreach (var c in clean)
                sb.Append(c);

            // keep only valid chars, trim extra dashes
            return System.Text.RegularExpressions.Regex.Replace(sb.ToString()
                    .Normalize(System.Text.NormalizationForm.FormC), "[^a-z0-9\\s-]", "")
                .Trim('-');
        }

        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // A null toCheck gives false. A null source makes the lifted comparison null >= 0,
            // which is false, so it doesn't throw. An empty toCheck gives true.
            return toCheck != null && source?.IndexOf(toCheck, comp) >= 0;
        }
    }
}
