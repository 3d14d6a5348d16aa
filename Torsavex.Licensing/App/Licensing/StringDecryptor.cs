/*
 * Turns stored strings into text by XOR-ing each character with a mask built from a 16-byte key,
 * which is read once from an embedded resource named by BuildKey.
 */
using System.IO;
using System.Reflection;

namespace App.Licensing
{
	internal sealed class StringDecryptor
	{
		public static string Decrypt(string a, int b)
		{
			return StringDecryptor.Decryptor.Instance.Decrypt(a, b);
		}

		public static string BuildKey()
		{
			char[] array = ResourceStrings.GetString(111469).ToCharArray();
			int num = array.Length;
			while (--num >= 0)
			{
				array[num] ^= (char)116;
			}
			return new string(array);
		}

		private delegate string KeyProvider();

		private sealed class Decryptor
		{
			private static readonly StringDecryptor.KeyProvider keyProvider;

			public static readonly StringDecryptor.Decryptor Instance;

			private byte[] key;

			static Decryptor()
			{
				// keyProvider is assigned before Instance is created because the Decryptor
				// constructor calls keyProvider.
				StringDecryptor.Decryptor.keyProvider = new StringDecryptor.KeyProvider(StringDecryptor.BuildKey);
				StringDecryptor.Decryptor.Instance = new StringDecryptor.Decryptor();
			}

			private Decryptor()
			{
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringDecryptor.Decryptor.keyProvider());
				if (manifestResourceStream != null)
				{
					this.key = new byte[16];
					manifestResourceStream.Read(this.key, 0, this.key.Length);
				}
			}

			public string Decrypt(string a, int b)
			{
				char[] array = a.ToCharArray();
				int num = a.Length;
				while (--num >= 0)
				{
					// The mask depends only on b. For b = 19, the index is 19 & 15 = 3, and a key
					// byte of 32 gives the mask 32 | 19 = 51 for every character.
					array[num] ^= (char)(this.key[b & 15] | b);
				}
				return new string(array);
			}
		}
	}
}
