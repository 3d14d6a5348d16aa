/*
 * Computes MD5 hex digests of UTF-8 text and compares them without regard to case. It also maps
 * names through ToUrlString and defines a data holder with JSON text, a count and an id list.
 */
using Qualatra.Core.Extensions;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Qualatra.Core.Helpers
{
    public static class SecurityUtils
    {
        public static string GetHash(string source)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Returns 32 uppercase hex characters, with the dashes that BitConverter inserts
                // removed.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(source))).Replace("-", string.Empty);
            }
        }

        public static bool CheckHashEquality(string input, string stringHashed)
        {
            string hashOfInput = GetHash(input);
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            // The comparison ignores case, so a digest stored in lowercase still matches.
            return comparer.Compare(hashOfInput, stringHashed) == 0;
        }

        public static string GetUnifiedName(string input)
        {
            return input.ToUrlString();
        }
    }

    public class SnchData
    {
        private string _json;

        private int _count;

        private System.Collections.Generic.List<int> _lstIds;

        public string Json
        {
            get => _json;
            set => _json = value;
        }

        public int Count
        {
            get => _count;
            set => _count = value;
        }

        public System.Collections.Generic.List<int> LstIds
        {
            get => _lstIds;
            set => _lstIds = value;
        }

        /// <summary>
        /// Starts LstIds as an empty list, so callers can add ids without a null check.
        /// </summary>
        public SnchData()
        {
            LstIds = new System.Collections.Generic.List<int>();
        }
    }
}
