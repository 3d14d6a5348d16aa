/*
 * Reads a header of two flags, a block with a two-byte length and a four-byte mask from the input,
 * unmasks the block and takes an AES IV and key from it. The rest of the input is then decrypted
 * or not, passed through q.azj when the compressed flag is set or copied as is, into a new
 * MemoryStream returned at position zero.
 */
using System.IO;
using System.Security.Cryptography;

namespace a {
	class r
	{
		public static MemoryStream azj(Stream input)
		{
			MemoryStream output = default;
			int index = default;
			BinaryReader header = new BinaryReader(input);
			Aes aes = Aes.Create();
			bool encrypted = header.ReadBoolean();
			bool compressed = header.ReadBoolean();
			int length = header.ReadUInt16();
			byte[] data = new byte[length];
			header.Read(data, 0, length);
			byte[] mask = new byte[4];
			header.Read(mask, 0, 4);

			int state = q.d.azt(37);
			while (true)
			{
				bool checkBounds = false;
				switch (state)
				{
					case 0:
						break;
					case 1:
						if (index != 0)
						{
							state = q.d.azt(33);
							continue;
						}
						checkBounds = true;
						break;
					case 2:
						index = 0;
						state = 1;
						continue;
					case 3:
						index++;
						checkBounds = true;
						break;
					default:
						state = q.d.azt(37);
						continue;
				}
				// When a bounds check is due, the loop ends once index reaches the block length.
				if (checkBounds && index >= length)
				{
					break;
				}
				// The mask repeats every four bytes; for example, byte 5 is XORed with mask[1].
				data[index] = (byte)(data[index] ^ mask[index % 4]);
				state = 3;
			}

			BinaryReader keyReader = new BinaryReader(new MemoryStream(data, false));
			// The leading string and boolean are read only to skip to the IV.
			keyReader.ReadString();
			keyReader.ReadBoolean();
			// The IV and key each have a one-byte length followed by that many bytes.
			int ivLength = keyReader.ReadByte();
			byte[] iv = new byte[ivLength];
			keyReader.Read(iv, 0, ivLength);
			aes.IV = iv;
			int keyLength = keyReader.ReadByte();
			byte[] key = new byte[keyLength];
			keyReader.Read(key, 0, keyLength);

			bool decrypt;
			int step = q.d.azt(37);
			// Step 2 sets the key, step 1 creates the output, step 0 follows the encrypted flag
			// and step 3 forces decryption.
			while (true)
			{
				if (step == 0)
				{
					decrypt = encrypted;
					break;
				}
				if (step == 3)
				{
					decrypt = true;
					break;
				}
				if (step == 1)
				{
					output = new MemoryStream();
					step = q.d.azt(33);
				}
				else if (step == 2)
				{
					aes.Key = key;
					step = 1;
				}
				else
				{
					step = q.d.azt(37);
				}
			}

			if (decrypt)
			{
				// The decryptor reads the input from where the header ended.
				using (CryptoStream decryptor = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
				{
					if (compressed)
					{
						q.azj(decryptor, output);
					}
					else
					{
						CopyStream(decryptor, output);
					}
				}
			}
			else if (compressed)
			{
				q.azj(input, output);
			}
			else
			{
				CopyStream(input, output);
			}

			output.Position = 0L;
			return output;
		}

		private static void CopyStream(Stream source, Stream destination)
		{
			byte[] buffer = new byte[4096];
			int read;
			// Copies in 4096-byte chunks until Read returns 0.
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				destination.Write(buffer, 0, read);
			}
		}
	}
}
