/*
 * Converts bytes to and from Ascii85 text: each four bytes, read big-endian as a uint, become five
 * base-85 digits written as '!' through 'u', and four zero bytes become the single character 'z'.
 * Encode and Decode share the powers of 85 and handle a short final group by padding it and then
 * trimming, so output length follows input length. CanDecode and IsValidChar check only the
 * character set, not group structure.
 */
using System;
using System.IO;
using System.Text;
using App.Licensing;
namespace Torsavex.Licensing
{
	public sealed class Ascii85Encoding : IEncoding
	{
		/// <summary>
		/// Place values of the five digits of a group, most significant first, indexed by position
		/// within the group.
		/// </summary>
		private static readonly uint[] powers85 = new uint[]
		{
			52200625u,
			614125u,
			7225u,
			85u,
			1u
		};
		public static bool CanDecode(string encoded)
		{
			if (encoded == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(21537), 61816));
			}
			for (int i = 0; i < encoded.Length; i++)
			{
				if (!Ascii85Encoding.IsAscii85Char(encoded[i]))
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
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(21515), 58815));
			}
			StringBuilder stringBuilder = new StringBuilder(bytes.Length * 5 / 4);
			int count = 0;
			uint tuple = 0u;
			foreach (byte b in bytes)
			{
				tuple |= (uint)b << 24 - count * 8;
				count++;
				if (count == 4)
				{
					if (tuple == 0u)
					{
						stringBuilder.Append('z');
					}
					else
					{
						Ascii85Encoding.AppendChunk(stringBuilder, tuple, 0);
					}
					count = 0;
					tuple = 0u;
				}
			}
			// A short final group is encoded as if zero-padded to four bytes, then cut to count+1
			// characters; one leftover byte gives two characters.
			if (count > 0)
			{
				Ascii85Encoding.AppendChunk(stringBuilder, tuple, 4 - count);
			}
			return stringBuilder.ToString();
		}
		public byte[] Decode(string encoded)
		{
			if (encoded == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(21531), 60314));
			}
			using (MemoryStream memoryStream = new MemoryStream(encoded.Length * 4 / 5))
			{
				int count = 0;
				uint tuple = 0u;
				foreach (char c in encoded)
				{
					// 'z' means a zero group only at a group boundary, where the tuple is 0;
					// inside a group it falls outside '!'..'u' and throws.
					if (c == 'z' && count == 0)
					{
						Ascii85Encoding.WriteRightAdjustedUInt32(memoryStream, tuple, 0);
						continue;
					}
					if (c < '!' || c > 'u')
					{
						throw new FormatException(StringDecryptor.Decrypt(ResourceStrings.GetString(21477), 60344));
					}
					try
					{
						// Checked arithmetic turns a five-digit group above uint.MaxValue into a
						// FormatException.
						tuple = checked(tuple + (uint)((long)Ascii85Encoding.powers85[count] * (c - '!')));
					}
					catch (OverflowException innerException)
					{
						throw new FormatException(StringDecryptor.Decrypt(ResourceStrings.GetString(21420), 62889), innerException);
					}
					count++;
					if (count == 5)
					{
						Ascii85Encoding.WriteRightAdjustedUInt32(memoryStream, tuple, 0);
						count = 0;
						tuple = 0u;
					}
				}
				// A lone trailing character cannot carry a whole byte, so it is rejected.
				if (count == 1)
				{
					throw new FormatException(StringDecryptor.Decrypt(ResourceStrings.GetString(21355), 59103));
				}
				// Missing digits are padded with 84 ('u'), rounding the value up so the truncating
				// write restores the original bytes; two leftover characters yield one byte.
				if (count > 1)
				{
					for (int i = count; i < 5; i++)
					{
						try
						{
							tuple = checked(tuple + 84u * Ascii85Encoding.powers85[i]);
						}
						catch (OverflowException innerException2)
						{
							throw new FormatException(StringDecryptor.Decrypt(ResourceStrings.GetString(21206), 63011), innerException2);
						}
					}
					Ascii85Encoding.WriteRightAdjustedUInt32(memoryStream, tuple, 5 - count);
				}
				return memoryStream.ToArray();
			}
		}
		public bool IsValidChar(char value)
		{
			return Ascii85Encoding.IsAscii85Char(value);
		}
		private static bool IsAscii85Char(char c)
		{
			if (c >= '!' && c <= 'u')
			{
				return true;
			}
			return c == 'z';
		}
		private static void AppendChunk(StringBuilder sb, uint val, int zeroBytes)
		{
			// Repeated division yields digits least significant first, so they fill the array from
			// the end, each offset by 33 to start at '!'.
			char[] array = new char[5];
			for (int num = 4; num >= 0; num--)
			{
				array[num] = (char)(val % 85u + 33u);
				val /= 85u;
			}
			if (zeroBytes != 0)
			{
				Array.Resize<char>(ref array, 5 - zeroBytes);
			}
			sb.Append(array);
		}
		/// <summary>
		/// Writes the uint big-endian, dropping extraBytes bytes from the low end.
		/// </summary>
		private static void WriteRightAdjustedUInt32(Stream stream, uint val, int extraBytes)
		{
			stream.WriteByte((byte)(val >> 24));
			if (extraBytes == 3)
			{
				return;
			}
			stream.WriteByte((byte)(val >> 16 & 255u));
			if (extraBytes == 2)
			{
				return;
			}
			stream.WriteByte((byte)(val >> 8 & 255u));
			if (extraBytes == 1)
			{
				return;
			}
			stream.WriteByte((byte)(val & 255u));
		}
	}
}
