/*
 * Serves strings by integer id from a table built once, on first use. The table comes from an
 * embedded resource whose name afh produces, passed through i.aes and read as consecutive
 * length-prefixed strings.
 */
namespace a
{
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;

	internal sealed class z
	{
		public static string afg(int id)
		{
			return StringTable.Instance.Lookup(id);
		}

		public static string afh(int key)
		{
			char[] chars = b.aes(0x88db).ToCharArray();
			int index = chars.Length;
			while ((index = index - 1) >= 0)
			{
				// Each char is XORed with 104 and with key, so repeating this with the same key
				// restores the input.
				chars[index] = (char) (chars[index] ^ 104 ^ key);
			}
			return new string(chars);
		}

		private sealed class StringTable
		{
			private static readonly NameDecoder nameDecoder;
			public static readonly StringTable Instance;
			private Dictionary<int, string> strings;

			static StringTable()
			{
				// The decoder must be set before Instance is built, because the constructor uses
				// it.
				nameDecoder = new NameDecoder(afh);
				Instance = new StringTable();
			}

			private StringTable()
			{
				MemoryStream stream = i.aes(typeof(StringTable).GetTypeInfo().Assembly.GetManifestResourceStream(nameDecoder.Invoke(0)));
				long length = stream.Length;
				BinaryReader reader = new BinaryReader(stream);
				this.strings = new Dictionary<int, string>();
				while (stream.Position < length)
				{
					// Each id comes from the string's byte offset, so offset 0 gives (0 + 84) ^
					// 36810 = 36766.
					this.strings.Add(((int) stream.Position + 84) ^ 36810, reader.ReadString());
				}
			}

			public string Lookup(int id)
			{
				// An id that maps to no string's starting offset throws KeyNotFoundException.
				return this.strings[id];
			}
		}

		private delegate string NameDecoder(int key);
	}
}
