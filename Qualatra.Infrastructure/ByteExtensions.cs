/*
 * Tests one bit of a byte, offset 0 being the lowest; for byte 4, IsBitSet(2) is true.
 */
namespace Qualatra.Infrastructure
{
    public static class ByteExtensions
    {
        public static bool IsBitSet(this byte b, int offset)
        {
            return (b & (1 << offset)) != 0;
        }

        public static bool IsBitNotSet(this byte b, int offset)
        {
            return (b & (1 << offset)) == 0;
        }
    }
}
