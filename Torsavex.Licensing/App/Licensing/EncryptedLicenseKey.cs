/*
 * Encrypts and decrypts strings for service requests using a key hashed from license identity
 * fields, with the license data payload passed alongside it on every call. Encrypt and Decrypt are
 * inverses only when both sides use the same license and payload.
 */
using Torsavex.Licensing;
using System;
using System.Text;

namespace App.Licensing
{
	internal sealed class EncryptedLicenseKey : LicenseCipher
	{
		private LicenseData licenseData;

		private byte[] key;

		public string CipherAlgorithm
		{
			get
			{
				return StringDecryptor.Decrypt(ResourceStrings.GetString(19399), 57659);
			}
		}

		public EncryptedLicenseKey(LicenseData licenseData, Torsavex.Licensing.ILicense license)
		{
			this.licenseData = licenseData;
			BuildKey(license);
		}

		/// <summary>
		/// Concatenates the license Id with, when a licensee is present, its Name and ContactInfo,
		/// then hashes the result into the key. If there is no licensee, only the Id is hashed.
		/// </summary>
		private void BuildKey(Torsavex.Licensing.ILicense license)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(license.Id);
			Torsavex.Licensing.Licensee licensee = license.Licensee;
			if (licensee != null)
			{
				stringBuilder.Append(license.Licensee.Name);
				stringBuilder.Append(license.Licensee.ContactInfo);
			}
			key = UtilityHelpers.ComputeHashBytes(stringBuilder.ToString());
			UtilityHelpers.ToFormattedString(licenseData.Payload);
			UtilityHelpers.ToFormattedString(key);
		}

		/// <summary>
		/// Null or empty input returns an empty string without encrypting. Otherwise the UTF-8
		/// bytes are encrypted and the result is returned as Base64.
		/// </summary>
		public string Encrypt(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			Cipher cipher = new Cipher();
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			byte[] array = cipher.EncryptWithIv(bytes, key, licenseData.Payload);
			return Convert.ToBase64String(array, 0, array.Length);
		}

		/// <summary>
		/// Expects Base64 text in the form Encrypt produces, and Convert.FromBase64String throws
		/// FormatException on anything else. Null or empty input returns an empty string.
		/// </summary>
		public string Decrypt(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			Cipher cipher = new Cipher();
			byte[] array = Convert.FromBase64String(text);
			byte[] bytes = cipher.DecryptWithIv(array, key, licenseData.Payload);
			return Encoding.UTF8.GetString(bytes);
		}
	}
}
