/*
 * Turns license text into license objects and signature data. Parse reads the raw text as XML,
 * then builds one XmlLicense for each matching license element and reads the optional signature
 * block into a provider and decoded signature bytes. The results stay on the reader: Licenses,
 * SignatureProvider, SignatureBytes and Document are only meaningful after a successful Parse.
 * Non-library exceptions raised while parsing are converted through
 * PredefinedOutcomes.LicenseErrorMapper, so callers mainly see TorsavexLicenseException or
 * whatever the mapper returns.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Torsavex.Licensing;

namespace App.Licensing
{
    /// <summary>
    /// Implements ILicenseSource over an in-memory list that each Parse call fills again; the
    /// instance holds mutable state and is not meant to be shared across concurrent Parse calls.
    /// </summary>
    internal sealed class LicenseFileReader : ILicenseSource
    {
        /// <summary>
        /// Created once in the constructor and cleared, never replaced, so references handed out
        /// through Licenses see later parses.
        /// </summary>
        private readonly List<ILicense> _licenses;
        /// <summary>
        /// Source of every Field, Feature, Restriction and signature provider instance; required
        /// non-null by the constructor.
        /// </summary>
        private readonly LicenseFactory _licenseFactory;
        /// <summary>
        /// Set only when the signature block names a provider type that the factory can create and
        /// load.
        /// </summary>
        private ISignatureProvider _signatureProvider;
        /// <summary>
        /// Decoded Base64 content of the signature element, or null if no signature element has
        /// been read.
        /// </summary>
        private byte[] _signature;
        private XDocument _document;

        /// <summary>
        /// Gets the signature verifier, if applicable.
        /// </summary>
        public ISignatureProvider SignatureProvider
        {
            get { return _signatureProvider; }
        }

        /// <summary>
        /// Gets the license signature, if applicable.
        /// </summary>
        public byte[] SignatureBytes
        {
            get { return _signature; }
        }

        /// <summary>
        /// Assigned only after extraction finishes without throwing, so it reflects the last fully
        /// parsed document.
        /// </summary>
        public XDocument Document
        {
            get { return _document; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseFileReader"/> class.
        /// </summary>
        /// <param name="cryptographyFactory">License factory.</param>
        public LicenseFileReader(LicenseFactory cryptographyFactory)
        {
            if (cryptographyFactory == null) throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(16067), 61559));

            _licenses = new List<ILicense>();
            _licenseFactory = cryptographyFactory;
        }

        /// <summary>
        /// Gets the list of loaded licenses.
        /// </summary>
        /// <value>The list of loaded licenses.</value>
        public IList<ILicense> Licenses
        {
            get { return _licenses; }
        }

        /// <summary>
        /// Explicit interface view of the same list, so ILicenseSource consumers and Licenses
        /// callers share one collection.
        /// </summary>
        IEnumerable<ILicense> ILicenseSource.Licenses
        {
            get { return _licenses; }
        }

        /// <summary>
        /// Loads the specified license.
        /// </summary>
        /// <param name="rawData">Raw license data.</param>
        public void Parse(string rawData)
        {
            // A null argument is rejected before the try block, so this ArgumentNullException
            // reaches the caller unmapped.
            if (rawData == null) throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(16045), 62377));

            try
            {
                XDocument doc = XDocument.Parse(rawData);

                // The whole raw string, not just each element, is passed on as the signed content
                // for every license.
                ExtractLicenseData(doc, rawData);
                // If extraction throws, _document keeps its previous value while _licenses may
                // already be cleared and partly refilled.
                _document = doc;
            }
            catch (Exception ex)
            {
                // Library exceptions are rethrown with their stack intact; anything else, such as
                // XmlException, FormatException or InvalidOperationException from the loaders, is
                // converted by the mapper.
                if (ex is TorsavexLicenseException) throw;
                throw PredefinedOutcomes.LicenseErrorMapper.Map(ex);
            }
        }

        private void ExtractLicenseData(XDocument xDocument, string signedContent)
        {
            // Clearing first makes a repeated Parse replace the previous licenses rather than add
            // to them.
            _licenses.Clear();

            // Descendants matches license elements at any depth, in document order, so nested or
            // multiple license elements each yield one XmlLicense.
            foreach (XElement licenseElement in xDocument.Descendants(StringDecryptor.Decrypt(ResourceStrings.GetString(16012), 63562)))
                _licenses.Add(ParseLicense(licenseElement, signedContent));

            // The signature block is looked up only as a direct child of the root; without it,
            // provider and signature bytes from any earlier Parse remain unchanged.
            XElement signatureRoot = GetSignatureElement(xDocument.Root);
            if (signatureRoot == null) return;

            ReadSignatureData(signatureRoot);
        }

        /// <summary>
        /// Scalar attributes are read first, then the nested sections; each loader fills a
        /// collection owned by the new XmlLicense.
        /// </summary>
        private XmlLicense ParseLicense(XElement license, string signedContent)
        {
            var value = new XmlLicense(signedContent);

            value.Id = UtilityHelpers.GetAttributeValue(license, StringDecryptor.Decrypt(ResourceStrings.GetString(16022), 61427));
            value.Type = UtilityHelpers.GetAttributeValue(license, StringDecryptor.Decrypt(ResourceStrings.GetString(15872), 61553));
            value.Sites = UtilityHelpers.GetNullableIntAttribute(license, StringDecryptor.Decrypt(ResourceStrings.GetString(15893), 57836));
            value.IssueDate = ReadDate(license, StringDecryptor.Decrypt(ResourceStrings.GetString(16017), 57407));
            value.ExpireDate = ReadDate(license, StringDecryptor.Decrypt(ResourceStrings.GetString(15989), 62631));
            value.SupportExpireDate = ReadDate(license, StringDecryptor.Decrypt(ResourceStrings.GetString(15956), 62606));
            ReadLicensee(license, value);
            ReadProduct(license, value);
            LoadAssemblies(license, value.Assemblies);
            LoadComponents(license, value.Components);
            LoadRestrictions(license, value.Restrictions);
            LoadFeatures(license, value.Features);
            LoadFields(license, value.Fields);

            return value;
        }

        private void ReadLicensee(XElement license, XmlLicense value)
        {
            // Only a direct child is considered; when it is absent the license's Licensee is left
            // unset.
            XElement licensee = license.Element(StringDecryptor.Decrypt(ResourceStrings.GetString(15845), 61195));

            if (licensee == null)
                return;

            var licenseeInfo = new Licensee();

            licenseeInfo.Id = UtilityHelpers.GetAttributeValue(licensee, StringDecryptor.Decrypt(ResourceStrings.GetString(15818), 60946));
            licenseeInfo.Url = UtilityHelpers.GetAttributeValue(licensee, StringDecryptor.Decrypt(ResourceStrings.GetString(15813), 58403));
            licenseeInfo.Company = UtilityHelpers.GetAttributeValue(licensee, StringDecryptor.Decrypt(ResourceStrings.GetString(15835), 57651));
            licenseeInfo.Name = UtilityHelpers.GetAttributeValue(licensee, StringDecryptor.Decrypt(ResourceStrings.GetString(15781), 63245));
            // Data comes from a child element's bytes rather than an attribute, unlike the other
            // licensee values.
            licenseeInfo.Data = UtilityHelpers.GetElementBytes(licensee, StringDecryptor.Decrypt(ResourceStrings.GetString(15798), 58763));
            licenseeInfo.ContactInfo = UtilityHelpers.GetAttributeValue(licensee, StringDecryptor.Decrypt(ResourceStrings.GetString(15755), 61815));

            value.Licensee = licenseeInfo;
        }

        private void ReadProduct(XElement license, XmlLicense value)
        {
            // Same pattern as ReadLicensee: a missing direct child leaves Product unset.
            XElement product = license.Element(StringDecryptor.Decrypt(ResourceStrings.GetString(15721), 63522));

            if (product == null)
                return;

            var productInfo = new Product();

            productInfo.Version = UtilityHelpers.GetAttributeValue(product, StringDecryptor.Decrypt(ResourceStrings.GetString(15731), 60704));
            productInfo.Url = UtilityHelpers.GetAttributeValue(product, StringDecryptor.Decrypt(ResourceStrings.GetString(15709), 63123));
            productInfo.Name = UtilityHelpers.GetAttributeValue(product, StringDecryptor.Decrypt(ResourceStrings.GetString(15699), 60168));
            productInfo.Id = UtilityHelpers.GetAttributeValue(product, StringDecryptor.Decrypt(ResourceStrings.GetString(15652), 61646));
            // Description is read from a child element's text; the other product values are
            // attributes.
            productInfo.Description = UtilityHelpers.GetElementValue(product, StringDecryptor.Decrypt(ResourceStrings.GetString(15679), 62397));
            productInfo.Copyright = UtilityHelpers.GetAttributeValue(product, StringDecryptor.Decrypt(ResourceStrings.GetString(15645), 63416));

            value.Product = productInfo;
        }

        /// <summary>
        /// Thin wrapper so all license-level dates go through the same nullable parsing; a missing
        /// attribute gives null.
        /// </summary>
        private DateTime? ReadDate(XElement license, string attributeName)
        {
            return UtilityHelpers.GetNullableDateAttribute(license, attributeName);
        }

        private void LoadAssemblies(XElement license, ICollection<string> assemblies)
        {
            // Searches all descendants of the license element, so matching elements inside any
            // nested section are also collected.
            foreach (XElement assembly in license.Descendants(StringDecryptor.Decrypt(ResourceStrings.GetString(15585), 59364)))
            {
                LicenseToken composite = new LicenseToken();

                composite.Identifier = UtilityHelpers.GetAttributeValue(assembly, StringDecryptor.Decrypt(ResourceStrings.GetString(15505), 57717));
                composite.Company = UtilityHelpers.GetAttributeValue(assembly, StringDecryptor.Decrypt(ResourceStrings.GetString(15549), 61159));
                composite.Contact = UtilityHelpers.GetAttributeValue(assembly, StringDecryptor.Decrypt(ResourceStrings.GetString(15495), 61609));
                composite.Edition = UtilityHelpers.GetAttributeValue(assembly, StringDecryptor.Decrypt(ResourceStrings.GetString(15558), 61009));

                // Only the token's string form is kept; the LicenseToken object itself is
                // discarded.
                assemblies.Add(composite.ToString());
            }
        }

        private void LoadComponents(XElement license, ICollection<string> components)
        {
            var root = license.Element(StringDecryptor.Decrypt(ResourceStrings.GetString(15458), 59182));

            if (root != null)
            {
                // Every direct child counts regardless of its name; XElement.Value concatenates
                // all descendant text, so an empty child yields an empty string.
                foreach (XElement component in root.Elements())
                {
                    var value = component.Value;

                    if (value != null)
                        components.Add(component.Value);
                }
            }
        }

        private void LoadRestrictions(XElement license, ICollection<Restriction> restrictions)
        {
            var container = license.Element(StringDecryptor.Decrypt(ResourceStrings.GetString(15429), 60896));

            if (container == null) 
                return;

            // GetRestriction either returns an instance or throws; each result gets Id and
            // ExpireDate assigned afterwards, overriding whatever its own Read set for them.
            foreach (XElement element in container.Descendants(StringDecryptor.Decrypt(ResourceStrings.GetString(15422), 63683)))
            {
                Restriction restriction = GetRestriction(element);

                if (restriction == null)
                    continue;

                restriction.Id = UtilityHelpers.GetAttributeValue(element, StringDecryptor.Decrypt(ResourceStrings.GetString(15359), 63135));
                restriction.ExpireDate = UtilityHelpers.GetNullableDateAttribute(element, StringDecryptor.Decrypt(ResourceStrings.GetString(15388), 58014));
                restrictions.Add(restriction);
            }
        }

        private void LoadFields(XElement license, ICollection<Field> fields)
        {
            var root = license.Element(StringDecryptor.Decrypt(ResourceStrings.GetString(15350), 61269));

            if (root == null) 
                return;

            // Each direct child must carry a non-empty name attribute; one unnamed field aborts
            // the whole Parse, surfacing through the mapper as a converted
            // InvalidOperationException.
            foreach (XElement field in root.Elements())
            {
                var name = UtilityHelpers.GetAttributeValue(field, StringDecryptor.Decrypt(ResourceStrings.GetString(15301), 59142));

                if (string.IsNullOrEmpty(name))
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(15318), 59373));

                // The factory decides the concrete Field type from the name; the element's full
                // text becomes the value.
                Field instance = _licenseFactory.CreateField(name);

                instance.Id = UtilityHelpers.GetAttributeValue(field, StringDecryptor.Decrypt(ResourceStrings.GetString(15210), 62693));
                instance.Value = field.Value;
                fields.Add(instance);
            }
        }

        private void LoadFeatures(XElement license, ICollection<Feature> features)
        {
            var featuresElement = license.Element(StringDecryptor.Decrypt(ResourceStrings.GetString(15205), 61492));

            if (featuresElement == null) 
                return;

            // Same all-or-nothing rule as LoadFields: any feature without a name stops parsing of
            // the entire document.
            foreach (var element in featuresElement.Elements())
            {
                var name = UtilityHelpers.GetAttributeValue(element, StringDecryptor.Decrypt(ResourceStrings.GetString(15178), 59226));

                if (string.IsNullOrEmpty(name))
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(15199), 63719));

                Feature feature = _licenseFactory.CreateFeature(name);

                // Key and Data are both taken from child elements as bytes, while ExpireDate and
                // Id are attributes.
                feature.Key = UtilityHelpers.GetElementBytes(element, StringDecryptor.Decrypt(ResourceStrings.GetString(15085), 63208));
                feature.Data = UtilityHelpers.GetElementBytes(element, StringDecryptor.Decrypt(ResourceStrings.GetString(15075), 58509));
                feature.ExpireDate = UtilityHelpers.GetNullableDateAttribute(element, StringDecryptor.Decrypt(ResourceStrings.GetString(15092), 60250));
                feature.Description = UtilityHelpers.GetElementValue(element, StringDecryptor.Decrypt(ResourceStrings.GetString(15063), 57689));
                feature.Id = UtilityHelpers.GetAttributeValue(element, StringDecryptor.Decrypt(ResourceStrings.GetString(15029), 61485));
                features.Add(feature);
            }
        }

        private Restriction GetRestriction(XElement restriction)
        {
            // The provider type attribute is looked up by local name plus namespace, so an
            // attribute of the same local name in another namespace does not match; absence yields
            // BadRestrictionFormat.
            XAttribute providerTypeAttribute = restriction.Attribute(XName.Get(StringDecryptor.Decrypt(ResourceStrings.GetString(14988), 63016), StringDecryptor.Decrypt(ResourceStrings.GetString(14977), 61106)));
            if (providerTypeAttribute == null)
                throw new TorsavexLicenseException(LicenseStatus.BadRestrictionFormat);

            string restrictionName = providerTypeAttribute.Value;
            // The factory receives the type name and the restriction element's complete XML text.
            Restriction instance = _licenseFactory.CreateRestriction(restrictionName, restriction.ToString());

            // An unknown type name is reported with that name formatted into the message.
            if (instance == null)
                throw new TorsavexLicenseException(string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(14853), 61923), restrictionName));

            // The instance may deserialize itself; otherwise SerializerFactory may supply a
            // serializer, and if neither exists the factory-built instance is returned without
            // further reading.
            ILicenseSerializable serializable = instance as ILicenseSerializable;

            if (serializable == null)
            {
                serializable = SerializerFactory.Create(instance);
            }

            if (serializable != null)
            {
                // The reader is positioned over this restriction element only and is disposed once
                // Read returns.
                var reader = restriction.CreateReader();

                using (reader)
                {
                    serializable.Read(reader);
                }
            }

            return instance;
        }

        /// <summary>
        /// Gets the signature element.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <returns>Signature element or <c>null</c>.</returns>
        public static XElement GetSignatureElement(XElement root)
        {
            if (root == null) return null;
            return root.Element(StringDecryptor.Decrypt(ResourceStrings.GetString(14760), 58222));
        }

        private void ReadSignatureData(XElement signatureRoot)
        {
            // Without the provider child, nothing is read: neither provider nor signature bytes
            // are set.
            XElement providerElement = signatureRoot.Element(StringDecryptor.Decrypt(ResourceStrings.GetString(14732), 57726));

            if (providerElement == null)
                return;

            string signatureType = UtilityHelpers.GetAttributeValue(providerElement, StringDecryptor.Decrypt(ResourceStrings.GetString(14736), 61129));

            // A present provider element must name its type; a missing attribute throws
            // TorsavexLicenseException, which Parse rethrows as is.
            if (signatureType == null)
                throw new TorsavexLicenseException(StringDecryptor.Decrypt(ResourceStrings.GetString(14693), 60328));

            ISignatureProvider signatureProvider = TryCreateSignatureProvider(signatureType);

            // A type the factory cannot create becomes NotSupportedException, which Parse passes
            // to the mapper.
            if (signatureProvider == null)
                throw new NotSupportedException(string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(14644), 57503), signatureType));

            // The reader spans the whole signature block, not just the provider child, so the
            // provider can see sibling elements too.
            using (var reader = signatureRoot.CreateReader())
            {
                LoadSignatureProvider(signatureProvider, reader);
            }

            // Stored only after loading succeeds, so a Read failure leaves the previous provider
            // in place.
            _signatureProvider = signatureProvider;

            XElement signatureElement = signatureRoot.Element(StringDecryptor.Decrypt(ResourceStrings.GetString(14544), 58669));

            // Convert.FromBase64String throws FormatException on malformed text, which Parse maps;
            // a missing element leaves _signature at its previous value.
            if (signatureElement != null)
                _signature = Convert.FromBase64String(signatureElement.Value);
        }

        /// <summary>
        /// Returns whatever the factory produces; null means the type is unsupported and is handled
        /// by the caller.
        /// </summary>
        private ISignatureProvider TryCreateSignatureProvider(string signatureType)
        {
            return _licenseFactory.CreateSignatureProvider(signatureType);
        }

        private static void LoadSignatureProvider(ISignatureProvider signatureProvider, XmlReader reader)
        {
            // Providers that do not implement ILicenseSerializable are used exactly as the factory
            // created them.
            ILicenseSerializable serializable = signatureProvider as ILicenseSerializable;

            if (serializable == null)
                return;

            serializable.Read(reader);
        }
    }
}
