/*
 * Concatenates the arguments in order into one new array, so {1,2} and {3} give {1,2,3}.
 */
using System;

namespace Qualatra.Infrastructure
{
    public static class ByteSplicer
    {
        public static byte[] Combine(params object[] byteArrays)
        {
            ByteArrayBuilder byteArrayBuilder = new ByteArrayBuilder();
            foreach (object byteArrayy in byteArrays)
            {
                byte[] byteArray = byteArrayy as byte[];
                // Any argument that is not a byte[], including null, throws ArgumentException.
                if (byteArray is null) throw new ArgumentException(@"byteArray has to be an byte[]");

                byteArrayBuilder.Append(byteArray);
            }

            return byteArrayBuilder.ToArray();
        }
    }
}
