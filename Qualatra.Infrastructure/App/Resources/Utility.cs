// Stand-in for the decompression step that StreamDecryptor calls. The format is not known from the
// code and no decoder is written, so a compressed payload is refused.
using System;
using System.IO;

namespace App.Resources
{
    internal static class Utility
    {
        public static void Decompress(Stream source, Stream destination) => throw new NotSupportedException();
    }
}
