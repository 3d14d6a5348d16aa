/*
 * Reads a framed stream and returns its payload as an in-memory stream positioned at the start.
 * Two leading flags choose the path: the first says whether the payload is AES-decrypted, and the
 * second whether it goes through h.aes or a plain copy. A length-prefixed header, unmasked with a
 * four-byte XOR mask, supplies the IV and key. The payload is the rest of the same stream after
 * the mask.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Security.Cryptography;

namespace a
{
    class DataEncryption
    {
        public static MemoryStream DecryptStream(System.IO.Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            Aes aes = Aes.Create();
            bool isCrypted = reader.ReadBoolean();
            bool isCompressed = reader.ReadBoolean();
            int headerLength = reader.ReadUInt16();
            byte[] header = new byte[headerLength];
            reader.Read(header, 0, headerLength);
            byte[] mask = new byte[4];
            reader.Read(mask, 0, 4);
            // Each header byte is XORed with mask[i % 4], so header byte 5 uses mask[1].
            for (int i = 0; i < headerLength; i++)
            {
                header[i] = (byte)(header[i] ^ mask[i % 4]);
            }

            BinaryReader headerReader = new BinaryReader(new MemoryStream(header, false));
            // A string and a flag come before the IV; they are read only to skip past them.
            headerReader.ReadString();
            headerReader.ReadBoolean();
            // The IV and key each have a one-byte length prefix, so each is at most 255 bytes, and
            // Aes throws on assignment if the size is not one it supports.
            int ivLength = headerReader.ReadByte();
            byte[] iv = new byte[ivLength];
            headerReader.Read(iv, 0, ivLength);
            aes.IV = iv;
            int keyLength = headerReader.ReadByte();
            byte[] rgbKey = new byte[keyLength];
            headerReader.Read(rgbKey, 0, keyLength);
            aes.Key = rgbKey;
            MemoryStream memoryStream = new MemoryStream();

            if (isCrypted)
            {
                // Disposing the CryptoStream also disposes the source stream by default.
                using (CryptoStream cryptoStream = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    if (isCompressed)
                    {
                        h.aes(cryptoStream, memoryStream);
                    }
                    else
                    {
                        CopyStream(cryptoStream, memoryStream);
                    }
                }
            }
            else if (isCompressed)
            {
                h.aes(stream, memoryStream);
            }
            else
            {
                CopyStream(stream, memoryStream);
            }

            // Rewound so the caller reads from the first byte.
            memoryStream.Position = 0L;
            return memoryStream;
        }

        static void CopyStream(Stream source, Stream destination)
        {
            // Copies in 4096-byte chunks until Read returns 0, draining the source to its end.
            byte[] data = new byte[0x1000];
            int num;
            while ((num = source.Read(data, 0, data.Length)) > 0)
            {
                destination.Write(data, 0, num);
            }
        }
    }
}
