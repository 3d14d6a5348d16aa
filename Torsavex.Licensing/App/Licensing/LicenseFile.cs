/*
 * Serializes a list of ILicense objects into a bit-packed byte stream and keeps two snapshots of
 * it. WriteLicenses drives the process: each license goes either through the compact encoder, when
 * CanWriteCompact accepts it, or through the standard encoder. The standard encoder emits a series
 * of records, each opened by a 4-bit tag, and most followed by a bit mask from ToBitMask saying
 * which optional values come next. After the license records, the pending bits are flushed and
 * copied into Payload. The key data is then appended, and that result, placed after Prefix when
 * one is set, becomes Signature. KeyData, Prefix and SignatureProvider are read during
 * WriteLicenses, so they must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torsavex.Licensing;

namespace App.Licensing
{
	/// <summary>
	/// Writes licenses into a compact binary license stream.
	/// </summary>
	internal sealed class LicenseFile
	{
		/// <summary>
		/// Bytes of the license records alone, captured before the key data is appended; empty
		/// until WriteLicenses runs with at least one license.
		/// </summary>
		private byte[] _sourceBytes;
		/// <summary>
		/// Full output of WriteLicenses: the records, the length-prefixed key data and, when Prefix
		/// is non-empty, the prefix in front.
		/// </summary>
		private byte[] _signatureBytes;
		/// <summary>
		/// Backs KeyData; the constructor leaves it null, and GetKeyData turns null into an empty
		/// array when writing.
		/// </summary>
		private byte[] _additionalData;
		/// <summary>
		/// Backs Prefix; it starts empty, so WriteLicenses skips the prefix step by default.
		/// </summary>
		private byte[] _externalRestrictions;
		/// <summary>
		/// Backs SignatureProvider; it decides whether compact encoding is allowed and what the
		/// standard format's signature record contains. Null means no signature record is written.
		/// </summary>
		private ISignatureProvider _signatureProvider;

		/// <summary>
		/// Creates the new license file
		/// </summary>
		public LicenseFile() : base()
		{
			// Both outputs start empty, so reading Payload or Signature before WriteLicenses, or
			// after it is given an empty list, yields empty arrays rather than null.
			_sourceBytes = Array.Empty<byte>();
			_signatureBytes = Array.Empty<byte>();
			_externalRestrictions = Array.Empty<byte>();
		}

		/// <summary>
		/// Gets the license payload written before the key data
		/// </summary>
		public byte[] Payload => _sourceBytes;


		/// <summary>
		/// Gets the complete license data
		/// </summary>
		public byte[] Signature => _signatureBytes;

		/// <summary>
		/// Gets or sets the key data appended to the license
		/// </summary>
		public byte[] KeyData
		{
			get => _additionalData;
			set => _additionalData = value;
		}

		/// <summary>
		/// Gets or sets the prefix placed before the license data
		/// </summary>
		public byte[] Prefix
		{
			get => _externalRestrictions;
			set => _externalRestrictions = value;
		}

		/// <summary>
		/// Gets or sets the custom signature provider
		/// </summary>
		public ISignatureProvider SignatureProvider
		{
			get => _signatureProvider;
			set => _signatureProvider = value;
		}

		/// <summary>
		/// Writes licenses to the source
		/// </summary>
		/// <param name="licenses">List of licenses to write</param>
		internal void WriteLicenses(IList<ILicense> licenses)
		{
			// An empty list leaves Payload and Signature as they were.
			if (licenses.Count == 0)
				return;

			using (MemoryStream memoryStream = new MemoryStream())
			{
				// Becomes true once a license is written in compact form; the loop then stops, so
				// licenses after it are not written.
				bool flag = false;
				using (BitWriter writer = new BitWriter(memoryStream))
				{
					foreach (ILicense item in licenses)
					{
						flag = WriteLicense(writer, item);
						if (flag)
							break;
					}
					if (!flag)
					{
						// Standard records are closed by a zero 4-bit tag; after a compact license
						// this terminator is not written.
						writer.WriteBits(0L, 4);
					}
					// Pending bits are pushed into the stream before it is copied, so Payload
					// holds every license bit and the key data starts after them.
					writer.FlushBuffer();
					_sourceBytes = memoryStream.ToArray();
					byte[] array = GetKeyData();
					// Key data follows the payload as a length-prefixed block; a null KeyData is
					// written as an empty one.
					writer.WriteLengthPrefixedBytes(array);
				}
				byte[] array2 = memoryStream.ToArray();
				// Example: a 4-byte prefix and 20 bytes of data give a 24-byte array with the data
				// starting at index 4; the helper is then given the prefix together with offset 4
				// and length 20.
				if (Prefix.Length != 0)
				{
					byte[] array3 = new byte[Prefix.Length + array2.Length];
					Array.Copy(Prefix, array3, Prefix.Length);
					Array.Copy(array2, 0, array3, Prefix.Length, array2.Length);
					UtilityHelpers.XorInPlace(array3, Prefix, Prefix.Length, array2.Length);
					array2 = array3;
				}
				_signatureBytes = array2;
			}
		}

		/// <summary>
		/// Checks whether the license fits the compact format
		/// </summary>
		/// <param name="license">License to check</param>
		private bool CanWriteCompact(ILicense license)
		{
			// Compact form carries only Id, ExpireDate, one trial ExpireDays value and Type, so
			// any other populated value rejects it.
			DateTime? issueDate = license.IssueDate;
			if (issueDate.HasValue)
			{
				return false;
			}
			if (license.SupportExpireDate.HasValue)
			{
				return false;
			}
			if (license.Licensee != null)
			{
				return false;
			}
			if (license.Assemblies != null && license.Assemblies.Count > 0)
			{
				return false;
			}
			if (license.Components != null && license.Components.Count > 0)
			{
				return false;
			}
			if (license.Fields != null && license.Fields.Count > 0)
			{
				return false;
			}
			if (license.Features != null && license.Features.Count > 0)
			{
				return false;
			}
			// At most one restriction is allowed, and only a TrialRestriction whose RunCount,
			// RunInstances, ExpireDate and RunTime are all unset; its ExpireDays is the one
			// restriction value compact form keeps.
			if (license.Restrictions != null)
			{
				if (license.Restrictions.Count > 1)
				{
					return false;
				}
				if (license.Restrictions.Count == 1)
				{
					foreach (Restriction item in license.Restrictions)
					{
						if (!(item is TrialRestriction trialRestriction))
						{
							return false;
						}
						int? runCount = trialRestriction.RunCount;
						if (!runCount.HasValue)
						{
							runCount = trialRestriction.RunInstances;
							if (!runCount.HasValue)
							{
								DateTime? expireDate = trialRestriction.ExpireDate;
								if (!expireDate.HasValue && !trialRestriction.RunTime.HasValue)
								{
									// Only reached when all four trial values are null; any set
									// value falls through to the rejection below.
									continue;
								}
							}
						}
						return false;
					}
				}
			}

			// Compact form stores the Id as a number, so a non-null Id must parse as an int; an
			// empty string fails the parse and forces the standard form.
			string id = license.Id;
			if (id != null && !int.TryParse(id, out var _))
			{
				return false;
			}
			issueDate = license.ExpireDate;

			if (issueDate.HasValue)
			{
				DateTime expireDate = issueDate.Value;
				// Expiry years outside 2000 to 2127, a 128-year window, are rejected.
				if (expireDate.Year < 2000 || expireDate.Year > 2127)
				{
					return false;
				}
			}
			// Even when every value fits, compact form needs an ECDsaSignature provider; a null or
			// other provider selects the standard form.
			return SignatureProvider is ECDsaSignature;
		}

		/// <summary>
		/// Gets the key data
		/// </summary>
		private byte[] GetKeyData()
		{
			byte[] keyData = KeyData;
			if (keyData != null)
			{
				return keyData;
			}
			return Array.Empty<byte>();
		}

		/// <summary>
		/// Writes license body
		/// </summary>
		/// <param name="writer">License stream writer</param>
		/// <param name="license">License to write</param>
		private bool WriteLicense(BitWriter writer, ILicense license)
		{
			// The returned flag tells WriteLicenses that a compact license was written, which ends
			// its record loop.
			bool flag = CanWriteCompact(license);
			if (flag)
			{
				WriteCompactLicense(writer, license);
			}
			else
			{
				WriteStandardLicense(writer, license);
			}
			return flag;
		}

		/// <summary>
		/// Writes license body (compact format)
		/// </summary>
		/// <param name="writer">License stream writer</param>
		/// <param name="license">License to write</param>
		private void WriteCompactLicense(BitWriter writer, ILicense license)
		{
			int num = 0;
			bool flag = false;
			// Tag 9 marks a compact record. The 4-bit mask that follows uses bit 0 for a numeric
			// Id, bit 1 for ExpireDate, bit 2 for trial ExpireDays and bit 3 for a non-empty Type.
			writer.WriteBits(9L, 4);
			int value = 0;
			string id = license.Id;
			// CanWriteCompact already ensured that a non-null Id parses, so flag3 is false only
			// when Id is null.
			bool flag3 = id != null && int.TryParse(license.Id, out value);

			ICollection<Restriction> restrictions = license.Restrictions;
			if (restrictions != null)
			{
				if (restrictions.Count != 0)
				{
					// Only the first TrialRestriction is read; CanWriteCompact allows at most one
					// restriction.
					foreach (Restriction item in license.Restrictions)
					{
						if (item is TrialRestriction trialRestriction)
						{
							if (trialRestriction.ExpireDays.HasValue)
							{
								flag = true;
								num = trialRestriction.ExpireDays.Value;
							}
							break;
						}
					}
				}
			}
			// Example: Id "42", no ExpireDate, ExpireDays 30 and Type "Pro" give mask 1+4+8 = 13,
			// followed by 42, 30 and "Pro" in that order.
			bool[] args = new bool[4]
			{
				flag3,
				license.ExpireDate.HasValue,
				flag,
				!string.IsNullOrEmpty(license.Type)
			};
			int num3 = ToBitMask(args);
			writer.WriteBits(num3, 4);
			if ((num3 & 1) != 0)
			{
				writer.Write7BitInt((uint)value);
			}
			if ((num3 & 2) != 0)
			{
				DateTime? expireDate = license.ExpireDate;
				// The compact form writes the expiry with WriteDate, while the standard headers
				// use WriteDateTime.
				writer.WriteDate(expireDate.Value);
			}
			if ((num3 & 4) != 0)
			{
				writer.Write7BitInt((uint)num);
			}
			if ((num3 & 8) != 0)
			{
				writer.WriteString(license.Type);
			}
		}

		/// <summary>
		/// Writes license body (standard format)
		/// </summary>
		/// <param name="writer">License stream writer</param>
		/// <param name="license">License to write</param>
		private void WriteStandardLicense(BitWriter writer, ILicense license)
		{
			// Records are written in a fixed order: header, licensee, product, assemblies,
			// components, fields, features, restrictions, then signature provider. A reader sees
			// them in this sequence, each opened by its own tag.
			bool flag = HasExtendedHeader(license);
			if (flag)
			{
				WriteExtendedHeader(writer, license);
			}
			else
			{
				WriteHeader(writer, license);
			}
			WriteLicensee(writer, license);
			WriteProduct(writer, license);
			WriteAssemblies(writer, license);
			WriteComponents(writer, license);
			WriteFields(writer, license);
			WriteFeatures(writer, license);
			WriteRestrictions(writer, license);
			WriteSignatureProvider(writer, license);
		}

		/// <summary>
		/// SupportExpireDate and Sites exist only in the extended header, so either one being set
		/// selects it over the plain header.
		/// </summary>
		private bool HasExtendedHeader(ILicense license)
		{
			DateTime? supportExpireDate = license.SupportExpireDate;
			if (supportExpireDate.HasValue)
			{
				return true;
			}
			int? sites = license.Sites;
			return sites.HasValue;
		}

		/// <summary>
		/// Writes tag 13 and the algorithm name. A provider that also implements
		/// ILicenseSerializable adds its own state, serialized with a BinaryWriter into a buffer
		/// and appended as a length-prefixed block.
		/// </summary>
		private void WriteSignatureProvider(BitWriter writer, ILicense license)
		{
			ISignatureProvider signatureProvider = SignatureProvider;
			if (signatureProvider == null)
			{
				return;
			}
			writer.WriteBits(13L, 4);
			writer.WriteString(signatureProvider.AlgorithmName);
			ILicenseSerializable licenseSerializable = signatureProvider as ILicenseSerializable;
			if (licenseSerializable == null)
			{
				return;
			}

			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
				{
					licenseSerializable.Write(binaryWriter);
				}
				// Pending bits are flushed first so the byte block follows them in the stream.
				writer.FlushBuffer();
				writer.WriteLengthPrefixedBytes(memoryStream.ToArray());
			}
		}

		private void WriteRestrictions(BitWriter writer, ILicense license)
		{
			// Each restriction becomes its own tag-8 record, in collection order.
			if (license.Restrictions == null)
				return;

			foreach (Restriction item in license.Restrictions)
			{
				WriteRestriction(writer, item);
			}
		}

		private void WriteRestriction(BitWriter writer, Restriction restriction)
		{
			// Each restriction record is tag 8, a 3-bit subtype (trial 4, hardware 3, domain 2,
			// usage 5 or 6, beta 1, any other type 7), then a mask of the set values. A built-in
			// restriction whose mask is zero is not written at all.
			if (restriction is TrialRestriction)
			{
				TrialRestriction trialRestriction = (TrialRestriction)restriction;
				// Mask bits: 0 restriction header, 1 ExpireDays, 2 RunCount, 3 RunInstances, 4
				// RunTime, 5 Terms. RunTime is stored as its tick count in 64 bits.
				int num = ToBitMask(HasRestrictionHeader(trialRestriction), trialRestriction.ExpireDays.HasValue, trialRestriction.RunCount.HasValue, trialRestriction.RunInstances.HasValue, trialRestriction.RunTime.HasValue, !string.IsNullOrEmpty(trialRestriction.Terms));
				if (num != 0)
				{
					writer.WriteBits(8L, 4);
					writer.WriteBits(4L, 3);
					writer.WriteBits(num, 6);
					if ((num & 1) != 0)
					{
						WriteRestrictionHeader(writer, trialRestriction);
					}
					if ((num & 2) != 0)
					{
						writer.Write7BitInt((uint)trialRestriction.ExpireDays.Value);
					}
					if ((num & 4) != 0)
					{
						writer.Write7BitInt((uint)trialRestriction.RunCount.Value);
					}
					if ((num & 8) != 0)
					{
						writer.Write7BitInt((uint)trialRestriction.RunInstances.Value);
					}
					if ((num & 0x10) != 0)
					{
						writer.WriteInt64(trialRestriction.RunTime.Value.Ticks);
					}
					if ((num & 0x20) != 0)
					{
						writer.WriteString(trialRestriction.Terms);
					}
				}
				return;
			}
			if (restriction is HardwareRestriction)
			{
				HardwareRestriction hardwareRestriction = (HardwareRestriction)restriction;
				// Mask bits: 0 header, 1 HardwareKey, 2 Data bytes; each is left out when empty.
				int num2 = ToBitMask(HasRestrictionHeader(hardwareRestriction), !string.IsNullOrEmpty(hardwareRestriction.HardwareKey), !UtilityHelpers.IsNullOrEmptyBytes(hardwareRestriction.Data));
				if (num2 != 0)
				{
					writer.WriteBits(8L, 4);
					writer.WriteBits(3L, 3);
					writer.WriteBits(num2, 3);
					if ((num2 & 1) != 0)
					{
						WriteRestrictionHeader(writer, hardwareRestriction);
					}
					if ((num2 & 2) != 0)
					{
						writer.WriteString(hardwareRestriction.HardwareKey);
					}
					if ((num2 & 4) != 0)
					{
						writer.WriteLengthPrefixedBytes(hardwareRestriction.Data);
					}
				}
				return;
			}
			if (restriction is DomainRestriction)
			{
				DomainRestriction domainRestriction = (DomainRestriction)restriction;
				// Mask bits: 0 header, 1 Domain, 2 Role.
				int num3 = ToBitMask(HasRestrictionHeader(domainRestriction), !string.IsNullOrEmpty(domainRestriction.Domain), !string.IsNullOrEmpty(domainRestriction.Role));
				if (num3 != 0)
				{
					writer.WriteBits(8L, 4);
					writer.WriteBits(2L, 3);
					writer.WriteBits(num3, 3);
					if ((num3 & 1) != 0)
					{
						WriteRestrictionHeader(writer, domainRestriction);
					}
					if ((num3 & 2) != 0)
					{
						writer.WriteString(domainRestriction.Domain);
					}
					if ((num3 & 4) != 0)
					{
						writer.WriteString(domainRestriction.Role);
					}
				}
				return;
			}
			if (restriction is UsageRestriction)
			{
				UsageRestriction usageRestriction = (UsageRestriction)restriction;
				// Subtype 6 with a 4-bit mask is used only when ProcessList is present; otherwise
				// the record uses subtype 5 with a 3-bit mask, which is enough because bit 3 is
				// then zero. A reader learns the mask width from the subtype.
				bool flag = !string.IsNullOrEmpty(usageRestriction.ProcessList);
				bool flag2 = flag;
				string usage = usageRestriction.Usage;
				int num4 = ToBitMask(HasRestrictionHeader(usageRestriction), !string.IsNullOrEmpty(usage), usageRestriction.CanRunInVirtualEnvironment.HasValue, flag);
				if (num4 != 0)
				{
					writer.WriteBits(8L, 4);
					writer.WriteBits(flag2 ? 6 : 5, 3);
					writer.WriteBits(num4, flag2 ? 4 : 3);
					if ((num4 & 1) != 0)
					{
						WriteRestrictionHeader(writer, usageRestriction);
					}
					if ((num4 & 2) != 0)
					{
						// Usage is not stored as text. One bit records whether it equals a fixed
						// string from the resource table, compared ignoring case, so any other
						// non-empty value is written as false.
						writer.WriteBit(string.Equals(StringDecryptor.Decrypt(ResourceStrings.GetString(1470), 61247), usage, StringComparison.OrdinalIgnoreCase));
					}
					if ((num4 & 4) != 0)
					{
						writer.WriteBit(usageRestriction.CanRunInVirtualEnvironment.Value);
					}
					if ((num4 & 8) != 0)
					{
						writer.WriteString(usageRestriction.ProcessList);
					}
				}
				return;
			}
			if (restriction is BetaRestriction)
			{
				BetaRestriction betaRestriction = (BetaRestriction)restriction;
				// Mask bits: 0 header, 1 BuildType, 2 RecentChanges.
				int num5 = ToBitMask(HasRestrictionHeader(betaRestriction), !string.IsNullOrEmpty(betaRestriction.BuildType), !string.IsNullOrEmpty(betaRestriction.RecentChanges));
				if (num5 != 0)
				{
					writer.WriteBits(8L, 4);
					writer.WriteBits(1L, 3);
					writer.WriteBits(num5, 3);
					if ((num5 & 1) != 0)
					{
						WriteRestrictionHeader(writer, betaRestriction);
					}
					if ((num5 & 2) != 0)
					{
						writer.WriteString(betaRestriction.BuildType);
					}
					if ((num5 & 4) != 0)
					{
						writer.WriteString(betaRestriction.RecentChanges);
					}
				}
				return;
			}
			// Any other restriction type is always written and is identified only by its Name.
			writer.WriteBits(8L, 4);
			writer.WriteBits(7L, 3);
			writer.WriteString(restriction.Name);
			// A serializable restriction adds a 32-bit length and then, only when that length is
			// non-zero, the raw bytes after a flush. A non-serializable one ends after the name.
			if (restriction is ILicenseSerializable)
			{
				ILicenseSerializable licenseSerializable = restriction as ILicenseSerializable;
				using MemoryStream memoryStream = new MemoryStream();
				using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
				{
					licenseSerializable.Write(binaryWriter);
				}
				byte[] array = memoryStream.ToArray();
				writer.WriteInt32(array.Length);
				if (array.Length != 0)
				{
					writer.FlushBuffer();
					writer.WriteBytes(array);
				}
			}
		}

		private static void WriteFeatures(BitWriter writer, ILicense license)
		{
			if (license.Features == null)
				return;

			// Each feature is its own tag-7 record. It holds a 5-bit mask (bit 0 Id, 1 ExpireDate,
			// 2 Description, 3 Key, 4 Data), then the Name, which is always written, then the set
			// values in bit order.
			foreach (Feature item in license.Features)
			{
				bool[] args = new bool[5]
				{
					!string.IsNullOrEmpty(item.Id),
					item.ExpireDate.HasValue,
					!string.IsNullOrEmpty(item.Description),
					item.Key != null && item.Key.Length != 0,
					item.Data != null && item.Data.Length != 0
				};
				int num = ToBitMask(args);
				writer.WriteBits(7L, 4);
				writer.WriteBits(num, 5);
				writer.WriteString(item.Name);
				if ((num & 1) != 0)
				{
					writer.WriteString(item.Id);
				}
				if ((num & 2) != 0)
				{
					DateTime? expireDate = item.ExpireDate;
					writer.WriteDateTime(expireDate.Value);
				}
				if ((num & 4) != 0)
				{
					writer.WriteString(item.Description);
				}
				if ((num & 8) != 0)
				{
					writer.WriteLengthPrefixedBytes(item.Key);
				}
				if ((num & 0x10) != 0)
				{
					writer.WriteLengthPrefixedBytes(item.Data);
				}
			}
		}

		private static void WriteFields(BitWriter writer, ILicense license)
		{
			if (license.Fields == null)
				return;
		
			// Each field is a tag-6 record. The 2-bit mask covers Id and Name, while Value is
			// always written as UTF-8 bytes with a length prefix.
			foreach (Field item in license.Fields)
			{
				int num = ToBitMask(new bool[2]
				{
					!string.IsNullOrEmpty(item.Id),
					!string.IsNullOrEmpty(item.Name)
				});
				writer.WriteBits(6L, 4);
				writer.WriteBits(num, 2);
				if ((num & 1) != 0)
				{
					writer.WriteString(item.Id);
				}
				if ((num & 2) != 0)
				{
					writer.WriteString(item.Name);
				}
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(item.Value);
				writer.WriteLengthPrefixedBytes(bytes);
			}
		}

		private static void WriteComponents(BitWriter writer, ILicense license)
		{
			if (license.Components == null)
				return;

			// Components have no mask: each is written as tag 5 followed by the string.
			foreach (string item in license.Components)
			{
				writer.WriteBits(5L, 4);
				writer.WriteString(item);
			}
		}

		private static void WriteAssemblies(BitWriter writer, ILicense license)
		{
			if (license.Assemblies == null)
				return;
		
			foreach (string item in license.Assemblies)
			{
				// Each assembly string is parsed into a LicenseToken. Its Identifier is always
				// written, and the 3-bit mask flags Contact, Company and Edition.
				LicenseToken shortAssemblyName = LicenseToken.Parse(item);
				int num = ToBitMask(!string.IsNullOrEmpty(shortAssemblyName.Contact), !string.IsNullOrEmpty(shortAssemblyName.Company), !string.IsNullOrEmpty(shortAssemblyName.Edition));
				writer.WriteBits(12L, 4);
				writer.WriteBits(num, 3);
				writer.WriteString(shortAssemblyName.Identifier);
				if ((num & 1) != 0)
				{
					writer.WriteString(shortAssemblyName.Contact);
				}
				if ((num & 2) != 0)
				{
					writer.WriteString(shortAssemblyName.Company);
				}
				if ((num & 4) != 0)
				{
					writer.WriteString(shortAssemblyName.Edition);
				}
			}
		}

		private static void WriteProduct(BitWriter writer, ILicense license)
		{
			Product product = license.Product;
			if (product != null)
			{
				Product product2 = license.Product;
			
				// A Product whose six text values are all empty writes no record, even though it
				// is non-null.
				int num = ToBitMask(!string.IsNullOrEmpty(product2.Id), !string.IsNullOrEmpty(product2.Name), !string.IsNullOrEmpty(product2.Version), !string.IsNullOrEmpty(product2.Copyright), !string.IsNullOrEmpty(product2.Url), !string.IsNullOrEmpty(product2.Description));
				if (num == 0)
					return;
				writer.WriteBits(4L, 4);
				writer.WriteBits(num, 6);
				if ((num & 1) != 0)
				{
					writer.WriteString(product2.Id);
				}
				if ((num & 2) != 0)
				{
					writer.WriteString(product2.Name);
				}
				if ((num & 4) != 0)
				{
					writer.WriteString(product2.Version);
				}
				if ((num & 8) != 0)
				{
					writer.WriteString(product2.Copyright);
				}
				if ((num & 0x10) != 0)
				{
					writer.WriteString(product2.Url);
				}
				if ((num & 0x20) != 0)
				{
					writer.WriteString(product2.Description);
				}
			}
		}

		private static void WriteLicensee(BitWriter writer, ILicense license)
		{
			Licensee licensee = license.Licensee;
			if (licensee != null)
			{
				Licensee licensee2 = license.Licensee;
				// A Url or non-empty Data needs the tag-10 record with a 6-bit mask. Otherwise the
				// shorter tag-3 record with a 4-bit mask carries Id, Name, ContactInfo and
				// Company.
				if (IsExtendedLicensee(licensee2))
				{
					WriteExtendedLicensee(writer, licensee2);
				}
				else
				{
					WriteLicenseeInfo(writer, licensee2);
				}
			}
		}

		private static void WriteHeader(BitWriter writer, ILicense license)
		{
			// Mask bits: 0 Id, 1 IssueDate, 2 ExpireDate, 3 Type; a license with none of them
			// writes no header record.
			int num = ToBitMask(!string.IsNullOrEmpty(license.Id), license.IssueDate.HasValue, license.ExpireDate.HasValue, !string.IsNullOrEmpty(license.Type));
			if (num == 0)
				return;
			writer.WriteBits(1L, 4);
			writer.WriteBits(num, 4);
			if ((num & 1) != 0)
			{
				writer.WriteString(license.Id);
			}
			if ((num & 2) != 0)
			{
				DateTime? issueDate = license.IssueDate;
				writer.WriteDateTime(issueDate.Value);
			}
			if ((num & 4) != 0)
			{
				DateTime? expireDate = license.ExpireDate;
				writer.WriteDateTime(expireDate.Value);
			}
			if ((num & 8) != 0)
			{
				writer.WriteString(license.Type);
			}
		}

		private static void WriteExtendedHeader(BitWriter writer, ILicense license)
		{
			// Uses the same first four bits as WriteHeader, plus bit 4 for SupportExpireDate and
			// bit 5 for Sites. The mask is written in 8 bits, so the top two are always zero.
			int num = ToBitMask(!string.IsNullOrEmpty(license.Id), license.IssueDate.HasValue, license.ExpireDate.HasValue, !string.IsNullOrEmpty(license.Type), license.SupportExpireDate.HasValue, license.Sites.HasValue);
			if (num == 0)
				return;
			writer.WriteBits(14L, 4);
			writer.WriteBits(num, 8);
			if ((num & 1) != 0)
			{
				writer.WriteString(license.Id);
			}
			if ((num & 2) != 0)
			{
				DateTime? issueDate = license.IssueDate;
				writer.WriteDateTime(issueDate.Value);
			}
			if ((num & 4) != 0)
			{
				DateTime? expireDate = license.ExpireDate;
				writer.WriteDateTime(expireDate.Value);
			}
			if ((num & 8) != 0)
			{
				writer.WriteString(license.Type);
			}
			if ((num & 0x10) != 0)
			{
				DateTime? supportExpireDate = license.SupportExpireDate;
				writer.WriteDateTime(supportExpireDate.Value);
			}
			if ((num & 0x20) != 0)
			{
				int? sites = license.Sites;
				// Sites is written as a fixed 32-bit integer, unlike the counts elsewhere that use
				// Write7BitInt.
				writer.WriteInt32(sites.Value);
			}
		}

		private static bool IsExtendedLicensee(Licensee licensee)
		{
			// True when Url is non-empty or Data has at least one byte; both values exist only in
			// the extended licensee record.
			bool flag = string.IsNullOrEmpty(licensee.Url);
			if (!flag)
			{
				return true;
			}

			if (licensee.Data != null)
			{
				return licensee.Data.Length != 0;
			}
			return false;
		}

		private static void WriteLicenseeInfo(BitWriter writer, Licensee licensee)
		{
			int num = ToBitMask(!string.IsNullOrEmpty(licensee.Id), !string.IsNullOrEmpty(licensee.Name), !string.IsNullOrEmpty(licensee.ContactInfo), !string.IsNullOrEmpty(licensee.Company));
			if (num == 0)
				return;
			writer.WriteBits(3L, 4);
			writer.WriteBits(num, 4);
			if ((num & 1) != 0)
			{
				writer.WriteString(licensee.Id);
			}
			if ((num & 2) != 0)
			{
				writer.WriteString(licensee.Name);
			}
			if ((num & 4) != 0)
			{
				writer.WriteString(licensee.ContactInfo);
			}
			if ((num & 8) != 0)
			{
				writer.WriteString(licensee.Company);
			}
		}

		private static void WriteExtendedLicensee(BitWriter writer, Licensee licensee)
		{
			// Bits 0 to 3 match WriteLicenseeInfo; bit 4 is Url and bit 5 is Data.
			int num = ToBitMask(!string.IsNullOrEmpty(licensee.Id), !string.IsNullOrEmpty(licensee.Name), !string.IsNullOrEmpty(licensee.ContactInfo), !string.IsNullOrEmpty(licensee.Company), !string.IsNullOrEmpty(licensee.Url), licensee.Data != null && licensee.Data.Length != 0);
			if (num == 0)
				return;
			writer.WriteBits(10L, 4);
			writer.WriteBits(num, 6);
			if ((num & 1) != 0)
			{
				writer.WriteString(licensee.Id);
			}
			if ((num & 2) != 0)
			{
				writer.WriteString(licensee.Name);
			}
			if ((num & 4) != 0)
			{
				writer.WriteString(licensee.ContactInfo);
			}
			if ((num & 8) != 0)
			{
				writer.WriteString(licensee.Company);
			}
			if ((num & 0x10) != 0)
			{
				writer.WriteString(licensee.Url);
			}
			if ((num & 0x20) != 0)
			{
				writer.WriteLengthPrefixedBytes(licensee.Data);
			}
		}

		private bool HasRestrictionHeader(Restriction restriction)
		{
			// True when the restriction has a non-empty Id or an ExpireDate. This sets bit 0 of
			// each restriction mask and so decides whether WriteRestrictionHeader runs.
			bool flag = string.IsNullOrEmpty(restriction.Id);
			if (!flag)
			{
				return true;
			}
			DateTime? expireDate = restriction.ExpireDate;
			return expireDate.HasValue;
		}

		private void WriteRestrictionHeader(BitWriter writer, Restriction restriction)
		{
			// Bit 1 is always zero; bit 0 flags Id and bit 2 flags ExpireDate. Since this runs
			// only when HasRestrictionHeader is true, the mask is 1, 4 or 5.
			int num = ToBitMask(!string.IsNullOrEmpty(restriction.Id), false, restriction.ExpireDate.HasValue);
			writer.WriteBits(num, 3);
			if ((num & 1) != 0)
			{
				writer.WriteString(restriction.Id);
			}
			if ((num & 4) != 0)
			{
				DateTime? expireDate = restriction.ExpireDate;
				writer.WriteDateTime(expireDate.Value);
			}
		}

		/// <summary>
		/// flags[i] becomes bit i. Example: (true, false, true) is walked from the last flag,
		/// giving 1, then 2, then 5, so bits 0 and 2 are set. Callers here pass at most six flags.
		/// </summary>
		private static int ToBitMask(params bool[] flags)
		{
			int num = 0;
			for (int num2 = flags.Length - 1; num2 >= 0; num2--)
			{
				num <<= 1;
				num |= (flags[num2] ? 1 : 0);
			}
			return num;
		}
	}
}
