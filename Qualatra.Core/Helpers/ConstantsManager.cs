/*
 * Loads a table of strings once from an embedded resource and returns them by integer key. The
 * resource name comes from XOR-ing a fixed character array with a key, and its stream is decrypted
 * by AESStream.DecryptStream. Each length-prefixed string in the result is stored under a key
 * computed from its byte offset.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Qualatra.Core.Helpers
{
    internal sealed class ConstantsManager
    {
        private delegate string GetStringDelegate(int offset);

        public static string GetString(int key) => ConstantsTable.Instance.GetValueForKey(key);

        public static string DecodeResourceName(int key)
        {
            char[] chars = ",?%\"".ToCharArray();
            // Each character is XOR-ed with both 109 and key, so the order of the loop does not
            // change the result.
            for (var index = chars.Length - 1; index >= 0; --index)
                chars[index] = (char)(chars[index] ^ 109 ^ key);
            return new string(chars);
        }

        private sealed class ConstantsTable
        {
            private static readonly GetStringDelegate GetResourceName = new GetStringDelegate(DecodeResourceName);

            public static readonly ConstantsTable Instance = new ConstantsTable();

            private Dictionary<int, string> _dictionary;

            private ConstantsTable()
            {
                long length;
                BinaryReader reader;
                MemoryStream stream = Utilities.AESStream.DecryptStream(typeof(ConstantsTable).GetTypeInfo().Assembly.GetManifestResourceStream(GetResourceName(0)));
                _dictionary = new Dictionary<int, string>();
                length = stream.Length;
                reader = new BinaryReader(stream);
                while (stream.Position < length)
                {
                    // The key comes from the position before ReadString runs, so a caller's key
                    // must match the offset where its string starts.
                    _dictionary.Add(((int)stream.Position + 59) ^ 34963, reader.ReadString());
                }
            }

            /// <summary>
            /// An unknown key throws KeyNotFoundException.
            /// </summary>
            public string GetValueForKey(int key) => _dictionary[key];
        }
    }
}
