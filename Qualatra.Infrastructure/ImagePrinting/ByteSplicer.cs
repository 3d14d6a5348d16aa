/*
 * Concatenates byte arrays in argument order into one new array. Passing no arguments gives an
 * empty array.
 */
using System;

namespace Qualatra.Infrastructure.ImagePrinting
{

    /// <summary> Permite combinar una lista de objetos en un array.
    /// </summary>
    public static class ByteSplicer
    {
        public static byte[] Combine(params object[] byteArrays)
        {
            ByteArrayBuilder builder = new ByteArrayBuilder();
            for (int i = 0; i < byteArrays.Length; i++)
            {
                object b = byteArrays[i];
                byte[] a = b as byte[];
                // A null or non-byte[] argument throws ArgumentException, and the bytes gathered
                // so far are discarded.
                if (a != null)
                    builder.Append(a);
                else
                    throw new ArgumentException("Solo puedo combinar array de bytes.");
            }
            return builder.ToArray();
        }
    }
}
