/*
 * Reads a stream that starts with a header of two flags and an XOR-masked key block, takes an AES
 * IV and key from that block, and returns the rest of the stream as a rewound MemoryStream. The
 * rest is AES-decrypted, decompressed, both or neither, depending on the flags. The key block is
 * parsed and the key and IV are set on every call, even when the payload is not encrypted.
 */
using System.IO;
using System.Security.Cryptography;

namespace App.Resources
{
    internal class StreamDecryptor
    {
        public static MemoryStream DecryptStream(Stream input)
        {
            BinaryReader br = new BinaryReader(input);

            var aes = Aes.Create();
            bool isEncrypted = br.ReadBoolean();
            bool isCompressed = br.ReadBoolean();
            ushort keyLen = br.ReadUInt16();
            byte[] enckey = new byte[keyLen];
            br.Read(enckey, 0, keyLen);
            byte[] xorData = new byte[4];
            br.Read(xorData, 0, 4);

            // The 4-byte mask repeats over the key block, so key byte 5 is XORed with xorData[1].
            for (int i = 0; i < keyLen; i++)
                enckey[i] = (byte)(enckey[i] ^ xorData[i % 4]);

            var result = new MemoryStream();
            using (BinaryReader keyReader = new BinaryReader(new MemoryStream(enckey, false)))
            {
                // The leading string and boolean are read only to move past them to the IV length
                // byte.
                keyReader.ReadString();
                keyReader.ReadBoolean();

                var keyivlen = keyReader.ReadByte();
                var keyiv = new byte[keyivlen];
                keyReader.Read(keyiv, 0, keyivlen);
                aes.IV = keyiv;
                var keylen = keyReader.ReadByte();
                var key = new byte[keylen];
                keyReader.Read(key, 0, keylen);
                aes.Key = key;
            }

            if (isEncrypted)
            {
                // The CryptoStream reads from input's current position, so the whole header must
                // already have been read or the cipher would see header bytes.
                using (CryptoStream cs = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    if (isCompressed)
                        Utility.Decompress(cs, result);
                    else
                        CopyStream(cs, result);
                }
            }
            else if (isCompressed)
            {
                Utility.Decompress(input, result);
            }
            else
            {
                CopyStream(input, result);
            }

            // Without this rewind, the caller would start reading at the end and get no data.
            result.Position = 0;
            return result;
        }

        private static void CopyStream(Stream source, Stream destination)
        {
            byte[] buffer = new byte[4096];
            int read;
            // Copies in 4096-byte chunks until Read returns 0, which marks the end of the source.
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                destination.Write(buffer, 0, read);
        }
    }
}
