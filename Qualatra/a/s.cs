/*
 * Builds a string table from an embedded resource the first time a string is requested, then
 * returns strings by integer id. The resource name comes from azy(0), the stream goes through
 * z.azx, and each length-prefixed string is keyed by its byte offset.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace a {
	/// <summary>
	/// Strings read from an embedded resource, looked up by their encoded position
	/// </summary>
	internal sealed class s {
		private delegate string Decoder(int key);

		public static string azx(int id)
		{
			return Table.Instance.Lookup(id);
		}

		public static string azy(int key)
		{
			char[] chars = "+;\u0016\u0018".ToCharArray();
			for (int index = chars.Length - 1; index >= 0; index--)
			{
				chars[index] = (char)(chars[index] ^ 783 ^ key);
			}
			return new string(chars);
		}

		private sealed class Table {
			private static readonly Decoder decoder = azy;

			public static readonly Table Instance = new Table();

			private Dictionary<int, string> entries;

			static Table()
			{
			}

			private Table() {
				var stream = z.azx(typeof(Table).GetTypeInfo().Assembly.GetManifestResourceStream(decoder(0)));

				long length = stream.Length;
				var reader = new BinaryReader(stream);
				entries = new Dictionary<int, string>();

				while (stream.Position < length)
				{
					// The first string, at offset 0, gets the key 98 ^ 16075 = 16041.
					entries.Add(((int) stream.Position + 98) ^ 16075, reader.ReadString());
				}
			}

			public string Lookup(int id)
			{
				// An id with no entry throws KeyNotFoundException.
				return entries[id];
			}
		}
	}
}
