/*
 * Picks a key descriptor in one of two ways: by an explicit size, or by the length of a byte
 * array. Each call builds a fresh descriptor, and anything unmatched ends in an ArgumentException.
 */
using Torsavex.Licensing;
using System;

namespace App.Licensing
{
	internal static class EcdsaProviderFactory
	{
		/// <summary>
		/// Maps each of the five known sizes to its descriptor. Any other enum value throws.
		/// </summary>
		public static KeyDescriptorBase CreateForKeySize(ECDsaKeySize keySize)
		{
			return keySize switch
			{
				ECDsaKeySize.KeySize112bit => new Ecdsa112Provider(), 
				ECDsaKeySize.KeySize192bit => new Ecdsa192KeyInfo(), 
				ECDsaKeySize.KeySize256bit => new Ecdsa256KeyInfo(), 
				ECDsaKeySize.KeySize384bit => new Ecdsa384KeyInfo(), 
				ECDsaKeySize.KeySize521bit => new Ecdsa521KeyInfo(), 
				_ => throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(19316), 58896)), 
			};
		}

		/// <summary>
		/// Uses inclusive length windows that do not overlap. For example, 29 bytes selects the
		/// 112-bit descriptor and 132 bytes selects the 521-bit one. A length in a gap, such as 30,
		/// throws with that length formatted into the message. A null array fails at the Length
		/// access.
		/// </summary>
		public static KeyDescriptorBase CreateFromKeyBytes(byte[] keyBytes)
		{
			int length = keyBytes.Length;
			if (length >= 28 && length <= 29)
			{
				return new Ecdsa112Provider();
			}
			if (length >= 48 && length <= 49)
			{
				return new Ecdsa192KeyInfo();
			}
			if (length >= 64 && length <= 65)
			{
				return new Ecdsa256KeyInfo();
			}
			if (length >= 96 && length <= 97)
			{
				return new Ecdsa384KeyInfo();
			}
			if (length >= 130 && length <= 133)
			{
				return new Ecdsa521KeyInfo();
			}
			throw new ArgumentException(string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(19214), 57812), length));
		}

		/// <summary>
		/// Uses separate, shorter windows than CreateFromKeyBytes. For example, a 33-byte public
		/// key selects the 256-bit descriptor, while 48 or 49 bytes select 384-bit here but 192-bit
		/// in CreateFromKeyBytes.
		/// </summary>
		public static KeyDescriptorBase CreateFromPublicKey(byte[] publicKey)
		{
			int length = publicKey.Length;
			if (length >= 12 && length <= 14)
			{
				return new Ecdsa112Provider();
			}
			if (length >= 23 && length <= 25)
			{
				return new Ecdsa192KeyInfo();
			}
			if (length >= 32 && length <= 33)
			{
				return new Ecdsa256KeyInfo();
			}
			if (length >= 48 && length <= 49)
			{
				return new Ecdsa384KeyInfo();
			}
			if (length >= 65 && length <= 66)
			{
				return new Ecdsa521KeyInfo();
			}
			throw new ArgumentException(string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(19107), 59659), length));
		}
	}
}
