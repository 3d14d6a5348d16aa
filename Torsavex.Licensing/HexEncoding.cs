using System;
using System.Text;

namespace Torsavex.Licensing
{
	/// <summary>
	/// Converts bytes to hex text and back. Encoding writes two digits per byte, high nibble first,
	/// with upper-case letters. Decoding accepts either case.
	/// </summary>
	public sealed class HexEncoding : IEncoding
	{
		/// <summary>
		/// Encodes a buffer into a hex string.
		/// </summary>
		/// <returns>The encoded string. The return value is never null.</returns>
		public string Encode(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			// Each byte becomes exactly two characters, so the final length is known in advance.
			var strBuffer = new StringBuilder(buffer.Length * 2);
			for (var i = 0; i < buffer.Length; i++)
			{
				byte b = buffer[i];
				// The high nibble comes first, so 0x3F encodes as "3F".
				strBuffer.Append(EncodeByte(Convert.ToByte(b >> 4)));
				strBuffer.Append(EncodeByte(Convert.ToByte(b & 0x0F)));
			}
			return strBuffer.ToString();
		}

		/// <summary>
		/// Decodes a hex string into a buffer.
		/// </summary>
		/// <param name="encoded">String to decode.</param>
		/// <returns>The decoded buffer. The return value is never null.</returns>
		public byte[] Decode(string encoded)
		{
			if (encoded == null)
				throw new ArgumentNullException("encoded");
			// Rounds an odd length up to whole bytes. For example, 3 characters give (3 + 1) / 2 =
			// 2 bytes.
			var bufferSize = (encoded.Length + 1) / 2;
			// A leading '0' is added to odd-length input, so "ABC" decodes as "0ABC" into 0x0A,
			// 0xBC. An empty string gives an empty array.
			encoded = encoded.PadLeft(bufferSize * 2, '0');
			var buffer = new byte[bufferSize];
			for (var i = 0; i < encoded.Length; )
			{
				var lo = DecodeChar(encoded[i]);
				var hi = DecodeChar(encoded[i + 1]);
				// The first character of each pair supplies the upper four bits of the byte.
				buffer[i / 2] = Convert.ToByte((lo << 4) | hi);
				i += 2;
			}
			return buffer;
		}

		/// <summary>
		/// Tries to decode a buffer.
		/// </summary>
		/// <param name="encoded">String to Decode.</param>
		/// <param name="buffer">The resulting encoded array.
		/// This parameter is undifined if the method fails.</param>
		public static bool TryDecode(string encoded, out byte[] buffer)
		{
			// The out parameter stays null when decoding throws, for example on a null string or a
			// non-hex character.
			buffer = null;
			try
			{
				buffer = new HexEncoding().Decode(encoded);
				return true;
			}
			catch { }
			return false;
		}

		public bool IsValidChar(char value)
		{
			return IsValidHexChar(value);
		}

		static int DecodeChar(char a)
		{
			if (a <= 'F' && a >= 'A')
				return a - 'A' + 10;
			if (a <= 'f' && a >= 'a')
				return a - 'a' + 10;
			if (a <= '9' && a >= '0')
				return a - '0';
			throw new ArgumentException("Bad character.");
		}

		static char EncodeByte(byte a)
		{
			// The argument is a nibble in 0..15: values 0..9 map to '0'..'9' and 10..15 to
			// 'A'..'F'.
			if (a < 10)
				return Convert.ToChar(a + '0');
			return Convert.ToChar(a - 10 + 'A');
		}

		/// <summary>
		/// Accepts both cases, matching what DecodeChar accepts.
		/// </summary>
		static bool IsValidHexChar(char a)
		{
			return
				(a >= '0' && a <= '9') ||
				(a <= 'f' && a >= 'a') ||
				(a <= 'F' && a >= 'A');
		}
	}
}
