/*
 * Keeps the license text encrypted in isolated storage, using the per-user store and falling back
 * to the per-machine store. StoreKey encodes the text as UTF-8, encrypts it with a key hashed from
 * the passphrase or file name, and writes it as a record: timestamp, length, then payload.
 * TryLoadPayload reverses these steps, rejects records older than the timeout, and turns every
 * failure into a false result. Passphrase must hold the same value when storing and when loading,
 * because it selects the key.
 */
namespace App.Licensing
{
	using System;
	using System.IO;
	using System.IO.IsolatedStorage;
	using System.Text;

	internal sealed class LicenseStore
	{
		private static object syncRoot = new object();

		private Cipher cipher;
		private string productCode;
		private string fileName;

		private DateTime? timestamp;
		private string passphrase;

		public string FileName {
			get { return fileName; }
		}

		public string Passphrase {
			get { return passphrase; }
			set { passphrase = value; }
		}

		public LicenseStore(string productCode)
		{
			cipher = new Cipher();
			// The file name embeds a GUID derived from the product code, so each product gets its
			// own storage file.
			fileName = String.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(12620), 60621), UtilityHelpers.CreateGuid(productCode));
			this.productCode = productCode;
		}

		public bool TryLoadPayload(TimeSpan validationTimeout, out string licenseXml)
		{
			licenseXml = null;

			try
			{
				// A missing file, an expired record, a wrong key or corrupt data all end in false,
				// with licenseXml left null.
				var data = ReadLicense(validationTimeout);
				if (data != null)
				{
					var payload = cipher.Decrypt(data, GetKey());
					licenseXml = Encoding.UTF8.GetString(payload);
					return true;
				}
			}
			catch (Exception)
			{
				// ignored
			}

			return false;
		}

		/// <summary>
		/// All exceptions are swallowed, so the caller cannot tell whether the write succeeded.
		/// </summary>
		public void StoreKey(string licenseXml)
		{
			try
			{
				var payload = Encoding.UTF8.GetBytes(licenseXml);
				var data = cipher.Encrypt(payload, GetKey());
				WriteLicense(data);
			}
			catch (Exception)
			{
				// ignored
			}
		}

		private IsolatedStorageFile OpenStorage()
		{
			try
			{
				// primary: use per user store
				return IsolatedStorageFile.GetUserStoreForAssembly();
			}
			catch (Exception)
			{
				// fallback: use per machine store
				return IsolatedStorageFile.GetMachineStoreForAssembly();
			}
		}

		/// <summary>
		/// A null or empty passphrase falls back to the file name, so each product still gets its
		/// own key.
		/// </summary>
		private byte[] GetKey()
		{
			string k = Passphrase;
			if (String.IsNullOrEmpty(k))
				k = FileName;
			return UtilityHelpers.ComputeHashBytes(k);
		}

		private void WriteLicense(byte[] data)
		{
			// syncRoot is static, so this lock serializes reads and writes across every
			// LicenseStore instance.
			lock (LicenseStore.syncRoot)
			{
				// try to write data
				using (var isof = OpenStorage())
				{
					using (var stream = new IsolatedStorageFileStream(this.fileName, FileMode.Create, FileAccess.Write, isof))
					{
						DateTime now = DateTime.Now;
						var writer = new BinaryWriter(stream);

						// Record layout, read back in the same order by ReadLicense: 8-byte binary
						// DateTime, 4-byte payload length, then the payload bytes.
						writer.Write(now.ToBinary());	// timestamp
						writer.Write(data.Length);		// length
						writer.Write(data);				// payload

						timestamp = (DateTime?)now;
					}
				}
			}
		}

		private byte[] ReadLicense(TimeSpan validationTimeout)
		{
			lock (LicenseStore.syncRoot)
			{
				// try to read
				using (var isof = OpenStorage())
				{
					// FileMode.Open throws when no license file exists yet; TryLoadPayload catches
					// that and returns false.
					using (var stream = new IsolatedStorageFileStream(this.fileName, FileMode.Open, FileAccess.Read, isof))
					{
						var reader = new BinaryReader(stream);

						// read time stamp
						var t = DateTime.FromBinary(reader.ReadInt64());
						this.timestamp = (DateTime?)t;
						// The timestamp field is updated even when the record is rejected.
						// Example: with a 30-day timeout, a record written 31 days ago returns
						// null.
						if (DateTime.Now - t > validationTimeout)
							// timed out
							return null;

						var length = reader.ReadInt32();
						var data = reader.ReadBytes(length);
						return data;
					}
				}
			}
		}
	}

}
