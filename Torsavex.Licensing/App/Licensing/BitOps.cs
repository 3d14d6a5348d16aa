/*
 * Supplies the 64-bit rotate and the platform-order eight-byte read that the guid hashing routine
 * builds on.
 */
using System;

namespace App.Licensing
{
    internal static class BitOps
    {
        public static ulong RotateLeft(ulong value, int count)
        {
            return value << count | value >> 64 - count;
        }

        public static ulong ReadUInt64(byte[] buffer, int offset)
        {
            return BitConverter.ToUInt64(buffer, offset);
        }
    }
}
