/*
 * Converts bytes to and from base-32 text using 'A'-'Z' for 0-25 and '2'-'7' for 26-31, with
 * lowercase letters also accepted when decoding. Bits are packed least significant first: each
 * character takes the next five unused low-order bits, spanning into the following byte when
 * needed, and no padding characters are written. Decode reverses this, producing length × 5 / 8
 * bytes (rounded down) and dropping leftover bits.
 */
using System;
using System.Text;
using App.Licensing;
namespace Torsavex.Licensing
{
	public sealed class Base32Encoding : IEncoding
	{
		public static bool CanDecode(string encoded)
		{
			if (encoded == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(20932), 63260));
			}
			for (int i = 0; i < encoded.Length; i++)
			{
				if (!Base32Encoding.IsBase32Char(encoded[i]))
				{
					return false;
				}
			}
			return true;
		}
		public string Encode(byte[] bytes)
		{
			if (bytes == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(20910), 59163));
			}
			// i minus 5 is how many bits of bytes[num] were already emitted, so i starts at 5 with
			// none used.
			int i = 5;
			int num = 0;
			StringBuilder stringBuilder = new StringBuilder();
			while (num < bytes.Length)
			{
				byte b;
				// With more than three bits used, the rest of this byte joins low bits of the
				// next; at i=10 that is three bits plus two.
				if (i > 8)
				{
					b = (byte)(bytes[num++] >> i - 5);
					if (num != bytes.Length)
					{
						b = (byte)((byte)(bytes[num] << 16 - i) >> 3 | b);
					}
					i -= 3;
				}
				else if (i == 8)
				{
					b = (byte)(bytes[num++] >> 3);
					i = 5;
				}
				else
				{
					// With fewer than three used, shifting left then right isolates bits i-5
					// through i-1 without advancing num.
					b = (byte)((byte)(bytes[num] << 8 - i) >> 3);
					i += 5;
				}
				stringBuilder.Append(Base32Encoding.ToBase32Char(b));
			}
			return stringBuilder.ToString();
		}
		public byte[] Decode(string encoded)
		{
			if (encoded == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(20926), 63081));
			}
			byte[] array = new byte[encoded.Length * 5 / 8];
			if (encoded.Length >= 3)
			{
				// num buffers decoded bits and j counts the valid ones; each output byte takes the
				// low eight, then characters from index k refill five bits at a time.
				int num = Base32Encoding.FromBase32Char(encoded[0]) | Base32Encoding.FromBase32Char(encoded[1]) << 5;
				int j = 10;
				int k = 2;
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = (byte)num;
					num >>= 8;
					j -= 8;
					while (j < 8 && k < encoded.Length)
					{
						num |= Base32Encoding.FromBase32Char(encoded[k++]) << j;
						j += 5;
					}
				}
			}
			else if (encoded.Length == 2)
			{
				array[0] = (byte)(Base32Encoding.FromBase32Char(encoded[0]) | Base32Encoding.FromBase32Char(encoded[1]) << 5);
			}
			else if (encoded.Length == 1)
			{
				array[0] = (byte)Base32Encoding.FromBase32Char(encoded[0]);
			}
			return array;
		}
		public bool IsValidChar(char ch)
		{
			return Base32Encoding.IsBase32Char(ch);
		}
		private static int FromBase32Char(char value)
		{
			if (value < '[' && value > '@')
			{
				return (int)(value - 'A');
			}
			if (value < '8' && value > '1')
			{
				// '2' minus 24 is 26, so '2'-'7' map to 26-31, matching ToBase32Char.
				return (int)(value - '\u0018');
			}
			if (value < '{' && value > '`')
			{
				return (int)(value - 'a');
			}
			throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(20872), 59674));
		}
		private static char ToBase32Char(byte value)
		{
			if (value < 26)
			{
				return (char)(value + 65);
			}
			if (value < 32)
			{
				return (char)(value + 24);
			}
			throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(20807), 63445));
		}
		private static bool IsBase32Char(char c)
		{
			if (c < '[' && c > '@')
			{
				return true;
			}
			if (c < '8' && c > '1')
			{
				return true;
			}
			if (c < '{' && c > '`')
			{
				return true;
			}
			return false;
		}
	}
}
