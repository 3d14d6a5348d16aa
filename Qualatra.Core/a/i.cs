/*
 * Turns a stream into an in-memory copy that is rewound to the start, guided by a header at the
 * stream's front. The header holds two flags, then a masked block carrying an AES IV and key. The
 * first flag decides whether the remaining bytes are AES-decrypted, and the second sends them
 * through h.aes instead of a plain copy.
 */
namespace a
{
	using System;
	using System.IO;
	using System.Security.Cryptography;

	internal class i
	{
		public static MemoryStream aes(Stream a)
		{
			MemoryStream memoryStream;
			BinaryReader reader = new BinaryReader(a);
			Aes key = Aes.Create();
			bool method = reader.ReadBoolean();
			bool flag = reader.ReadBoolean();
			int num4 = reader.ReadUInt16();
			byte[] buffer = new byte[num4];
			reader.Read(buffer, 0, num4);
			byte[] buffer2 = new byte[4];
			reader.Read(buffer2, 0, 4);
			// Each block byte is XORed with the 4-byte mask cyclically, so byte 5 uses mask byte 5
			// % 4 = 1.
			for (int i = 0; i < num4; i++)
			{
				buffer[i] = (byte) (buffer[i] ^ buffer2[i % 4]);
			}
			BinaryReader reader2 = new BinaryReader(new MemoryStream(buffer, false));
			// This string and bool are read only to skip past them to the IV.
			reader2.ReadString();
			reader2.ReadBoolean();
			int count = reader2.ReadByte();
			byte[] buffer3 = new byte[count];
			reader2.Read(buffer3, 0, count);
			key.IV = buffer3;
			int num6 = reader2.ReadByte();
			byte[] rgbKey = new byte[num6];
			reader2.Read(rgbKey, 0, num6);
			key.Key = rgbKey;
			if (method)
			{
				// The decryptor reads on from the current position of a, just after the header.
				CryptoStream stream = new CryptoStream(a, key.CreateDecryptor(), CryptoStreamMode.Read);
				try
				{
					if (flag)
					{
						h.aes(stream, memoryStream = new MemoryStream());
					}
					else
					{
						CopyStream(stream, memoryStream = new MemoryStream());
					}
				}
				finally
				{
					if (stream != null)
					{
						((IDisposable)stream).Dispose();
					}
				}
			}
			else if (flag)
			{
				h.aes(a, memoryStream = new MemoryStream());
			}
			else
			{
				CopyStream(a, memoryStream = new MemoryStream());
			}
			// Rewinds so callers read from the first byte.
			memoryStream.Position = 0L;
			return memoryStream;
		}

		private static void CopyStream(Stream source, Stream target)
		{
			byte[] buffer = new byte[0x1000];
			int count;
			while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				target.Write(buffer, 0, count);
			}
		}
	}
}
