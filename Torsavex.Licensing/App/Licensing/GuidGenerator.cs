/*
 * Hashes a byte range into 128 bits following the MurmurHash3 x64 128-bit scheme, seeded either by
 * a caller value or by a random seed picked at construction. ComputeHash checks the range,
 * ComputeHashInternal rebuilds h1 and h2 from the seed, and Bytes or ToGuid then expose those two
 * words as 16 bytes, h1 first. Each hash replaces the previous state, so one instance can be
 * reused. Reading Bytes before any hash yields sixteen zero bytes.
 */
using System;
using Torsavex.Licensing;

namespace App.Licensing {
  /// <summary>
  /// Class for generating a guid given a seed
  /// </summary>
  internal sealed class GuidGenerator {
    private const ulong c1 = 0x87c37b91114253d5L;
    private const ulong c2 = 0x4cf5ad432745937fL;
    private uint seed;
    private ulong h1;
    private ulong h2;
    /// <summary>
    /// Gets bytes for this guid provided
    /// </summary>
    public byte[] Bytes {
      get {
        byte[] array = new byte[16];
        // BitConverter writes each word in the platform's byte order, so h1 fills bytes 0-7 and h2
        // fills bytes 8-15.
        Array.Copy(BitConverter.GetBytes(h1), 0, array, 0, 8);
        Array.Copy(BitConverter.GetBytes(h2), 0, array, 8, 8);
        return array;
      }
    }
    /// <summary>
    /// Initializes a new instance of the GuidGenerator class
    /// </summary>
    public GuidGenerator() {
      var seedBuffer = new Random();
      var b = new byte[4];
      seedBuffer.NextBytes(b);
      // Reinterprets four random bytes as a uint, so the seed can take any 32-bit value.
      this.seed = (uint)BitConverter.ToInt32(b, 0);
    }
    /// <summary>
    /// Initializes a new instance of the GuidGenerator class
    /// </summary>
    /// <param name="seed">seed to generate guid</param>
    public GuidGenerator(int seed) {
      this.seed = (uint)seed;
    }
    /// <summary>
    /// Computes a hash
    /// </summary>
    /// <param name="data">data to use for hash computation</param>
    /// <param name="offset">offset in data to start</param>
    /// <param name="count">number of bytes required</param>
    /// <returns>a byte array of computed hash</returns>
    public byte[] ComputeHash(byte[] data, int offset, int count) {
      if (data == null) {
        throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(28255), 58842));
      }
      if (offset < 0) {
        throw new ArgumentOutOfRangeException();
      }
      if (count < 0 || count > data.Length) {
        throw new System.ArgumentException();
      }
      // Written as a subtraction so offset plus count cannot overflow; for example, length 10,
      // count 4 and offset 7 give 6 < 7, which throws.
      if ((data.Length - count) < offset) {
        throw new System.ArgumentException();
      }
      this.ComputeHashInternal(data, offset, count);
      return this.Bytes;
    }
    /// <summary>
    /// Gets a Guid
    /// </summary>
    public Guid ToGuid() {
      return new Guid(this.Bytes);
    }
    private void ComputeHashInternal(byte[] data, int start, int length) {
      ulong k1, k2;
      int nblocks = length / 16;

      // Both halves restart from the seed, so repeated calls on the same input give the same
      // result.
      this.h1 = this.seed;
      this.h2 = this.seed;

      // primary body, 16 bytes per round
      for (int i = 0; i < nblocks; i++) {
        k1 = BitOps.ReadUInt64(data, start + (i * 2) * 8);
        k2 = BitOps.ReadUInt64(data, start + (i * 2 + 1) * 8);
        k1 *= c1;
        k1 = BitOps.RotateLeft(k1, 31);
        k1 *= c2;
        this.h1 ^= k1;
        this.h1 = BitOps.RotateLeft(this.h1, 27);
        this.h1 += this.h2;
        this.h1 = (this.h1 * 5) + 0x52dce729;
        k2 *= c2;
        k2 = BitOps.RotateLeft(k2, 33);
        k2 *= c1;
        this.h2 ^= k2;
        this.h2 = BitOps.RotateLeft(this.h2, 31);
        this.h2 += this.h1;
        this.h2 = (this.h2 * 5) + 0x38495ab5;
      }

      // Handles the leftover bytes past the last full block: length 21 gives one block and tail 5,
      // so bytes pos..pos+4 fill k1 while k2 stays zero.
      int pos = start + (nblocks * 16);
      int tail = length & 15;
      k1 = 0;
      k2 = 0;
      // Tail bytes 9-15 are packed into k2 little-endian, and k2 is mixed into h2 only when such
      // bytes exist.
      if (tail >= 9) {
        if (tail >= 15) k2 ^= ((ulong)data[pos + 14]) << 48;
        if (tail >= 14) k2 ^= ((ulong)data[pos + 13]) << 40;
        if (tail >= 13) k2 ^= ((ulong)data[pos + 12]) << 32;
        if (tail >= 12) k2 ^= ((ulong)data[pos + 11]) << 24;
        if (tail >= 11) k2 ^= ((ulong)data[pos + 10]) << 16;
        if (tail >= 10) k2 ^= ((ulong)data[pos + 9]) << 8;
        k2 ^= ((ulong)data[pos + 8]);
        k2 *= c2;
        k2 = BitOps.RotateLeft(k2, 33);
        k2 *= c1;
        this.h2 ^= k2;
      }
      if (tail >= 1) {
        if (tail >= 8) k1 ^= ((ulong)data[pos + 7]) << 56;
        if (tail >= 7) k1 ^= ((ulong)data[pos + 6]) << 48;
        if (tail >= 6) k1 ^= ((ulong)data[pos + 5]) << 40;
        if (tail >= 5) k1 ^= ((ulong)data[pos + 4]) << 32;
        if (tail >= 4) k1 ^= ((ulong)data[pos + 3]) << 24;
        if (tail >= 3) k1 ^= ((ulong)data[pos + 2]) << 16;
        if (tail >= 2) k1 ^= ((ulong)data[pos + 1]) << 8;
        k1 ^= ((ulong)data[pos]);
        k1 *= c1;
        k1 = BitOps.RotateLeft(k1, 31);
        k1 *= c2;
        this.h1 ^= k1;
      }

      // Mixing in the length keeps inputs that differ only by trailing zero bytes, which add
      // nothing to k1 or k2, from hashing alike.
      this.h1 ^= (ulong)length;
      this.h2 ^= (ulong)length;
      this.h1 += this.h2;
      this.h2 += this.h1;
      this.h1 = FinalMix(this.h1);
      this.h2 = FinalMix(this.h2);
      this.h1 += this.h2;
      this.h2 += this.h1;
    }
    /// <summary>
    /// Avalanche step: alternating xor-shifts and multiplications spread each bit's influence
    /// across the whole word.
    /// </summary>
    private static ulong FinalMix(ulong k) {
      k ^= k >> 33;
      k *= 0xff51afd7ed558ccdL;
      k ^= k >> 33;
      k *= 0xc4ceb9fe1a85ec53L;
      k ^= k >> 33;
      return k;
    }
  }
}
