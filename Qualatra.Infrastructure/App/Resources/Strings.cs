/*
 * Loads a table of strings from an embedded resource on first use and returns them by integer key.
 * The resource name comes from DecodeChars(0), and StreamDecryptor.DecryptStream turns the
 * resource into plain bytes. Each length-prefixed string is then stored under a key derived from
 * its byte offset.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace App.Resources
{
    internal sealed class Strings
    {
        delegate string StringDecoder(int k);
        public static string GetString(int k) => ResourceStringTable.Instance.Lookup(k);

        public Strings() { }

        public static string DecodeChars(int k)
        {
            char[] chars = "\u0019\u001B5\u001B".ToCharArray();
            // Each char is XORed with 92 and then with k, so k = 0 applies only the 92 mask.
            for (int i = chars.Length - 1; i >= 0; i--)
                chars[i] = (char)(chars[i] ^ 92 ^ k);
            return new string(chars);
        }

        private sealed class ResourceStringTable
        {
            static readonly StringDecoder _decoder = new StringDecoder(DecodeChars);
            /// <summary>
            /// Static initializers run in text order, so _decoder is already set when this
            /// constructor calls it.
            /// </summary>
            public static readonly ResourceStringTable Instance = new ResourceStringTable();

            Dictionary<int, string> _strings;
            ResourceStringTable()
            {
                var ms = StreamDecryptor.DecryptStream(typeof(ResourceStringTable).GetTypeInfo().Assembly.GetManifestResourceStream(_decoder(0)));
                _strings = new Dictionary<int, string>();
                long length = ms.Length;
                var reader = new BinaryReader(ms);
                // The key is (offset + 83) ^ 27683, so the string at offset 0 gets 27760. Distinct
                // offsets give distinct keys, so Add does not throw on duplicates.
                while (ms.Position < length)
                    _strings.Add(((int)ms.Position + 83) ^ 27683, reader.ReadString());
            }

            /// <summary>
            /// A key that matches no string's offset throws KeyNotFoundException.
            /// </summary>
            public string Lookup(int k) => _strings[k];
        }
    }
}
