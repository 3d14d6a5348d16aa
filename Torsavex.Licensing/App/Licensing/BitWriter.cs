/*
 * Packs values into a stream most-significant-bit first, so bit fields can be mixed with bytes,
 * big-endian integers, length-prefixed strings and byte arrays, and packed dates. Pending bits
 * collect in the first slot of a shared scratch buffer, and a counter records how many are used.
 * The byte and integer writers check that counter: at zero they write whole bytes straight to the
 * stream, otherwise they go through the shared bit packer. A partial byte reaches the stream only
 * through FlushBuffer or Dispose, so one of them must follow the last bit write.
 */
using System;
using System.IO;
using System.Text;

namespace App.Licensing
{
	internal sealed class BitWriter : IDisposable
	{
		private Stream stream;

		private Encoding encoding;

		private bool leaveOpen;

		/// <summary>
		/// Slot 0 accumulates pending bits from the high end; slots 1 to 8 stage up to eight whole
		/// bytes so they go out with the pending byte in one call.
		/// </summary>
		private byte[] buffer;

		/// <summary>
		/// Bits already used in buffer[0], kept in 0..7; zero means the writer is byte-aligned.
		/// </summary>
		private int bitCount;

		/// <summary>
		/// Defaults to UTF-8 for strings and disposes the stream along with this writer.
		/// </summary>
		public BitWriter(Stream output) : this(output, Encoding.UTF8, false)
		{
		}

		public BitWriter(Stream output, Encoding encoding, bool leaveOpen)
		{
			bool flag = output == null;
			if (flag)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(12728), 60647));
			}
			bool flag2 = encoding == null;
			if (flag2)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(12680), 60496));
			}
			this.stream = output;
			this.encoding = encoding;
			this.leaveOpen = leaveOpen;
			this.buffer = new byte[10];
		}

		/// <summary>
		/// Flushes before dropping the stream so a partial byte still gets written; a repeat call
		/// finds the counter at zero and writes nothing.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			bool flag = disposing;
			if (flag)
			{
				this.FlushBuffer();
				Stream output = this.stream;
				this.stream = null;
				bool flag2 = output != null && !this.leaveOpen;
				if (flag2)
				{
					output.Dispose();
				}
			}
			this.stream = null;
			this.encoding = null;
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			this.Dispose(true);
		}

		/// <summary>
		/// Writes the pending byte only if it holds bits; its unused low bits stay zero, which
		/// realigns the writer to a byte boundary.
		/// </summary>
		public void FlushBuffer()
		{
			bool flag = this.bitCount == 0;
			if (!flag)
			{
				this.stream.WriteByte(this.buffer[0]);
				this.buffer[0] = 0;
				this.bitCount = 0;
			}
		}

		public void WriteBit(bool value)
		{
			this.WriteBitsCore((long)((!value) ? 0 : 1), 1);
		}

		public void WriteBits(long value, int count)
		{
			bool flag = count <= 0 || count > 64;
			if (flag)
			{
				throw new ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(12689), 58518));
			}
			this.WriteBitsCore(value, count);
		}

		public void WriteByte(byte value)
		{
			bool flag = this.bitCount != 0;
			if (flag)
			{
				this.WriteBitsCore((long)((int)value), 8);
			}
			else
			{
				this.stream.WriteByte(value);
			}
		}

		public void WriteBytes(byte[] value)
		{
			bool flag = value == null;
			if (flag)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(12641), 59097));
			}
			bool flag2 = this.bitCount == 0;
			if (flag2)
			{
				this.stream.Write(value, 0, value.Length);
			}
			else
			{
				for (int i = 0; i < value.Length; i++)
				{
					this.WriteBitsCore((long)((int)value[i]), 8);
				}
			}
		}

		public void WriteInt16(short value)
		{
			bool flag = this.bitCount == 0;
			if (flag)
			{
				// Big-endian into slots 1 and 2, leaving slot 0 alone because it is the
				// pending-bit accumulator.
				this.buffer[2] = (byte)value;
				this.buffer[1] = (byte)(value >> 8);
				this.stream.Write(this.buffer, 1, 2);
			}
			else
			{
				this.WriteBitsCore((long)((int)value), 16);
			}
		}

		public void WriteInt32(int value)
		{
			bool flag = this.bitCount == 0;
			if (flag)
			{
				this.buffer[4] = (byte)value;
				this.buffer[3] = (byte)(value >> 8);
				this.buffer[2] = (byte)(value >> 16);
				this.buffer[1] = (byte)(value >> 24);
				this.stream.Write(this.buffer, 1, 4);
			}
			else
			{
				this.WriteBitsCore((long)value, 32);
			}
		}

		public void WriteInt64(long value)
		{
			bool flag = this.bitCount == 0;
			if (flag)
			{
				this.buffer[8] = (byte)value;
				this.buffer[7] = (byte)(value >> 8);
				this.buffer[6] = (byte)(value >> 16);
				this.buffer[5] = (byte)(value >> 24);
				this.buffer[4] = (byte)(value >> 32);
				this.buffer[3] = (byte)(value >> 40);
				this.buffer[2] = (byte)(value >> 48);
				this.buffer[1] = (byte)(value >> 56);
				this.stream.Write(this.buffer, 1, 8);
			}
			else
			{
				this.WriteBitsCore(value, 64);
			}
		}

		public void WriteString(string value)
		{
			// Null is written like an empty string, as a zero length and no payload; the prefix
			// counts encoded bytes, not characters.
			byte[] bytes = (value == null) ? new byte[0] : this.encoding.GetBytes(value);
			this.Write7BitInt((uint)bytes.Length);
			int i = 0;
			while (i < bytes.Length)
			{
				byte b = bytes[i];
				this.WriteByte(b);
				i++;
			}
		}

		/// <summary>
		/// The top bits of the first byte give the width: 0 means one byte holding 0..127, 10 means
		/// two bytes holding 14 bits, 11 means four bytes. For 300 the two-byte form gives 0x81
		/// then 0x2C.
		/// </summary>
		public void Write7BitInt(uint value)
		{
			bool flag = value < 128U;
			if (flag)
			{
				this.WriteByte((byte)value);
			}
			else
			{
				bool flag2 = value < 16384U;
				if (flag2)
				{
					byte high = (byte)(128U | value >> 8);
					this.WriteByte(high);
					this.WriteByte((byte)(value & 255U));
				}
				else
				{
					this.WriteByte((byte)(value >> 24 | 192U));
					this.WriteByte((byte)(value >> 16 & 255U));
					this.WriteByte((byte)(value >> 8 & 255U));
					this.WriteByte((byte)(value & 255U));
				}
			}
		}

		public void WriteLengthPrefixedBytes(byte[] value)
		{
			bool flag = UtilityHelpers.IsNullOrEmptyBytes(value);
			int num = (!flag) ? value.Length : 0;
			this.Write7BitInt((uint)num);
			bool flag3 = num > 0;
			if (flag3)
			{
				bool flag2 = num > 255;
				if (flag2)
				{
					// Pads to a byte boundary after the length prefix so WriteBytes takes its bulk
					// path, so a reader must skip those pad bits when the length is above 255.
					this.FlushBuffer();
				}
				this.WriteBytes(value);
			}
		}

		public void WriteDate(DateTime value)
		{
			// Day goes in bits 0-4, month in bits 5-8, and years since 2000, clamped to 0..127, in
			// bits 9-15. For 15 March 2024 that is 15 | 96 | 12288 = 0x306F.
			int year = value.Year - 2000;
			bool flag = year < 0;
			if (flag)
			{
				year = 0;
			}
			else
			{
				bool flag2 = year > 127;
				if (flag2)
				{
					year = 127;
				}
			}
			int packed = value.Day;
			packed |= value.Month << 5;
			packed |= year << 9;
			this.WriteInt16((short)packed);
		}

		public void WriteDateTime(DateTime value)
		{
			// Full year as a variable-length prefix, then day and month packed as in WriteDate;
			// the time of day is not written.
			this.Write7BitInt((uint)value.Year);
			int num = value.Day;
			num |= value.Month << 5;
			this.WriteInt16((short)num);
		}

		private void WriteBitsCore(long value, int count)
		{
			int free = 8 - this.bitCount;
			bool flag = count < free;
			if (flag)
			{
				// The bits fit without completing the byte: for bitCount 0, count 3 and value 5,
				// the bits 101 land at the top as 0xA0 and bitCount becomes 3.
				int mask = 255 >> 8 - count;
				this.buffer[0] |= (byte)((value & (long)mask) << free - count);
				this.bitCount += count;
				return;
			}
			int remaining = count - free;
			// The top free bits of the value complete the pending byte, and the mask drops any
			// bits above count.
			this.buffer[0] |= (byte)(value >> remaining & (long)(255 >> this.bitCount));
			this.bitCount = 0;
			bool flag2 = remaining == 0;
			if (flag2)
			{
				this.stream.WriteByte(this.buffer[0]);
				this.buffer[0] = 0;
				return;
			}
			// For bitCount 3, count 16 and value 0xABCD, slot 0 gains 0x15 and slot 1 gets 0x79.
			// The last three bits, 101, carry over as 0xA0 with bitCount 3.
			int fullBytes = remaining / 8;
			int length = 1;
			while (length <= fullBytes)
			{
				remaining -= 8;
				this.buffer[length] = (byte)(value >> remaining);
				length++;
			}
			this.stream.Write(this.buffer, 0, length);
			this.bitCount = remaining % 8;
			this.buffer[0] = 0;
			bool flag3 = this.bitCount > 0;
			if (flag3)
			{
				value <<= 8 - this.bitCount;
				this.buffer[0] = (byte)value;
			}
		}
	}
}
