/*
 * Byte-array helpers: Add joins any number of arrays onto a first one through repeated pairwise
 * Combine calls, and ToBytes encodes a string as UTF-8.
 */
using System;

namespace Qualatra.Core.Extensions
{
	public static class ArrayExtentions
    {
        private static byte[] Combine(this byte[] a, byte[] b)
        {
            // A null side returns the other array itself rather than a copy, so two nulls give
            // null.
            if (a == null)
                return b;

            if (b == null)
                return a;

            var c = new byte[a.Length + b.Length];
            Array.Copy(a, c, a.Length);
            Array.Copy(b, 0, c, a.Length, b.Length);
            return c;
        }

        /// <summary>
        /// Each call to Combine allocates a new array, so n arrays cost n copies of the growing
        /// result.
        /// </summary>
        public static byte[] Add(this byte[] array1, params byte[][] arrays)
        {
            foreach (var array in arrays)
                array1 = array1.Combine(array);
            return array1;
        }

        public static byte[] ToBytes(this string source)
        {
            return System.Text.Encoding.UTF8.GetBytes(source);
        }
    }
}
