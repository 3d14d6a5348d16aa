/*
 * Reads values from a stream as a most-significant-bit-first bit sequence, so fields need not
 * start on byte boundaries. Each bit-level read first calls FillBuffer to pull just enough whole
 * bytes into a small buffer, then TakeBits builds the value from it. bitOffset and buffer[0] carry
 * the partly used byte between calls. When bitOffset is zero, the typed readers take a shorter
 * path that decodes the buffer as big-endian bytes. Strings and byte blocks are prefixed by a
 * variable-length unsigned length read by ReadVarUInt32.
 */
using System;
using System.IO;
using System.Text;

#nullable disable
namespace App.Licensing
{
  internal sealed class BitReader : IDisposable
  {
    private Stream stream;
    private Encoding encoding;
    private bool leaveOpen;
    /// <summary>
    /// Holds a partly used byte at index 0 plus the whole bytes fetched for the current read; an
    /// unaligned 64-bit read uses nine entries.
    /// </summary>
    private byte[] buffer;
    /// <summary>
    /// Number of high bits of buffer[0] already consumed, 0 to 7; zero means the reader is on a
    /// byte boundary and nothing is pending.
    /// </summary>
    private int bitOffset;

    public Stream BaseStream => this.stream;

    public BitReader(Stream stream)
      : this(stream, Encoding.UTF8, false)
    {
    }

    public BitReader(Stream stream, Encoding encoding, bool leaveOpen)
    {
      if (stream == null)
        throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(12832), 60500));
      if (encoding == null)
        throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(12848), 63611));
      this.stream = stream;
      this.buffer = new byte[10];
      this.encoding = encoding;
      this.leaveOpen = leaveOpen;
    }

    protected void Dispose(bool disposing)
    {
      if (disposing)
      {
        Stream current = this.stream;
        if (current != null && !this.leaveOpen)
          current.Dispose();
      }
      this.stream = (Stream) null;
      this.encoding = (Encoding) null;
    }

    public void Dispose()
    {
      GC.SuppressFinalize((object) this);
      this.Dispose(true);
    }

    internal static void ThrowEndOfStream() => throw new EndOfStreamException(StringDecryptor.Decrypt(ResourceStrings.GetString(12825), 60968));

    /// <summary>
    /// Drops any unread low bits of the current byte, so the next read starts with a fresh byte
    /// from the stream.
    /// </summary>
    internal void ResetBitBuffer() => this.bitOffset = 0;

    public bool ReadBoolean()
    {
      this.FillBuffer(1);
      return this.TakeBits(1) > 0L;
    }

    public long ReadBits(int count)
    {
      if (count <= 0 || count > 64)
        throw new ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(12712), 60245));
      this.FillBuffer(count);
      return this.TakeBits(count);
    }

    public byte ReadByte()
    {
      this.FillBuffer(8);
      // When aligned, FillBuffer read exactly one byte into buffer[0], and bitOffset stays zero.
      if (this.bitOffset == 0)
        return this.buffer[0];
      return (byte) this.TakeBits(8);
    }

    public byte[] ReadBytes(int count)
    {
      if (count == 0)
        return new byte[0];
      byte[] result = new byte[count];
      // With no pending bits, bytes come straight from the stream; otherwise each byte is stitched
      // from two buffered bytes.
      if (this.bitOffset == 0)
      {
        this.stream.Read(result, 0, count);
        return result;
      }
      for (int index = 0; index < count; ++index)
      {
        this.FillBuffer(8);
        result[index] = (byte) this.TakeBits(8);
      }
      return result;
    }

    public int ReadInt32()
    {
      this.FillBuffer(32);
      // Big-endian: buffer[0] is the most significant byte.
      if (this.bitOffset == 0)
        return this.buffer[3] | this.buffer[2] << 8 | this.buffer[1] << 16 | this.buffer[0] << 24;
      return (int) this.TakeBits(32);
    }

    public long ReadInt64()
    {
      this.FillBuffer(64);
      if (this.bitOffset != 0)
        return this.TakeBits(64);
      uint low = (uint) this.buffer[7] | (uint) this.buffer[6] << 8 | (uint) this.buffer[5] << 16 | (uint) this.buffer[4] << 24;
      return (long) (this.buffer[3] | this.buffer[2] << 8 | this.buffer[1] << 16 | this.buffer[0] << 24) << 32 | low;
    }

    public ushort ReadUInt16()
    {
      this.FillBuffer(16);
      if (this.bitOffset == 0)
        return (ushort) (this.buffer[1] | this.buffer[0] << 8);
      return (ushort) this.TakeBits(16);
    }

    public string ReadString()
    {
      uint length = this.ReadVarUInt32();
      int count = (int) length;
      if (count == 0)
        return string.Empty;
      byte[] bytes = this.ReadBytes(count);
      return this.encoding.GetString(bytes, 0, bytes.Length);
    }

    public DateTime ReadDate()
    {
      ushort num = this.ReadUInt16();
      // Bits 4..0 give the day, bits 8..5 the month and bits 15..9 the year minus 2000, so years
      // run from 2000 to 2127; a zero month or day makes the DateTime constructor throw.
      int day = (int) num & 31;
      int month = (int) num >> 5 & 15;
      return new DateTime(((int) num >> 9) + 2000, month, day);
    }

    public DateTime ReadDateTime()
    {
      // The full year comes first as a variable-length number; only the low nine bits of the
      // following 16-bit field are used, for month and day.
      uint year = this.ReadVarUInt32();
      ushort num = this.ReadUInt16();
      int day = (int) num & 31;
      int month = (int) num >> 5 & 15;
      return new DateTime((int) year, month, day);
    }

    public uint ReadVarUInt32()
    {
      byte first = this.ReadByte();
      if ((first & 128) == 0)
        return first;
      // Top bits 10 mean a 14-bit value over two bytes, so 0x81 0x2C gives (1 << 8) | 44 = 300;
      // top bits 11 mean a 30-bit value over four bytes, and the masks clear those marker bits.
      if ((first & 64) == 0)
        return ((uint) first & 4294967167U) << 8 | (uint) this.ReadByte();
      return ((uint) first & 4294967103U) << 24 | (uint) this.ReadByte() << 16 | (uint) this.ReadByte() << 8 | (uint) this.ReadByte();
    }

    public byte[] ReadVarBytes()
    {
      int count = (int) this.ReadVarUInt32();
      if (count <= 0)
        return new byte[0];
      // Blocks longer than 255 bytes start on a byte boundary: pending bits are discarded so
      // ReadBytes reads them straight from the stream.
      if (count > 255)
        this.ResetBitBuffer();
      return this.ReadBytes(count);
    }

    private void FillBuffer(int bitCount)
    {
      // Example: bitOffset 3 and bitCount 16 leave 5 bits in buffer[0], so 11 are missing and two
      // bytes are read into buffer[1] and buffer[2]. A short read throws EndOfStreamException.
      bool partial = this.bitOffset != 0;
      int available = partial ? 8 - this.bitOffset : 0;
      if (bitCount <= available)
        return;
      int missing = bitCount - available;
      int byteCount = missing / 8 + (missing % 8 == 0 ? 0 : 1);
      if (this.stream.Read(this.buffer, partial ? 1 : 0, byteCount) != byteCount)
        BitReader.ThrowEndOfStream();
    }

    private long TakeBits(int count)
    {
      int available = 8 - this.bitOffset;
      if (count < available)
      {
        long value = (long) this.ExtractBits(0, this.bitOffset, count);
        this.bitOffset += count;
        return value;
      }
      // The request reaches past the current byte: take its remaining bits, then whole bytes from
      // buffer[1] onward, then a leading slice of the next byte.
      long result = (long) this.ExtractBits(0, this.bitOffset, available);
      this.bitOffset = 0;
      int remaining = count - available;
      if (remaining == 0)
        return result;
      int fullBytes = remaining / 8;
      int index = 0;
      while (index < fullBytes)
      {
        result <<= 8;
        result |= (long) this.buffer[index + 1];
        ++index;
      }
      this.bitOffset = remaining % 8;
      if (this.bitOffset > 0)
      {
        result <<= this.bitOffset;
        result |= (long) (byte) this.ExtractBits(++index, 0, this.bitOffset);
        // That partly used byte moves to buffer[0] so the next call continues from it at the new
        // bitOffset.
        this.buffer[0] = this.buffer[index];
      }
      return result;
    }

    private int ExtractBits(int index, int offset, int count)
    {
      int shift = 8 - count;
      // Returns count bits starting offset bits below the top of buffer[index]; offset 2 and count
      // 3 shift right by 3 and mask with 7.
      return this.buffer[index] >> shift - offset & (int) byte.MaxValue >> shift;
    }
  }
}
