/*
 * Turns a text license key into license objects. Load strips dashes and control characters, and
 * picks Base32 or Ascii85 when no encoding was supplied. It then decodes the text to bytes,
 * unmasks them with a leading mask, and walks a stream of 4-bit record tags through a BitReader.
 * Start tags (1, 14, 9) create a new StringLicense, and attribute tags fill in that license's
 * assemblies, licensee, product, fields, features, restrictions or signature provider. After the
 * last record, the remaining bytes are kept as the signature, and the bytes between the mask and
 * the signature are kept as the signed content. The encoding and signature provider persist
 * between Load calls, while the license list is replaced only when parsing succeeds.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using Torsavex.Licensing;

#pragma warning disable 1591

namespace App.Licensing
{
    /// <summary>
    /// License loader
    /// </summary>
    internal sealed class LicenseLoader : ILicenseSource
    {
        /// <summary>
        /// Optional factory for fields, features, signature providers and named restrictions. When
        /// it is null, the built-in Field and Feature types are used and GetSignatureProvider
        /// returns null.
        /// </summary>
        private ILicenseFactory _Factory;
        /// <summary>
        /// Null until FormatString detects an encoding. Once set, every later Load reuses it, so a
        /// loader that first saw a Base32 string decodes later strings as Base32 too.
        /// </summary>
        private IEncoding _Encoding;
        private ISignatureProvider _SignatureProvider;
        /// <summary>
        /// Load replaces this list as a whole on success and never appends to it across loads.
        /// </summary>
        private List<ILicense> _Licenses;

        /// <summary>
        /// Unmasked record bytes between the mask and the signature, set at the end of a parse that
        /// reaches the signature.
        /// </summary>
        private byte[] _LicData;
        /// <summary>
        /// Length-prefixed bytes read after the final record; Signature and SignatureData both
        /// return this same array.
        /// </summary>
        private byte[] _SignData;
        /// <summary>
        /// Number of leading decoded bytes used as the mask; ParseLicenseData reads it, so it must
        /// be set before Load.
        /// </summary>
        private int _MaskSize;

        /// <summary>
        /// Get signature provider
        /// </summary>
        public ISignatureProvider SignatureProvider
        {
            get { return _SignatureProvider; }
        }

        /// <summary>
        /// Get the signature of license
        /// </summary>
        public byte[] Signature
        {
            get { return _SignData; }
        }

        public byte[] Content
        {
            get { return _LicData; }
        }

        public byte[] SignatureData
        {
            get { return _SignData; }
        }

        /// <summary>
        /// Has the signature?
        /// </summary>
        public bool HasSignature
        {
            // True only after a non-empty signature was read; before any Load the field is null
            // and this is false.
            get { return (_SignData != null && _SignData.Length > 0); }
        }
        
        public int MaskSize
        {
            get { return _MaskSize; }
            // A new value takes effect on the next Load and does not change data that is already
            // parsed.
            set { _MaskSize = value; }
        }

        /// <summary>
        /// Get the licenses list
        /// </summary>
        public IList<ILicense> Licenses
        {
            // Returns the live internal list, so callers can modify it; a later successful Load
            // swaps in a new list instead of clearing this one.
            get { return _Licenses; }
        }

        IEnumerable<ILicense> ILicenseSource.Licenses
        {
            // Same list as the public Licenses property, exposed through the interface.
            get { return Licenses; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseLoader(ILicenseFactory factory)
            : this(factory, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="factory">license factory</param>
        /// <param name="encoding">encoding</param>
        public LicenseLoader(ILicenseFactory factory, IEncoding encoding)
        {
            // The default mask size is set here so that a caller can still override it through
            // MaskSize before calling Load.
            MaskSize = StringLicense.DefaultMaskSize;
            _Factory = factory;
            // A null encoding defers the choice to auto-detection in FormatString.
            _Encoding = encoding;
            _Licenses = new List<ILicense>();
        }

        #region Create a license from license string

        /// <summary>
        /// Create a license from license string
        /// </summary>
        /// <param name="licString">license string</param>
        public void Load(string licString)
        {
            if (licString == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(1766), 58113));
            }

            // Parsed licenses go into a fresh list so that a failing string leaves the previous
            // Licenses intact; _Encoding and _SignatureProvider may still have been set by the
            // failed attempt.
            List<ILicense> licenses = new List<ILicense>();
            try
            {
                ParseLicense(licenses, licString);

                _Licenses = licenses;
            }
            catch (Exception e)
            {
                // Licensing exceptions such as BadLicenseFormat pass through unchanged. Any other
                // error, for example a decode or stream failure or the NotSupportedException from
                // ReadSecurity, is handed to LicenseErrorMapper.Map, and the exception it returns
                // is thrown.
                if (e is TorsavexLicenseException)
                    throw;
                throw PredefinedOutcomes.LicenseErrorMapper.Map(e);
            }
        }

        /// <summary>
        /// Parse license string
        /// </summary>
        /// <param name="licenses"></param>
        /// <param name="licString"></param>
        private void ParseLicense(List<ILicense> licenses, string licString)
        {
            // Cleaning and encoding detection must come first, because ParseLicenseData decodes
            // with _Encoding, which FormatString may be the one to set.
            string formatedLic = FormatString(licString);

            ParseLicenseData(licenses, formatedLic);
        }

        /// <summary>
        /// Format license string
        /// </summary>
        /// <param name="licString"></param>
        /// <returns></returns>
        private string FormatString(string licString)
        {
            StringBuilder sb = new StringBuilder();

            // Remove noise characters
            for (int i = 0; i < licString.Length; i++)
            {
                char ch = licString[i];
                // Control characters such as line breaks and tabs, and all dashes, are dropped. A
                // key pasted as grouped blocks, e.g. "ABCD-EFGH" split across lines, becomes
                // "ABCDEFGH".
                if (Char.IsControl(ch) || ch == '-')
                    continue;
                sb.Append(ch);
            }
            string newLicString = sb.ToString();

            if (_Encoding == null)
            {
                // Detection tests Base32 on the cleaned text first and then tests Ascii85 against
                // the raw input. If neither accepts it, the string is rejected as
                // BadLicenseFormat.
                if (Base32Encoding.CanDecode(newLicString))
                    _Encoding = new Base32Encoding();
                else if (Ascii85Encoding.CanDecode(licString))
                    _Encoding = new Ascii85Encoding();
                else
                    throw new TorsavexLicenseException(LicenseStatus.BadLicenseFormat);
            }
            // Keep the original string when '-' belongs to the char set
            if (_Encoding.IsValidChar('-'))
            {
                // The raw string returned here still holds any control characters as well as the
                // dashes.
                return licString;
            }
            return newLicString;
        }

        // Parse license string
        private void ParseLicenseData(IList<ILicense> licenses, string formatedLic)
        {
            // The decoded bytes are unmasked in place, so the same array later supplies _LicData.
            byte[] data = _Encoding.Decode(formatedLic);

            // Remove the mask
            if (data.Length > this._MaskSize)
            {
                // A zero mask size skips the XOR but still requires at least one decoded byte.
                // Example with MaskSize 4 and 20 decoded bytes: bytes 0-3 are copied as the mask,
                // and XorInPlace is given the mask, start 4 and length 16.
                if (this._MaskSize > 0)
                {
                    byte[] mask = new byte[this._MaskSize];
                    Array.Copy(data, mask, this._MaskSize);

                    UtilityHelpers.XorInPlace(data, mask, this._MaskSize, data.Length - this._MaskSize);
                }
            }
            else
            {
                // Data no longer than the mask cannot hold any record.
                throw new TorsavexLicenseException(LicenseStatus.BadLicenseFormat);
            }

            // Records begin with 4-bit tags, so a bit reader is used, and the mask bytes are still
            // at the front of the array.
            using (BitReader dataReader = new BitReader(new MemoryStream(data)))
            {
                // Skip the mask
                dataReader.ReadBytes(this._MaskSize);

                bool addLicense = false;
                bool isLastLic = false;

                // The first tag is read before the loop. Because the do body runs once before the
                // zero check, a stream whose first tag is 0 reaches the default case and fails as
                // BadLicenseFormat.
                int step = (int)dataReader.ReadBits(4);
                // Only licenses created by tags 1, 14 or 9 are added to the list; this initial
                // object gives attribute tags that come before any start tag something to write
                // into.
                StringLicense lic = new StringLicense(formatedLic);
                do
                {
                    switch (step)
                    {
                        // Tags 1, 14 and 9 each start a new license, and the attribute tags after
                        // one attach to it until the next start tag.
                        case 1:
                            {
                                lic = new StringLicense(formatedLic);
                                ReadCommonInfo1(lic, dataReader);
                                addLicense = true;

                                break;
                            }
                        case 14:
                            {
                                lic = new StringLicense(formatedLic);
                                ReadCommonInfo2(lic, dataReader);
                                addLicense = true;

                                break;
                            }
                        case 9:
                            {
                                lic = new StringLicense(formatedLic);
                                ReadTrialLicInfo(lic, dataReader);
                                addLicense = true;
                                // A trial record closes the list: the loop exits without reading
                                // another tag, so only the signature is read after it.
                                isLastLic = true;

                                break;
                            }
                        // Attribute tags modify the most recently started license held in lic.
                        case 2:
                            ReadAssemblyInfoOld(lic, dataReader);
                            break;
                        case 12:
                            ReadAssemblyInfo(lic, dataReader);
                            break;
                        case 3:
                            ReadLicenseeInfo(lic, dataReader);
                            break;
                        case 4:
                            ReadProductInfo(lic, dataReader);
                            break;
                        case 5:
                            ReadPackageInfo(lic, dataReader);
                            break;
                        case 6:
                            ReadFieldInfoOld(lic, dataReader);
                            break;
                        case 7:
                            ReadFeatureInfo(lic, dataReader);
                            break;
                        case 8:
                            ReadRestrictionInfo(lic, dataReader);
                            break;
                        case 10:
                            ReadLicenseeInfoOld(lic, dataReader);
                            break;
                        case 11:
                            ReadRestrictionInfo1(lic, dataReader);
                            break;
                        case 13:
                            ReadSecurity(lic, dataReader);
                            break;
                        default:
                            throw new TorsavexLicenseException(LicenseStatus.BadLicenseFormat);
                    }

                    // A license is added as soon as its start record is read; later attribute tags
                    // still change the same object through lic.
                    if (addLicense)
                    {
                        licenses.Add(lic);
                        addLicense = false;
                    }

                    if (isLastLic)
                        break;

                    // A tag of 0 ends the record list, and the signature follows.
                    step = (int)dataReader.ReadBits(4);

                } while (step != 0);

                // ReadSignature returns the stream position where the signature starts, and
                // subtracting the mask gives the content length. Example: a signature at position
                // 52 with a 4-byte mask gives 48 bytes, copied from offset 4 of the unmasked data.
                int contentLength = ReadSignature(lic, dataReader) - this._MaskSize;
                _LicData = new byte[contentLength];
                Array.Copy(data, this._MaskSize, this._LicData, 0, contentLength);
            }
        }

        #endregion

        #region Read license information

        /// <summary>
        /// Four flag bits select which of Id, IssueDate, ExpireDate and Type follow, always in that
        /// order. The reading order here must match the writer's exactly.
        /// </summary>
        private void ReadCommonInfo1(StringLicense license, BitReader reader)
        {
            int flags = (int)reader.ReadBits(4);
            if (BitTest(flags, 0))
                license.Id = reader.ReadString();
            if (BitTest(flags, 1))
                license.IssueDate = reader.ReadDateTime();
            if (BitTest(flags, 2))
                license.ExpireDate = reader.ReadDateTime();
            if (BitTest(flags, 3))
                license.Type = reader.ReadString();
        }

        /// <summary>
        /// Extended form of ReadCommonInfo1 with an 8-bit flag field. Bits 0-3 match the short
        /// form, bit 4 adds SupportExpireDate and bit 5 adds Sites; bits 6 and 7 select nothing.
        /// </summary>
        private void ReadCommonInfo2(StringLicense license, BitReader reader)
        {
            int flags = (int)reader.ReadBits(8);
            if (BitTest(flags, 0))
                license.Id = reader.ReadString();
            if (BitTest(flags, 1))
                license.IssueDate = reader.ReadDateTime();
            if (BitTest(flags, 2))
                license.ExpireDate = reader.ReadDateTime();
            if (BitTest(flags, 3))
                license.Type = reader.ReadString();
            if (BitTest(flags, 4))
                license.SupportExpireDate = reader.ReadDateTime();
            if (BitTest(flags, 5))
                license.Sites = reader.ReadInt32();
        }

        /// <summary>
        /// Compact trial license: the Id is a variable-length unsigned integer turned into its
        /// decimal string, and the expiry is read with ReadDate, not ReadDateTime. A
        /// TrialRestriction is attached only when bit 2 supplies ExpireDays; with bit 2 clear, the
        /// new restriction is discarded.
        /// </summary>
        private void ReadTrialLicInfo(StringLicense license, BitReader reader)
        {
            int flags = (int)reader.ReadBits(4);
            if (BitTest(flags, 0))
                license.Id = reader.ReadVarUInt32().ToString();
            if (BitTest(flags, 1))
                license.ExpireDate = reader.ReadDate();
            TrialRestriction restriction = new TrialRestriction();
            bool hasExpireDays = BitTest(flags, 2);
            if (hasExpireDays)
                restriction.ExpireDays = (int)reader.ReadVarUInt32();
            if (hasExpireDays)
                license.Restrictions.Add(restriction);
            if (BitTest(flags, 3))
                license.Type = reader.ReadString();
        }

        /// <summary>
        /// Older assembly record with no flags: four strings are always read in the order
        /// component, assembly name, company, edition. The object initializer runs after the
        /// constructor arguments are evaluated, which keeps that order.
        /// </summary>
        private void ReadAssemblyInfoOld(StringLicense license, BitReader reader)
        {
            string component = reader.ReadString();
            string assemblyName = reader.ReadString();
            string str = (new LicenseToken(component, assemblyName) { Company = reader.ReadString(), Edition = reader.ReadString() }).ToString();

            // Tokens whose string form is empty are dropped, but their four strings have already
            // been consumed.
            if (!string.IsNullOrEmpty(str))
            {
                license.Assemblies.Add(str);
            }
        }

        /// <summary>
        /// The 3 flag bits come before the mandatory name string, and the optional Contact, Company
        /// and Edition strings follow in bit order.
        /// </summary>
        private void ReadAssemblyInfo(StringLicense license, BitReader reader)
        {
            int flags = (int)reader.ReadBits(3);
            LicenseToken token = new LicenseToken(reader.ReadString());
            if (BitTest(flags, 0))
                token.Contact = reader.ReadString();
            if (BitTest(flags, 1))
                token.Company = reader.ReadString();
            if (BitTest(flags, 2))
                token.Edition = reader.ReadString();

            string str = token.ToString();
            if (!string.IsNullOrEmpty(str))
            {
                license.Assemblies.Add(str);
            }
        }

        /// <summary>
        /// Four optional licensee strings. The result replaces any licensee set by an earlier
        /// record of this license, even when no flag bit is set.
        /// </summary>
        private void ReadLicenseeInfo(StringLicense license, BitReader reader)
        {
            int flags = (int)reader.ReadBits(4);
            Licensee licensee = new Licensee();
            if (BitTest(flags, 0))
                licensee.Id = reader.ReadString();
            if (BitTest(flags, 1))
                licensee.Name = reader.ReadString();
            if (BitTest(flags, 2))
                licensee.ContactInfo = reader.ReadString();
            if (BitTest(flags, 3))
                licensee.Company = reader.ReadString();

            license.Licensee = licensee;
        }

        /// <summary>
        /// Older licensee record with six flag bits, adding Url and length-prefixed Data to the
        /// four fields of ReadLicenseeInfo.
        /// </summary>
        private void ReadLicenseeInfoOld(StringLicense license, BitReader reader)
        {
            int flags = (int)reader.ReadBits(6);
            Licensee licensee = new Licensee();
            if (BitTest(flags, 0))
                licensee.Id = reader.ReadString();
            if (BitTest(flags, 1))
                licensee.Name = reader.ReadString();
            if (BitTest(flags, 2))
                licensee.ContactInfo = reader.ReadString();
            if (BitTest(flags, 3))
                licensee.Company = reader.ReadString();
            if (BitTest(flags, 4))
                licensee.Url = reader.ReadString();
            if (BitTest(flags, 5))
                licensee.Data = reader.ReadVarBytes();

            license.Licensee = licensee;
        }

        private void ReadProductInfo(StringLicense license, BitReader reader)
        {
            int flags = (int)reader.ReadBits(6);
            Product product = new Product();
            if (BitTest(flags, 0))
                product.Id = reader.ReadString();
            if (BitTest(flags, 1))
                product.Name = reader.ReadString();
            if (BitTest(flags, 2))
                product.Version = reader.ReadString();
            if (BitTest(flags, 3))
                product.Copyright = reader.ReadString();
            if (BitTest(flags, 4))
                product.Url = reader.ReadString();
            if (BitTest(flags, 5))
                product.Description = reader.ReadString();

            license.Product = product;
        }

        /// <summary>
        /// A package record is a single string; a null or empty name is consumed and skipped.
        /// </summary>
        private void ReadPackageInfo(StringLicense license, BitReader reader)
        {
            string name = reader.ReadString();
            if (!string.IsNullOrEmpty(name))
            {
                license.Components.Add(name);
            }
        }

        /// <summary>
        /// Older field record: bit 0 gives an Id and bit 1 a name, which is empty when absent. The
        /// value is always present as length-prefixed bytes decoded as UTF-8, and the factory, when
        /// present, creates the Field for the name.
        /// </summary>
        private void ReadFieldInfoOld(StringLicense license, BitReader reader)
        {
            int flags = (int)reader.ReadBits(2);
            string id = null;
            if (BitTest(flags, 0))
                id = reader.ReadString();
            string name = string.Empty;
            if (BitTest(flags, 1))
                name = reader.ReadString();

            Field field;
            if (_Factory != null)
                field = _Factory.CreateField(name);
            else
                field = new Field(name);

            {
                byte[] data = reader.ReadVarBytes();
                string value = Encoding.UTF8.GetString(data, 0, data.Length);
                field.Value = value;
            }

            // A null Id leaves whatever Id the created field already has.
            if (id != null)
                field.Id = id;

            license.Fields.Add(field);
        }

        /// <summary>
        /// Five flag bits are read before the mandatory feature name. The optional parts then
        /// follow in bit order, with Key and Data as length-prefixed bytes.
        /// </summary>
        private void ReadFeatureInfo(StringLicense license, BitReader reader)
        {
            int flags = (int)reader.ReadBits(5);
            string name = reader.ReadString();

            Feature feature;
            if (_Factory != null)
                feature = _Factory.CreateFeature(name);
            else
                feature = new Feature(name);

            if (BitTest(flags, 0))
                feature.Id = reader.ReadString();
            if (BitTest(flags, 1))
                feature.ExpireDate = reader.ReadDateTime();
            if (BitTest(flags, 2))
                feature.Description = reader.ReadString();
            if (BitTest(flags, 3))
                feature.Key = reader.ReadVarBytes();
            if (BitTest(flags, 4))
                feature.Data = reader.ReadVarBytes();

            license.Features.Add(feature);
        }

        /// <summary>
        /// A 3-bit restriction type picks the reader; type 0 reads nothing more and adds nothing.
        /// Example: type 3 goes to ReadHardwareRestriction, which reads its own 3 flag bits.
        /// </summary>
        private void ReadRestrictionInfo(StringLicense license, BitReader reader)
        {
            Restriction res = null;
            int type = (int)reader.ReadBits(3);
            switch (type)
            {
                case 1:
                    res = ReadBetaRestriction(reader);
                    break;
                case 2:
                    res = ReadDomainRestriction(reader);
                    break;
                case 3:
                    res = ReadHardwareRestriction(reader);
                    break;
                case 4:
                    res = ReadTrialRestriction(reader);
                    break;
                case 5:
                    res = ReadUsageRestrictionStep5(reader);
                    break;
                case 6:
                    res = ReadUsageRestrictionStep6(reader);
                    break;
                case 7:
                    res = ReadUnknownRestriction(reader);
                    break;
                default:
                    break;
            }

            if (res != null)
            {
                license.Restrictions.Add(res);
            }
        }

        /// <summary>
        /// Same layout and dispatch as ReadRestrictionInfo, reached through record tag 11 instead
        /// of tag 8.
        /// </summary>
        private void ReadRestrictionInfo1(StringLicense license, BitReader reader)
        {
            Restriction res = null;
            int type = (int)reader.ReadBits(3);
            switch (type)
            {
                case 1:
                    res = ReadBetaRestriction(reader);
                    break;
                case 2:
                    res = ReadDomainRestriction(reader);
                    break;
                case 3:
                    res = ReadHardwareRestriction(reader);
                    break;
                case 4:
                    res = ReadTrialRestriction(reader);
                    break;
                case 5:
                    res = ReadUsageRestrictionStep5(reader);
                    break;
                case 6:
                    res = ReadUsageRestrictionStep6(reader);
                    break;
                case 7:
                    res = ReadUnknownRestriction(reader);
                    break;
                default:
                    break;
            }

            if (res != null)
            {
                license.Restrictions.Add(res);
            }
        }

        /// <summary>
        /// Each concrete restriction reader starts with its own flag field, and bit 0 means the
        /// shared block read by ReadRestrictionBaseInfo comes next.
        /// </summary>
        private Restriction ReadBetaRestriction(BitReader reader)
        {
            BetaRestriction res = new BetaRestriction();

            int flags = (int)reader.ReadBits(3);
            if (BitTest(flags, 0))
                ReadRestrictionBaseInfo(reader, res);
            if (BitTest(flags, 1))
                res.BuildType = reader.ReadString();
            if (BitTest(flags, 2))
                res.RecentChanges = reader.ReadString();

            return res;
        }

        private Restriction ReadDomainRestriction(BitReader reader)
        {
            DomainRestriction res = new DomainRestriction();

            int flags = (int)reader.ReadBits(3);
            if (BitTest(flags, 0))
                ReadRestrictionBaseInfo(reader, res);
            if (BitTest(flags, 1))
                res.Domain = reader.ReadString();
            if (BitTest(flags, 2))
                res.Role = reader.ReadString();

            return res;
        }

        /// <summary>
        /// Bit 1 gives the hardware key string and bit 2 gives length-prefixed extra data.
        /// </summary>
        private Restriction ReadHardwareRestriction(BitReader reader)
        {
            HardwareRestriction res = new HardwareRestriction();

            int flags = (int)reader.ReadBits(3);
            if (BitTest(flags, 0))
                ReadRestrictionBaseInfo(reader, res);
            if (BitTest(flags, 1))
                res.HardwareKey = reader.ReadString();
            if (BitTest(flags, 2))
                res.Data = reader.ReadVarBytes();

            return res;
        }

        /// <summary>
        /// Six flag bits. The counts are variable-length unsigned integers cast to int, and RunTime
        /// is a 64-bit tick count, e.g. 36000000000 ticks is one hour.
        /// </summary>
        private Restriction ReadTrialRestriction(BitReader reader)
        {
            TrialRestriction res = new TrialRestriction();

            int flags = (int)reader.ReadBits(6);
            if (BitTest(flags, 0))
                ReadRestrictionBaseInfo(reader, res);
            if (BitTest(flags, 1))
                res.ExpireDays = (int)reader.ReadVarUInt32();
            if (BitTest(flags, 2))
                res.RunCount = (int)reader.ReadVarUInt32();
            if (BitTest(flags, 3))
                res.RunInstances = (int)reader.ReadVarUInt32();
            if (BitTest(flags, 4))
                res.RunTime = TimeSpan.FromTicks(reader.ReadInt64());
            if (BitTest(flags, 5))
                res.Terms = reader.ReadString();

            return res;
        }

        /// <summary>
        /// Usage restriction with 3 flag bits; the usage value is stored as one boolean that
        /// chooses between two fixed resource strings.
        /// </summary>
        private Restriction ReadUsageRestrictionStep5(BitReader reader)
        {
            UsageRestriction res = new UsageRestriction();

            int flags = (int)reader.ReadBits(3);
            if (BitTest(flags, 0))
                ReadRestrictionBaseInfo(reader, res);
            if (BitTest(flags, 1))
                res.Usage = reader.ReadBoolean() ? StringDecryptor.Decrypt(ResourceStrings.GetString(1747), 63323) : StringDecryptor.Decrypt(ResourceStrings.GetString(1737), 63551);
            if (BitTest(flags, 2))
                res.CanRunInVirtualEnvironment = reader.ReadBoolean();

            return res;
        }

        /// <summary>
        /// Same as ReadUsageRestrictionStep5 but with a fourth flag bit for a ProcessList string.
        /// </summary>
        private Restriction ReadUsageRestrictionStep6(BitReader reader)
        {
            UsageRestriction res = new UsageRestriction();

            int flags = (int)reader.ReadBits(4);
            if (BitTest(flags, 0))
                ReadRestrictionBaseInfo(reader, res);
            if (BitTest(flags, 1))
                res.Usage = reader.ReadBoolean() ? StringDecryptor.Decrypt(ResourceStrings.GetString(1692), 62107) : StringDecryptor.Decrypt(ResourceStrings.GetString(1714), 63407);
            if (BitTest(flags, 2))
                res.CanRunInVirtualEnvironment = reader.ReadBoolean();
            if (BitTest(flags, 3))
                res.ProcessList = reader.ReadString();

            return res;
        }

        /// <summary>
        /// Named restriction type: the factory creates it from a mandatory type name, and a null
        /// result fails with a licensing exception that carries the name.
        /// </summary>
        private Restriction ReadUnknownRestriction(BitReader reader)
        {
            string typeName = reader.ReadString();
            if (string.IsNullOrEmpty(typeName))
            {
                throw new TorsavexLicenseException(LicenseStatus.BadRestrictionFormat);
            }

            Restriction res = null;

            res = _Factory.CreateRestriction(typeName);
            if (res == null)
            {
                throw new TorsavexLicenseException(string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(1663), 61535), typeName));
            }

            ILicenseSerializable s = res as ILicenseSerializable;
            if (s != null)
            {
                // A serializable restriction always carries a 32-bit size. The payload is read
                // only when the size is positive, after ResetBitBuffer, and is handed to the
                // restriction's own Read through a BinaryReader. A type that is not serializable
                // has no size read at all.
                int size = reader.ReadInt32();
                if (size > 0)
                {
                    reader.ResetBitBuffer();
                    byte[] data = reader.ReadBytes(size);
                    using (BinaryReader br = new BinaryReader(new MemoryStream(data)))
                    {
                        s.Read(br);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Shared prefix of restrictions: an optional Id, an optional boolean and an optional
        /// ExpireDate, selected by 3 flag bits.
        /// </summary>
        private void ReadRestrictionBaseInfo(BitReader reader, Restriction res)
        {
            int flags = (int)reader.ReadBits(3);
            if (BitTest(flags, 0))
                res.Id = reader.ReadString();
            // The boolean is read and discarded so that the ExpireDate after it is read from the
            // right position.
            if (BitTest(flags, 1))
                reader.ReadBoolean();
            if (BitTest(flags, 2))
                res.ExpireDate = reader.ReadDateTime();
        }

        /// <summary>
        /// Chooses the signature provider named in the license: the current provider is reused when
        /// its AlgorithmName matches, otherwise one is requested by name.
        /// </summary>
        private void ReadSecurity(StringLicense license, BitReader reader)
        {
            string algorithmName = reader.ReadString();

            ISignatureProvider currentProvider = SignatureProvider;
            if (currentProvider != null && currentProvider.AlgorithmName != algorithmName)
            {
                currentProvider = null;
            }

            if (currentProvider == null)
            {
                currentProvider = GetSignatureProvider(algorithmName);
            }

            if (currentProvider == null)
            {
                // An unknown algorithm raises NotSupportedException, which Load passes to
                // LicenseErrorMapper.
                throw new NotSupportedException(string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(1538), 58608), algorithmName));
            }

            ReadSecurityData(currentProvider, reader);
            // The provider is stored only after its data has been read, so a failing read leaves
            // the previous provider in place.
            _SignatureProvider = currentProvider;
        }

        /// <summary>
        /// Only a provider implementing ILicenseSerializable has data in the stream; for any other,
        /// nothing is read and the next tag follows the algorithm name directly.
        /// </summary>
        private static void ReadSecurityData(ISignatureProvider sp, BitReader reader)
        {
            ILicenseSerializable t = sp as ILicenseSerializable;
            if (t != null)
            {
                // The provider data is length-prefixed and read after ResetBitBuffer; for an empty
                // block, Read is not called.
                reader.ResetBitBuffer();
                byte[] data = reader.ReadVarBytes();

                if (data.Length > 0)
                {
                    using (BinaryReader br = new BinaryReader(new MemoryStream(data)))
                    {
                        t.Read(br);
                    }
                }
            }
        }

        /// <summary>
        /// Create signature provider.
        /// </summary>
        /// <param name="algName"></param>
        /// <returns></returns>
        private ISignatureProvider GetSignatureProvider(string algName)
        {
            // Without a factory no provider can be created, and ReadSecurity then throws.
            if (_Factory == null)
            {
                return null;
            }
            return _Factory.CreateSignatureProvider(algName);
        }
        #endregion

        #region private

        /// <summary>
        /// Read the signature
        /// </summary>
        /// <param name="license"></param>
        /// <param name="reader"></param>
        /// <returns>the stream position where the signature starts</returns>
        private int ReadSignature(StringLicense license, BitReader reader)
        {
            // The bit buffer is reset before the position is taken, so the returned value is where
            // the length-prefixed signature begins.
            reader.ResetBitBuffer();
            int len = (int)reader.BaseStream.Position;
            this._SignData = reader.ReadVarBytes();

            return len;
        }

        /// <summary>
        /// Example: flags 5 (binary 101) has bits 0 and 2 set, so BitTest(5, 1) is false.
        /// </summary>
        private static bool BitTest(int value, int bitPosition)
        {
            return (value & (1 << bitPosition)) != 0;
        }

        #endregion
    }
}
