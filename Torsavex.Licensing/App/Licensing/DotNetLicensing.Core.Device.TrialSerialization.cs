/*
 * Tracks trial use in a DES-encrypted isolated-storage file whose name embeds a GUID derived from
 * the trial code. The constructor builds a fresh record and calls Persist, which holds a static
 * lock while it loads any existing file, updates the record and saves it back. A load failure
 * other than an IOException sets LoadFailed and skips the save, so the fresh record stays in
 * memory. Because the guard flag is static, the launch count rises at most once per process.
 */
namespace App.Licensing
{
	using System;
	using System.IO;
	using System.IO.IsolatedStorage;
	using System.Security.Cryptography;
	using System.Text;

	internal sealed class UsageTracker2
	{
		/// <summary>
		/// A new record has both times set to the current UTC time and a launch count of zero; Load
		/// overwrites all three fields.
		/// </summary>
		private sealed class UsageRecord
		{
			public DateTime issuedAt;
			public DateTime lastSeen;
			public int launchCount;

			public UsageRecord()
			{
				issuedAt = lastSeen = DateTime.UtcNow;
			}
		}

		private static object syncRoot = new object();

		private UsageRecord state;
		private string fileName;
		private bool loadFailed = false;
		private bool isManipulationOccure = false;

		private static bool wasTimeReseted = false;

		public bool LoadFailed
		{
			get { return loadFailed; }
		}

		public DateTime IssuedAt
		{
			get { return state.issuedAt; }
		}

		public DateTime LastSeen
		{
			get { return state.lastSeen; }
		}

		public int LaunchCount
		{
			get { return state.launchCount; }
		}

		public UsageTracker2(string trialCode)
		{
			if (trialCode == null)
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(12624), 61459));

			state = new UsageRecord();
			fileName = String.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(12601), 60382), UtilityHelpers.CreateGuid(trialCode));
			// The file is read and rewritten during construction, so the properties show the
			// stored trial as soon as the object exists.
			Persist();
		}

		public void Persist()
		{
			lock (UsageTracker2.syncRoot)
			{
				DoReadState();
			}
		}

		private void DoReadState()
		{
			var storage = OpenStorage();
			try
			{
				// On first run no file exists, so the fresh record is counted and saved, which
				// fixes issuedAt at that moment.
				if (storage.FileExists(fileName))
				{
					ReadStateFromFile(storage);
					if (LoadFailed)
						return;
				}

				UpdateCachedState(storage);
			}
			finally
			{
				if (storage != null)
					storage.Dispose();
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

		private void ReadStateFromFile(IsolatedStorageFile storage)
		{
			try
			{
				state = Load(fileName, storage);
			}
			catch (System.IO.IOException)
			{
				throw;
			}
			catch (Exception)
			{
				loadFailed = true;
			}
		}

		private void UpdateCachedState(IsolatedStorageFile storage)
		{
			IncrementRequestCount();
			Save(fileName, storage);
		}

		private void IncrementRequestCount()
		{
			if (!wasTimeReseted)
			{
				++state.launchCount;
				wasTimeReseted = true;
			}

			// If issuedAt is later than lastSeen, or either stored time is later than now,
			// lastSeen is left unchanged. The count increment above still happens and is saved.
			// Example: stored lastSeen 10:00 UTC and now 09:00 means an early return.
			if (state.issuedAt.Ticks > state.lastSeen.Ticks)
			{
				isManipulationOccure = true;
				return;
			}

			var now = DateTime.UtcNow;

			if (state.issuedAt > now)
			{
				isManipulationOccure = true;
				return;
			}

			if (state.lastSeen > now)
			{
				isManipulationOccure = true;
				return;
			}

			state.lastSeen = now;
		}

		private void Save(string fileName, IsolatedStorageFile storage)
		{
			// Save and Load derive the key from the file name alone, so the file can only be read
			// back under the same name.
			var des = CreateDes(fileName);
			using (var stream = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.ReadWrite, storage))
			{
				using (var wrapped = new CryptoStream(stream, des.CreateEncryptor(), CryptoStreamMode.Write))
				{
					var writer = new BinaryWriter(wrapped);
					// The field order must match Load: issuedAt and lastSeen as 8-byte binary
					// DateTime values, then the 4-byte count.
					writer.Write(state.issuedAt.ToBinary());
					writer.Write(state.lastSeen.ToBinary());
					writer.Write(state.launchCount);
				}
			}
		}

		private static DESCryptoServiceProvider CreateDes(string fileName)
		{
			var des = new DESCryptoServiceProvider();
			// The smallest legal DES key size is 64 bits, so requiredKeyLength is 8. The ASCII
			// bytes of the file name are truncated or zero-padded to 8 bytes.
			var requiredKeyLength = des.LegalKeySizes[0].MinSize / 8;
			var key = Encoding.ASCII.GetBytes(fileName);
			Array.Resize(ref key, requiredKeyLength);
			des.IV = key;
			for (var i = 0; i < key.Length; i++)
				key[i] = (byte)((2 * key[i]) - (5 * key[0]));
			des.Key = key;
			return des;
		}

		private static UsageRecord Load(string fileName, IsolatedStorageFile storage)
		{
			var state = new UsageRecord();
			var des = CreateDes(fileName);
			using (var stream = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, storage))
			{
				using (var wrapped = new CryptoStream(stream, des.CreateDecryptor(), CryptoStreamMode.Read))
				{
					var reader = new BinaryReader(wrapped);
					state.issuedAt = DateTime.FromBinary(reader.ReadInt64());
					state.lastSeen = DateTime.FromBinary(reader.ReadInt64());
					state.launchCount = reader.ReadInt32();
				}
			}

			return state;
		}
	}


}
