/*
 * Holds a list of licenses and converts it to and from a signed XML document. Loading goes through
 * ParseXml, which runs a LicenseFileReader whose factory turns restriction and signature-provider
 * names into this builder's events, then replaces the license list, signature bytes and cached
 * document. Output goes through Serialize, which builds a tree of license elements and, when
 * asked, a signature element. ToXml and both Save overloads write that tree using the Encoding,
 * Formatted and AddXmlDeclaration settings. Sign and Validate both run the cached xDoc through
 * XmlLicenseNodeSerializer, so whichever method last set xDoc decides what Validate checks.
 */
namespace Torsavex.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using App.Licensing;

    public class XmlLicenseBuilder : ILicenseBuilder, ICreateCustomRestriction, ICreateCustomSignatureProvider, IReadableLicenseString
    {
        #region Private Fields

        /// <summary>
        /// Provider used by Sign and Validate. It is set by the constructor or the property, or
        /// taken from a loaded document only when none was set before.
        /// </summary>
        private ISignatureProvider signer;
        /// <summary>
        /// True when signer came from a parsed document. GetVerifier then refuses to verify with
        /// it, so a loaded document cannot supply the provider that checks its own signature.
        /// </summary>
        private bool signerFromDocument;
        private List<ILicense> licenses;
        /// <summary>
        /// Raw signature bytes, from Sign or from the last parse. CreateSignatureNode writes them
        /// out as base64.
        /// </summary>
        private byte[] signature;
        /// <summary>
        /// The last tree built or parsed. Sign, ToXml, Save and ParseXml each overwrite it, and
        /// Validate checks whichever tree was stored last.
        /// </summary>
        private XDocument xDoc;
        #endregion

        #region Public Events

        /// <summary>
        /// Raised during parsing when the reader asks the factory for a restriction by name. The
        /// restriction a handler leaves in the args is what the reader gets.
        /// </summary>
        public event EventHandler<CreateCustomRestrictionEventArgs> CreateCustomRestriction;
        public event EventHandler<CreateCustomSignatureProviderEventArgs> CreateCustomSignatureProvider;

        #endregion

        #region Public Properties

        public ISignatureProvider SignatureProvider
        {
            get
            {
                return signer;
            }
            set
            {
                signer = value;
                // Clearing the flag lets Validate use a provider the caller set, even one set
                // after a document supplied its own.
                signerFromDocument = false;
            }
        }

        public bool HasSignature
        {
            get
            {
                // An empty array counts as no signature, so GetSignature throws for it just as for
                // null.
                return signature != null && signature.Length > 0;
            }
        }

        public Encoding Encoding { get; set; }
        public bool AddXmlDeclaration { get; set; }
        public bool Formatted { get; set; }

        #endregion

        #region Constructors

        static XmlLicenseBuilder()
        {
        }

        public XmlLicenseBuilder(ISignatureProvider signer)
        {
            if (signer == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9456), 62605));

            // Goes through the property so signerFromDocument starts out false.
            SignatureProvider = signer;
            Reset();
        }

        /// <summary>
        /// Leaves signer null, so Sign throws until a provider is set. A later load may take the
        /// document's provider, which Sign can use but Validate cannot.
        /// </summary>
        public XmlLicenseBuilder()
        {
            Reset();
        }

        /// <summary>
        /// Sets the defaults: an empty license list, UTF-16 through UnicodeEncoding.Unicode, and
        /// indented output. AddXmlDeclaration stays false.
        /// </summary>
        private void Reset()
        {
            licenses = new List<ILicense>();
            Encoding = UnicodeEncoding.Unicode;
            Formatted = true;
        }

        #endregion

        public string ToReadableString(string format)
        {
            if (format == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9439), 57742));

            // Indented XML comes back only when Formatted is true and format differs, ignoring
            // case, from one particular name. Every other case gives the unformatted form. A null
            // format throws even when Formatted is false.
            if (!Formatted || format.Equals(StringDecryptor.Decrypt(ResourceStrings.GetString(9386), 58089), StringComparison.OrdinalIgnoreCase))
            {
                return ToXml(false);
            }

            return ToXml(true);
        }

        /// <summary>
        /// Same as LoadXml: the string is XML text, and parsing it replaces the current state.
        /// </summary>
        public void Parse(string license)
        {
            if (license == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9382), 61939));

            ParseXml(license);
        }

        private void OnCreateCustomRestriction(CreateCustomRestrictionEventArgs a)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            var ev = CreateCustomRestriction;
            if (ev != null)
                ev(this, a);
        }

        /// <summary>
        /// Lets the nested BuilderFactory raise the event, since only this class may invoke it.
        /// </summary>
        internal void RaiseCreateCustomRestriction(CreateCustomRestrictionEventArgs a)
        {
            OnCreateCustomRestriction(a);
        }

        private void OnCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs a)
        {
            var ev = CreateCustomSignatureProvider;
            if (ev != null)
                ev(this, a);
        }

        internal void RaiseCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs a)
        {
            OnCreateCustomSignatureProvider(a);
        }

        /// <summary>
        /// The formatted argument overrides the Formatted property for this call only.
        /// </summary>
        public string ToXml(bool formatted = true)
        {
            // Replaces xDoc with the tree that includes the signature node, so a later Validate
            // works on this tree rather than the one Sign used.
            xDoc = Serialize(true);

            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding;
            settings.OmitXmlDeclaration = !AddXmlDeclaration;
            settings.Indent = formatted;

            var sb = new StringBuilder();

            // A plain StringWriter reports UTF-16, so the XmlWriter would declare that encoding.
            // EncodedStringWriter reports the chosen Encoding instead, which shows up in the
            // declaration when AddXmlDeclaration is true. The characters in sb are not re-encoded.
            var writer = XmlWriter.Create(new EncodedStringWriter(sb, Encoding), settings);
            using (writer)
            {
                xDoc.Save(writer);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the live list, not a copy, so AddOrUpdate and Remove change what callers see. A
        /// load swaps in a new list, so earlier references keep the old one.
        /// </summary>
        public IEnumerable<ILicense> ToLicenses()
        {
            return licenses;
        }

        public void LoadXml(string xml)
        {
            if (xml == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9392), 63232));

            ParseXml(xml);
        }

        /// <summary>
        /// Reads the whole stream as text. Disposing the StreamReader also closes the caller's
        /// stream, unlike Save(Stream). StreamReader picks the encoding from a byte-order mark, and
        /// otherwise uses UTF-8.
        /// </summary>
        public void Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9350), 62860));

            using (var reader = new StreamReader(stream))
            {
                string content = reader.ReadToEnd();
                ParseXml(content);
            }
        }

        /// <summary>
        /// Reads the file at path with the same encoding detection as the stream overload.
        /// </summary>
        public void Load(string path)
        {
            if (path == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9365), 62952));

            using (var reader = new StreamReader(path))
            {
                string content = reader.ReadToEnd();
                ParseXml(content);
            }
        }

        public void Save(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9318), 58421));

            xDoc = Serialize(true);

            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding;
            settings.Indent = Formatted;
            settings.OmitXmlDeclaration = !AddXmlDeclaration;
            // Keeps the caller's stream open after the writer is disposed, so the caller still
            // owns it.
            settings.CloseOutput = false;

            var writer = XmlWriter.Create(stream, settings);
            using (writer)
            {
                xDoc.WriteTo(writer);
            }
        }

        /// <summary>
        /// XmlWriter.Create creates the file at path or overwrites an existing one.
        /// </summary>
        public void Save(string path)
        {
            if (path == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9333), 58430));

            xDoc = Serialize(true);

            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding;
            settings.OmitXmlDeclaration = !AddXmlDeclaration;
            settings.Indent = Formatted;

            var writer = XmlWriter.Create(path, settings);
            using (writer)
            {
                xDoc.Save(writer);
            }
        }

        /// <summary>
        /// A match by equality or by Id is removed and the new license appended, so an update moves
        /// the license to the end. Example: with [x1, x2] where x1.Id is "7", adding a different
        /// object whose Id is "7" gives [x2, new].
        /// </summary>
        public void AddOrUpdate(ILicense license)
        {
            if (license == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9286), 59471));

            int index = IndexOf(license);
            if (index != -1)
                licenses.RemoveAt(index);

            licenses.Add(license);
        }

        /// <summary>
        /// Removes at most one license, the first one IndexOf finds, and reports whether it found
        /// one.
        /// </summary>
        public bool Remove(ILicense license)
        {
            if (license == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(9296), 61184));

            int index = IndexOf(license);

            if (index != -1)
            {
                licenses.RemoveAt(index);
                return true;
            }

            return false;
        }

        public void Sign()
        {
            ISignatureProvider signer = GetSignatureProvider();
            XmlLicenseNodeSerializer serializer = new XmlLicenseNodeSerializer();

            // Passing false keeps any old signature out of the signed bytes. The new signature is
            // stored but is not written out until ToXml or Save.
            xDoc = Serialize(false);

            signature = signer.SignData(serializer.Serialize(xDoc));
        }

        /// <summary>
        /// Throws InvalidOperationException unless there is a provider not taken from a document, a
        /// cached xDoc and a non-empty signature. After ToXml or Save, xDoc holds a signature node,
        /// whereas Sign hashed a tree without one. After a load it holds the parser's document.
        /// </summary>
        public bool Validate()
        {
            ISignatureProvider signer = GetVerifier();
            XDocument xDoc = GetSerializeFile();
            byte[] signature = GetSignature();

            XmlLicenseNodeSerializer serializer = new XmlLicenseNodeSerializer();

            return signer.VerifyData(serializer.Serialize(xDoc), signature);
        }

        /// <summary>
        /// Returns null, so Serialize adds nothing, when there is no signer or the signature bytes
        /// are null. An empty array still gives a node with empty base64 text. The node holds a
        /// provider element carrying the algorithm name, then whatever the provider writes, then
        /// the base64 signature.
        /// </summary>
        private XElement CreateSignatureNode()
        {
            ISignatureProvider signer = this.signer;


            if (signer == null)
                return null;

            byte[] signature = this.signature;

            if (signature == null)
                return null;

            XElement signatureNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(9274), 57896));

            XElement signatureProviderNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(9246), 60987),
                  new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(9186), 57841), signer.AlgorithmName));

            signatureNode.Add(signatureProviderNode);

            // The writer appends the provider's output as children of signatureNode. Disposing it
            // before the next Add keeps the signature element after that content.
            using (var writer = signatureNode.CreateWriter())
                SerializeSigner(signer, writer);

            signatureNode.Add(new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(9207), 63008),
                    Convert.ToBase64String(signature)));


            return signatureNode;
        }

        /// <summary>
        /// A provider that does not implement ILicenseSerializable adds nothing beyond the
        /// algorithm attribute.
        /// </summary>
        private static void SerializeSigner(ISignatureProvider a, XmlWriter c)
        {
            var serializable = a as ILicenseSerializable;
            if (serializable != null)
                serializable.Write(c);
        }

        /// <summary>
        /// Builds a fresh tree from the license list on each call: a root with a namespace prefix
        /// declaration, one element per license in list order, then, if requested, the signature
        /// element last.
        /// </summary>
        private XDocument Serialize(bool includeSignature)
        {
            XNamespace licenseNamespace = XNamespace.Get(StringDecryptor.Decrypt(ResourceStrings.GetString(9130), 60672));

            XDocument xDoc = new XDocument(
                new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(9006), 59550),
                new XAttribute(XNamespace.Xmlns + StringDecryptor.Decrypt(ResourceStrings.GetString(9015), 63398), licenseNamespace)));

            if (AddXmlDeclaration)
            {
                // The declaration carries the encoding's web name, or an empty string when
                // Encoding is null. Standalone is left empty.
                xDoc.Declaration = new XDeclaration(StringDecryptor.Decrypt(ResourceStrings.GetString(8973), 60641),
                    Encoding == null ? string.Empty : Encoding.WebName ?? string.Empty,
                    string.Empty);
            }

            foreach (ILicense license in licenses)
            {
                XElement licenseNode = CreateLicenseNode(xDoc, license);
                xDoc.Root.Add(licenseNode);
            }

            if (includeSignature)
            {
                XElement signatureNode = CreateSignatureNode();
                if (signatureNode != null)
                    xDoc.Root.Add(signatureNode);
            }

            return xDoc;
        }

        /// <summary>
        /// Writes attributes and child elements only for values that are set. Strings that are null
        /// or whitespace, null dates and null or empty byte arrays are left out, so a license with
        /// nothing set gives a bare element. Sites is checked only for null.
        /// </summary>
        private XElement CreateLicenseNode(XDocument xDoc, ILicense license)
        {
            XElement licenseNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8963), 59660));

            if (!string.IsNullOrWhiteSpace(license.Id))
                licenseNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8941), 62691), license.Id));

            if (license.IssueDate != null)
                licenseNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8932), 59691), UtilityHelpers.ToXmlDateString(license.IssueDate.Value)));

            if (license.ExpireDate != null)
                licenseNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8904), 60128), UtilityHelpers.ToXmlDateString(license.ExpireDate.Value)));

            if (license.SupportExpireDate != null)
                licenseNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8875), 59237), UtilityHelpers.ToXmlDateString(license.SupportExpireDate.Value)));

            if (!string.IsNullOrWhiteSpace(license.Type))
                licenseNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8855), 57413), license.Type));

            if (license.Sites != null)
                licenseNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8808), 59552), license.Sites));
            // LicenseToken.Parse splits each assembly string. Identifier is always written, while
            // Contact, Company and Edition appear only when non-null.
            foreach (var asm in license.Assemblies)
            {
                var assemblyInfo = LicenseToken.Parse(asm);

                XElement assemblyNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8824), 58508));
                assemblyNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8769), 62994), assemblyInfo.Identifier));

                if (assemblyInfo.Contact != null)
                    assemblyNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8786), 60818), assemblyInfo.Contact));

                if (assemblyInfo.Company != null)
                    assemblyNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8764), 63223), assemblyInfo.Company));

                if (assemblyInfo.Edition != null)
                    assemblyNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8710), 63371), assemblyInfo.Edition));

                licenseNode.Add(assemblyNode);
            }

            if (license.Licensee != null)
            {
                var licensee = license.Licensee;
                XElement licenseeNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8701), 59956));

                if (!string.IsNullOrWhiteSpace(licensee.Id))
                    licenseeNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8941), 62691), licensee.Id));

                if (!string.IsNullOrWhiteSpace(licensee.Name))
                    licenseeNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8769), 62994), licensee.Name));

                if (!string.IsNullOrWhiteSpace(licensee.Url))
                    licenseeNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8642), 58466), licensee.Url));

                if (!string.IsNullOrWhiteSpace(licensee.Company))
                    licenseeNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8664), 63429), licensee.Company));

                if (!string.IsNullOrWhiteSpace(licensee.ContactInfo))
                    licenseeNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8610), 59502), licensee.ContactInfo));

                // Binary data is stored as base64 element text, as are the feature Key and Data
                // below.
                if (!UtilityHelpers.IsNullOrEmpty(licensee.Data))
                    licenseeNode.Add(new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8576), 60822), Convert.ToBase64String(licensee.Data)));

                licenseNode.Add(licenseeNode);
            }

            if (license.Product != null)
            {
                var product = license.Product;
                XElement productNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8597), 60074));

                if (!string.IsNullOrWhiteSpace(product.Id))
                    productNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8941), 62691), product.Id));

                if (!string.IsNullOrWhiteSpace(product.Name))
                    productNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8769), 62994), product.Name));

                if (!string.IsNullOrWhiteSpace(product.Version))
                    productNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8786), 60818), product.Version));

                if (!string.IsNullOrWhiteSpace(product.Url))
                    productNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8642), 58466), product.Url));

                if (!string.IsNullOrWhiteSpace(product.Copyright))
                    productNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8575), 60315), product.Copyright));

                if (!string.IsNullOrWhiteSpace(product.Description))
                    productNode.Add(new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8515), 58110), product.Description));

                licenseNode.Add(productNode);
            }

            // The components container is added before its items are checked, so a list of only
            // blank entries still yields an empty container, unlike features and fields.
            if (license.Components.Count > 0)
            {
                XElement componentsNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8481), 61512));
                licenseNode.Add(componentsNode);

                foreach (string component in license.Components)
                {
                    if (!string.IsNullOrWhiteSpace(component))
                        componentsNode.Add(new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8448), 63492), component));
                }
            }

            if (license.Restrictions.Count > 0)
            {
                ICollection<Restriction> restrictions = license.Restrictions;
                XElement restrictionsNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8420), 59856));

                // Restrictions are written through an XmlWriter so custom serializers can add
                // their own attributes and children. The using block must end before
                // restrictionsNode.Elements() is read, because disposal flushes the written
                // content into the node.
                using (XmlWriter writer = restrictionsNode.CreateWriter())
                {
                    foreach (var restriction in restrictions)
                    {
                        writer.WriteStartElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8385), 58942));
                        // The type attribute is written first, and the loop below relies on
                        // finding it at index 0.
                        writer.WriteAttributeString(StringDecryptor.Decrypt(ResourceStrings.GetString(8855), 57413), restriction.Name);

                        if (!string.IsNullOrWhiteSpace(restriction.Id))
                            writer.WriteAttributeString(StringDecryptor.Decrypt(ResourceStrings.GetString(8941), 62691), restriction.Id);

                        if (restriction.ExpireDate != null)
                            writer.WriteAttributeString(StringDecryptor.Decrypt(ResourceStrings.GetString(8904), 60128), UtilityHelpers.ToXmlDateString(restriction.ExpireDate.Value));

                        // Serializer output goes inside the restriction element, after the
                        // standard attributes and before WriteEndElement.
                        SerializeRestriction(restriction, writer);

                        writer.WriteEndElement();
                    }
                }

                //namespace del tag 'type'
                var nLicense = xDoc.Root.GetNamespaceOfPrefix(StringDecryptor.Decrypt(ResourceStrings.GetString(8383), 60892));
                // Moves each restriction's type attribute into the namespace bound to a prefix on
                // the root, keeping its position. Example: attributes (type, id, expire) become
                // (prefix:type, id, expire). ReplaceAttributes keeps list order, so type stays
                // first.
                foreach (var item in restrictionsNode.Elements())
                {
                    var xType = item.Attribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8855), 57413));
                    var attrs = item.Attributes().ToList();
                    attrs[0] = new XAttribute(nLicense + StringDecryptor.Decrypt(ResourceStrings.GetString(8855), 57413), xType.Value);
                    item.ReplaceAttributes(attrs);
                }

                licenseNode.Add(restrictionsNode);
            }

            if (license.Features.Count > 0)
            {
                ICollection<Feature> features = license.Features;
                XElement featuresNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8373), 57919));

                // Features without a name are skipped, and the container is added only if at least
                // one feature remains.
                foreach (Feature feature in features)
                {
                    if (!string.IsNullOrWhiteSpace(feature.Name))
                    {
                        XElement featureNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8346), 62155));

                        if (!string.IsNullOrWhiteSpace(feature.Id))
                            featureNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8941), 62691), feature.Id));

                        featureNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8769), 62994), feature.Name));

                        if (feature.ExpireDate != null)
                            featureNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8904), 60128), UtilityHelpers.ToXmlDateString(feature.ExpireDate.Value)));

                        if (!string.IsNullOrWhiteSpace(feature.Description))
                            featureNode.Add(new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8515), 58110), feature.Description));

                        if (!UtilityHelpers.IsNullOrEmpty(feature.Key))
                            featureNode.Add(new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8292), 61893), Convert.ToBase64String(feature.Key)));

                        if (!UtilityHelpers.IsNullOrEmpty(feature.Data))
                            featureNode.Add(new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8576), 60822), Convert.ToBase64String(feature.Data)));

                        featuresNode.Add(featureNode);
                    }
                }

                if (featuresNode.Elements().Count() > 0)
                    licenseNode.Add(featuresNode);
            }

            if (license.Fields.Count > 0)
            {
                ICollection<Field> fields = license.Fields;
                XElement fieldsNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8314), 59236));

                // Fields follow the same rule as features: unnamed ones are dropped, and an empty
                // container is not added.
                foreach (var field in fields)
                {
                    if (!string.IsNullOrWhiteSpace(field.Name))
                    {
                        XElement fieldNode = new XElement(StringDecryptor.Decrypt(ResourceStrings.GetString(8265), 61705));

                        if (!string.IsNullOrWhiteSpace(field.Id))
                            fieldNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8941), 62691), field.Id));

                        fieldNode.Add(new XAttribute(StringDecryptor.Decrypt(ResourceStrings.GetString(8769), 62994), field.Name));

                        // An empty value leaves the element with no text, the same as a missing
                        // value.
                        if (!string.IsNullOrEmpty(field.Value))
                            fieldNode.Value = field.Value;

                        fieldsNode.Add(fieldNode);
                    }
                }

                if (fieldsNode.Elements().Count() > 0)
                    licenseNode.Add(fieldsNode);
            }

            return licenseNode;
        }


        /// <summary>
        /// Prefers the restriction's own serialization, then one from SerializerFactory. With
        /// neither, the element keeps only the type, id and expire attributes.
        /// </summary>
        private void SerializeRestriction(Restriction restriction, XmlWriter writer)
        {
            var serializable = restriction as ILicenseSerializable;

            if (serializable == null)
                serializable = SerializerFactory.Create(restriction);

            if (serializable != null)
                serializable.Write(writer);
        }

        /// <summary>
        /// The factory wraps this builder, so names the reader has to create become
        /// CreateCustomRestriction and CreateCustomSignatureProvider events.
        /// </summary>
        private void ParseXml(string x)
        {
            LicenseFileReader parser = new LicenseFileReader(new BuilderFactory(this));

            parser.Parse(x);

            // Licenses, document and signature bytes are replaced outright, so parsing a document
            // without a signature clears the old one. An existing signer is kept, and the
            // document's provider only fills an empty slot.
            this.licenses = new List<ILicense>(parser.Licenses);
            this.xDoc = parser.Document;
            if (this.signer == null)
            {
                this.signer = parser.SignatureProvider;
                // Marked only when the parse actually supplied a provider, so a null result leaves
                // signer unset and the flag false.
                this.signerFromDocument = this.signer != null;
            }
            this.signature = parser.SignatureBytes;

        }

        /// <summary>
        /// Restituisce l'indice di una licenza.
        /// </summary>
        private int IndexOf(ILicense license)
        {
            if (license == null)
                return -1;

            // Tries an equality match first. Only if that fails and the license has an Id does it
            // fall back to the first entry with the same Id, using string equality.
            int index = licenses.IndexOf(license);

            if (index == -1 && license.Id != null)
            {
                for (int i = 0; i < licenses.Count; i++)
                {
                    if (licenses[i].Id == license.Id)
                        return i;
                }
            }

            return index;
        }

        /// <summary>
        /// Any provider is accepted for signing, including one read from a document.
        /// </summary>
        private ISignatureProvider GetSignatureProvider()
        {
            if (signer == null)
                throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(8281), 59909));

            return signer;
        }

        /// <summary>
        /// Unlike GetSignatureProvider, refuses a provider taken from the loaded document. Setting
        /// SignatureProvider lifts that restriction.
        /// </summary>
        private ISignatureProvider GetVerifier()
        {
            if (signer == null || signerFromDocument)
                throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(8281), 59909));

            return signer;
        }

        private byte[] GetSignature()
        {
            if (!HasSignature)
                throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(16359), 61328));

            return signature;
        }

        /// <summary>
        /// Throws only before anything has been built or parsed, since any load, Sign, ToXml or
        /// Save sets xDoc.
        /// </summary>
        private XDocument GetSerializeFile()
        {
            if (xDoc == null)
                throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(16274), 62570));

            return xDoc;
        }

        /// <summary>
        /// A StringWriter whose Encoding property returns a chosen encoding instead of UTF-16, so
        /// XmlWriter writes that encoding into the declaration.
        /// </summary>
        private sealed class EncodedStringWriter : StringWriter
        {
            readonly Encoding encoding;

            public EncodedStringWriter(StringBuilder a, Encoding c)
                : base(a)
            {
                encoding = c;
            }

            public override Encoding Encoding
            {
                get { return encoding; }
            }
        }

        /// <summary>
        /// Gives LicenseFileReader factory hooks that defer to the owning builder's events. Each
        /// create method returns whatever the handlers left in the event args.
        /// </summary>
        private sealed class BuilderFactory : LicenseFactory, ILicenseReaderFactory,
            ILicenseFactory, ISignatureProviderFactory, IRestrictionFactory
        {
            private XmlLicenseBuilder builder;

            public BuilderFactory(XmlLicenseBuilder a)
            {
                if (a == null)
                    throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(16165), 61162));

                this.builder = a;
            }

            /// <summary>
            /// The second argument is ignored; the lookup uses only the first name.
            /// </summary>
            public Restriction CreateRestriction(string a, string c)
            {
                return CreateRestriction(a);
            }

            public override Restriction CreateRestriction(string a)
            {
                CreateCustomRestrictionEventArgs e = new CreateCustomRestrictionEventArgs(a);
                this.builder.RaiseCreateCustomRestriction(e);

                // With no handler attached, this returns e.Restriction as the args constructor
                // left it.
                return e.Restriction;
            }

            public override ISignatureProvider CreateSignatureProvider(string a)
            {
                CreateCustomSignatureProviderEventArgs e = new CreateCustomSignatureProviderEventArgs(a);
                this.builder.RaiseCreateCustomSignatureProvider(e);

                // As with restrictions, an unhandled event returns e.SignatureProvider as the args
                // constructor set it.
                return e.SignatureProvider;
            }
        }
    }
}
