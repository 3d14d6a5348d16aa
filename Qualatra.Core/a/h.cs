// Stand-in for the decompression step of the hidden-table decoders (a.i, a.DataEncryption, AESStream):
// the tables and their compression format are not in the repository, so nothing is decompressed here.
using System;
using System.IO;

namespace a
{
    internal static class h
    {
        public static void aes(Stream source, Stream destination)
            => throw new NotSupportedException();
    }
}
