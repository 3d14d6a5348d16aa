/*
 * Reads a stream that starts with two flag bytes, a 16-bit header length, the header bytes and a
 * four-byte XOR mask, then unmasks the header to get the AES IV and key. The remaining bytes are
 * decrypted if flagged and passed through a.h.aes if flagged, or otherwise copied, into a
 * MemoryStream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Utilities
{
    internal class AESStream
    {
        public static MemoryStream DecryptStream(Stream others)
        {
            var result = new MemoryStream();
            var aes = Aes.Create();
            var binaryReader = new BinaryReader(others);
            var encrypted = binaryReader.ReadBoolean();
            var compressed = binaryReader.ReadBoolean();
            var length = binaryReader.ReadUInt16();
            var unencryptedHeader = new byte[length];
            binaryReader.Read(unencryptedHeader, 0, length);
            var key = new byte[4];
            binaryReader.Read(key, 0, 4);
            // Header byte i is XOR-ed with key[i % 4], so a 6-byte header uses mask bytes
            // 0,1,2,3,0,1.
            for (var index = 0; index < length; ++index)
                unencryptedHeader[index] = (byte)(unencryptedHeader[index] ^ key[index % 4]);
            var binaryReader2 = new BinaryReader(new MemoryStream(unencryptedHeader, false));
            // These reads only skip the leading string and boolean to reach the IV.
            binaryReader2.ReadString();
            binaryReader2.ReadBoolean();
            // The IV and the key each have a one-byte length prefix, and Aes throws if a size is
            // unsupported.
            var count1 = binaryReader2.ReadByte();
            var numArray1 = new byte[count1];
            binaryReader2.Read(numArray1, 0, count1);
            aes.IV = numArray1;
            var count2 = binaryReader2.ReadByte();
            var numArray2 = new byte[count2];
            binaryReader2.Read(numArray2, 0, count2);
            aes.Key = numArray2;
            if (encrypted)
            {
                // Decryption continues from the header's end in the same stream, and disposing the
                // CryptoStream also disposes others.
                using (var cryptoStream = new CryptoStream(others, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    if (compressed)
                        a.h.aes(cryptoStream, result);
                    else
                        AESStream.CopyTo(cryptoStream, result);
                }
            }
            else if (compressed)
                a.h.aes(others, result);
            else
                AESStream.CopyTo(others, result);
            // The stream is rewound so callers read from the start.
            result.Position = 0L;

            return result;
        }

        private static void CopyTo(Stream others, Stream result)
        {
            var buffer = new byte[4096];
            int count;
            while ((count = others.Read(buffer, 0, buffer.Length)) > 0)
                result.Write(buffer, 0, count);
        }
    }
}
