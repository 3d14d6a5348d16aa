// Stand-in for q, q.d and z, which r.cs and s.cs call but the repository lacks (parts of the hidden-string
// runtime). Nothing calls r or s; these members decode nothing and throw when reached.
using System;
using System.IO;

namespace a
{
    internal static class q
    {
        public static void azj(Stream input, Stream output) => throw new NotSupportedException();

        internal static class d
        {
            public static int azt(int id) => throw new NotSupportedException();
        }
    }

    internal static class z
    {
        public static Stream azx(Stream input) => throw new NotSupportedException();
    }
}
