/*
 * Wraps an RSA key, either public only or public with private, and uses it to sign and verify data
 * through RsaSigner over a Sha256Digest. It also imports and exports the key as base64 DER, PEM or
 * a .NET RSA object, and carries the public key inside a licence through the serializable Read and
 * Write. All key state sits in one KeyMaterial held in the key field, with keySize beside it.
 * Every import path replaces the key, and all but CreateKeyPair also reset keySize from the new
 * key. The size-only constructors leave key null, so signing, verifying and exporting throw until
 * CreateKeyPair or an import runs.
 */
namespace Torsavex.Licensing
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Xml;
    using App.Licensing;

    public sealed class RSASignature : ISignatureProvider, ILicenseSerializable, ISignatureWriter, IRSAKeys, ISignatureKeyInfo
    {
        /// <summary>
        /// Bit length of the key. Imports set it from the key, while CreateKeyPair reads it as the
        /// requested size. It is never negative because both the setter and the int constructor
        /// refuse values below zero. Setting it after a key is loaded leaves the key unchanged.
        /// </summary>
        private int keySize;
        /// <summary>
        /// Null until a key is generated or imported. Callers test PublicKey and PrivateKey on it,
        /// not just the field.
        /// </summary>
        private KeyMaterial key;
        /// <summary>
        /// When true, Write puts the public key into licence output. When false, the binary form
        /// writes a zero length and the XML form writes nothing. The size constructors set it true;
        /// the RSA and KeyMaterial constructors leave it false unless it is passed in.
        /// </summary>
        private bool generateKeyInfo = false;

        #region Properties

        public bool HasKeySize => true;

        public int KeySize
        {
            get
            {
                return this.keySize;
            }
            set
            {
                // Zero is accepted; only negative values are refused.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.keySize = value;
            }
        }

        public bool GenerateKeyInfo
        {
            get { return this.generateKeyInfo; }
            set { this.generateKeyInfo = value; }
        }

        /// <summary>
        /// PublicKey is set by the private-key and public-key KeyMaterial constructors, so this is
        /// true for material built either way.
        /// </summary>
        public bool HasPublicKey => this.key?.PublicKey != null;

        public bool HasPrivateKey => this.key?.PrivateKey != null;

        /// <summary>
        /// Get returns the private key's DER when one is held, else the public
        /// SubjectPublicKeyInfo. Set accepts either form through SetKeyPair and turns any parse
        /// failure into a plain ArgumentException with no inner exception.
        /// </summary>
        public byte[] KeyPair
        {
            get
            {
                return this.GetKeyPair();
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                try
                {
                    this.SetKeyPair(value);
                }
                catch (Exception)
                {
                    throw new ArgumentException();
                }
            }
        }

        /// <summary>
        /// Get converts the held key, preferring the private one, and throws when none is loaded.
        /// Set goes through ImportRSA, which falls back to the public half when private parameters
        /// cannot be taken.
        /// </summary>
        public RSA RSA
        {
            get
            {
                return this.ToRSA();
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("RSA");
                }

                this.ImportRSA(value);
            }
        }
        #endregion
        #region Static Methods

        /// <summary>
        /// Starts from the parameterless constructor, so GenerateKeyInfo stays true after
        /// ImportKeys replaces key and size. A bad string throws InvalidOperationException.
        /// </summary>
        public static RSASignature FromKeys(string rsaKey)
        {
            var result = new RSASignature();
            result.ImportKeys(rsaKey);
            return result;
        }

        /// <summary>
        /// Builds public-only material from the modulus and exponent read out of the blob. The
        /// result cannot sign, and GenerateKeyInfo is false.
        /// </summary>
        public static RSASignature FromStrongNamePublicKey(byte[] publicKey)
        {
            if (publicKey == null)
            {
                throw new ArgumentNullException(nameof(publicKey));
            }

            var sn = new PublicKeyBlob(publicKey);
            var key = new RsaPublicKey(false, new BigNumber(1, sn.Modulus), new BigNumber(1, sn.Exponent));
            var accessor = new KeyMaterial(key);
            return new RSASignature(accessor);
        }

        /// <summary>
        /// The parsed blob is turned into a .NET RSA and passed to the RSA constructor. The private
        /// half is kept only when ImportRSA can take it.
        /// </summary>
        public static RSASignature CreateFromRawData(byte[] keyData, string password = null)
        {
            if (keyData == null)
            {
                throw new ArgumentNullException(nameof(keyData));
            }

            var store = RsaKeyBlob.FromCertificateBytes(keyData, password);
            return new RSASignature(store.CreateRsa());
        }

        #endregion
        #region Construction

        /// <summary>
        /// GenerateKeyInfo stays false, so Write omits the key. A null rsa throws
        /// ArgumentNullException from ImportRSA.
        /// </summary>
        public RSASignature(RSA rsa)
        {
            this.ImportRSA(rsa);
        }

        public RSASignature(RSA rsa, bool generateKeyInfo)
        {
            this.ImportRSA(rsa);
            this.GenerateKeyInfo = generateKeyInfo;
        }

        /// <summary>
        /// Holds only a size; no key exists until CreateKeyPair runs. GenerateKeyInfo is set true
        /// so that a generated key is written into licences.
        /// </summary>
        public RSASignature(int keySize)
        {
            if (keySize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(keySize));
            }

            this.keySize = keySize;
            this.GenerateKeyInfo = true;
        }

        /// <summary>
        /// Delegates with 1024, so the size constructor's rules apply: there is no key yet and
        /// GenerateKeyInfo is true.
        /// </summary>
        public RSASignature()
            : this(1024)
        {
        }

        /// <summary>
        /// Takes ready-made KeyMaterial and reads the size from its modulus.
        /// FromStrongNamePublicKey uses this path.
        /// </summary>
        internal RSASignature(KeyMaterial accessor)
        {
            if (accessor == null)
            {
                throw new ArgumentNullException(nameof(accessor));
            }

            this.key = accessor;
            this.keySize = accessor.GetKeySize();
        }

        #endregion

        #region Interface Implementation

        public string AlgorithmName => "RSA";

        /// <summary>
        /// Replaces any held key with a newly generated pair sized by keySize. keySize is not
        /// reread from the result, and GenerateKeyInfo is not touched.
        /// </summary>
        public void CreateKeyPair()
        {
            RsaKeyGenerator param = null;
            var gen = new RsaKeyPairGenerator();

            // Only keySize comes from instance state; the other arguments are fixed. A new
            // RandomSource is created on each call.
            param = new RsaKeyGenerator(BigNumber.ValueOf(3L), new RandomSource(), this.keySize, 25);
            gen.Init(param);
            this.key = new KeyMaterial(gen.GenerateKeyPair());
        }

        /// <summary>
        /// Signs all of data with the private key, and an empty array is signed like any other. A
        /// public-only key throws instead of returning.
        /// </summary>
        public byte[] SignData(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (this.key == null || this.key.PrivateKey == null)
            {
                throw new InvalidOperationException("A private key is required for signing.");
            }

            var sig = new RsaSigner(new Sha256Digest());
            sig.Init(true, this.key.PrivateKey);
            sig.BlockUpdate(data, 0, data.Length);
            return sig.GenerateSignature();
        }

        /// <summary>
        /// Mirrors SignData on the public half, so material built from a private key can verify its
        /// own signatures. The signer's result is returned as is.
        /// </summary>
        public bool VerifyData(byte[] data, byte[] signature)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (signature == null)
            {
                throw new ArgumentNullException("signature");
            }

            if (this.key == null || this.key.PublicKey == null)
            {
                throw new InvalidOperationException("A public key is required for verification.");
            }

            var sig = new RsaSigner(new Sha256Digest());
            sig.Init(false, this.key.PublicKey);
            sig.BlockUpdate(data, 0, data.Length);
            return sig.VerifySignature(signature);
        }

        /// <summary>
        /// Dispatches on the runtime type of stream. Anything that is neither an XmlReader nor a
        /// BinaryReader is ignored and leaves the key unchanged.
        /// </summary>
        void ILicenseSerializable.Read(object stream)
        {
            var xmlReader = stream as XmlReader;
            if (xmlReader != null)
            {
                this.ReadXmlProperty(xmlReader);
                return;
            }

            if (stream is BinaryReader)
            {
                this.ReadBinaryProperty((BinaryReader)stream);
            }
        }

        /// <summary>
        /// Reads the length-prefixed block that WriteBinaryProperty writes. A length of zero or
        /// less means no key was stored, and the current key is kept. The bytes are always parsed
        /// as a public key, matching the public-only export on the write side.
        /// </summary>
        private void ReadBinaryProperty(BinaryReader reader)
        {
            int len = reader.ReadInt32();
            if (len <= 0)
            {
                return;
            }

            byte[] kd = reader.ReadBytes(len);
            this.SetKeyPairFromPublicKey(kd);
        }

        /// <summary>
        /// Reads to the end of the reader and takes every element named kd. If several appear, the
        /// last one wins because each call replaces the key.
        /// </summary>
        private void ReadXmlProperty(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (reader.Name != "kd")
                {
                    continue;
                }

                // The content is base64 of the DER that WriteXmlProperty emits. Text that is not
                // base64 throws FormatException out of Read.
                byte[] kd = Convert.FromBase64String(reader.ReadElementContentAsString());
                this.SetKeyPairFromPublicKey(kd);
            }
        }

        /// <summary>
        /// Uses the same dispatch as Read; other stream types write nothing.
        /// </summary>
        void ILicenseSerializable.Write(object stream)
        {
            var xmlWriter = stream as XmlWriter;
            if (xmlWriter != null)
            {
                this.WriteXmlProperty(xmlWriter);
                return;
            }

            if (stream is BinaryWriter)
            {
                this.WriteBinaryProperty((BinaryWriter)stream);
            }
        }

        /// <summary>
        /// Writes an int length followed by the public key's DER, or a lone int zero, so the reader
        /// can always take the length first. With GenerateKeyInfo true and no key loaded,
        /// ExportKeysBytes throws InvalidOperationException.
        /// </summary>
        private void WriteBinaryProperty(BinaryWriter writer)
        {
            if (this.GenerateKeyInfo)
            {
                byte[] data = this.ExportKeysBytes(true);
                writer.Write(data.Length);
                writer.Write(data);
                return;
            }

            writer.Write(0);
        }

        /// <summary>
        /// Writes nothing when GenerateKeyInfo is false, with no placeholder. ReadXmlProperty then
        /// finds no kd element and keeps its existing key.
        /// </summary>
        private void WriteXmlProperty(XmlWriter writer)
        {
            if (this.GenerateKeyInfo)
            {
                byte[] data = this.ExportKeysBytes(true);
                writer.WriteElementString("kd", Convert.ToBase64String(data));
            }
        }
        /// <summary>
        ///     Writes a PEM file containing the key.
        /// </summary>
        public void WritePem(string path, bool publicKeyOnly)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Non-zero length path is required.");
            }

            // The StreamWriter creates or overwrites the file, and disposing it flushes the PEM
            // text once the private overload returns.
            using (var streamWriter = new StreamWriter(path))
            {
                this.WritePem(streamWriter, publicKeyOnly);
            }
        }

        /// <summary>
        /// The StreamWriter is disposed at the end, which also closes the stream passed in.
        /// </summary>
        public void WritePem(Stream stream, bool publicKeyOnly)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var writer = new StreamWriter(stream))
            {
                WritePem(writer, publicKeyOnly);
            }
        }

        /// <summary>
        /// Writes exactly one PEM object. Callers need a loaded key, and a private key unless
        /// publicKeyOnly is true.
        /// </summary>
        private void WritePem(TextWriter w, bool publicKeyOnly)
        {
            var tw = new PemWriter(w);
            if (publicKeyOnly)
            {
                tw.WriteObject(new PemKeyObject(this.key.PublicKey));
                return;
            }

            tw.WriteObject(new PemKeyObject(this.key.PrivateKey));
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Returns base64 of ExportKeysBytes; ImportKeys and FromKeys accept either output back.
        /// </summary>
        public string ExportKeys(bool publicKeyOnly)
        {
            return Convert.ToBase64String(this.ExportKeysBytes(publicKeyOnly));
        }

        /// <summary>
        /// Tries the decoded bytes as a private key first, then as a public key. Bad base64 and
        /// unparsable DER both surface as the same InvalidOperationException.
        /// </summary>
        public void ImportKeys(string rsaKey)
        {
            if (rsaKey == null)
            {
                throw new ArgumentNullException(nameof(rsaKey));
            }

            try
            {
                byte[] kd = Convert.FromBase64String(rsaKey);
                this.SetKeyPair(kd);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(
                    "Invalid key data format. The key must be in base64 string representation.");
            }
        }

        /// <summary>
        /// Takes the full pair when RsaConverter can get it. A CryptographicException sends the
        /// code to the public key alone. keySize comes from rsa.KeySize, not from the modulus.
        /// </summary>
        public void ImportRSA(RSA rsa)
        {
            if (rsa == null)
            {
                throw new ArgumentNullException(nameof(rsa) );
            }

            try
            {
                this.key = new KeyMaterial(RsaConverter.GetRsaKeyPair(rsa));
            }
            catch (CryptographicException)
            {
                this.key = new KeyMaterial(RsaConverter.GetRsaPublicKey(rsa));
            }

            this.keySize = rsa.KeySize;
        }

        /// <summary>
        /// Prefers the private key so the result can sign. With no key held, AssertAsymmetricKeys
        /// throws InvalidOperationException.
        /// </summary>
        public RSA ToRSA()
        {
            this.AssertAsymmetricKeys();

            return this.key.PrivateKey != null
                ? RsaConverter.ToRSA(this.key.PrivateKey)
                : RsaConverter.ToRSA(this.key.PublicKey);
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Follows the same path as CreateFromRawData but reads from a file. The password is passed
        /// through and may be null.
        /// </summary>
        public static RSASignature CreateFromKeyFile(string keyFile, string password = null)
        {
            if (keyFile == null)
            {
                throw new ArgumentNullException("keyFile");
            }
            {
                var accessor = RsaKeyBlob.FromCertificateFile(keyFile, password).CreateRsa();

                return new RSASignature(accessor);
            }
        }

        /// <summary>
        /// Returns null rather than throwing when RsaKeyBlob.Open finds nothing for the container
        /// name.
        /// </summary>
        public static RSASignature CreateFromKeyContainer(string container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            var store = RsaKeyBlob.Open(container, null, null);
            return store == null ? null : new RSASignature(store.CreateRsa());
        }

        /// <summary>
        /// The private-key parse runs first because public-key bytes fail its nine-element check.
        /// Any exception sends kd on to the public-key parser, and a failure there propagates to
        /// the caller.
        /// </summary>
        private void SetKeyPair(byte[] kd)
        {
            try
            {
                this.SetKeyPairFromPrivateKey(kd);
            }
            catch (Exception)
            {
                this.SetKeyPairFromPublicKey(kd);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if kd decodes to another key kind. key and keySize
        /// change only after it succeeds.
        /// </summary>
        private void SetKeyPairFromPublicKey(byte[] kd)
        {
            var pub = (RsaPublicKey)AsnObject.CreateKey(kd);
            this.key = new KeyMaterial(pub);
            this.keySize = this.key.GetKeySize();
        }

        /// <summary>
        /// Expects one DER sequence of nine elements, the field count of a PKCS#1 RSA private key
        /// (a version and eight integers). It rebuilds both halves from that sequence, taking the
        /// public key from the modulus and public exponent.
        /// </summary>
        private void SetKeyPairFromPrivateKey(byte[] kd)
        {
            var seq = (AsnSequence)AsnParser.FromByteArray(kd);
            if (seq.Count != 9)
            {
                throw new InvalidOperationException("Invalid key data.");
            }

            var structure = new RsaPrivateKeyStructure(seq);
            var privateKey = new RsaPrivateKey(
                structure.Modulus,
                structure.PublicExponent,
                structure.PrivateExponent,
                structure.Prime1,
                structure.Prime2,
                structure.Exponent1,
                structure.Exponent2,
                structure.Coefficient);
            var publicKey = new RsaPublicKey(false, structure.Modulus, structure.PublicExponent);

            this.key = new KeyMaterial(new RsaKeyPairBlob(publicKey, privateKey));
            this.keySize = this.key.GetKeySize();
        }

        /// <summary>
        /// Checks only the public half, so it passes for public-only material. Callers that need
        /// the private key check it themselves.
        /// </summary>
        private void AssertAsymmetricKeys()
        {
            if (this.key == null || this.key.PublicKey == null)
            {
                throw new InvalidOperationException("There is no asymmetric key pair to export.");
            }
        }

        /// <summary>
        /// The public form is DER SubjectPublicKeyInfo. The private form is the inner private-key
        /// bytes of PrivateKeyInfo, which SetKeyPairFromPrivateKey's nine-element parse reads back.
        /// </summary>
        private byte[] ExportKeysBytes(bool publicKeyOnly)
        {
            this.AssertAsymmetricKeys();
            if (publicKeyOnly)
            {
                return PublicKeyInfoEncoder.CreateSubjectPublicKeyInfo(this.key.PublicKey).GetDerEncoded();
            }

            if (this.key.PrivateKey == null)
            {
                throw new InvalidOperationException("A private key is required for writing.");
            }

            return PrivateKeyInfoDecoder.CreatePrivateKeyInfo(this.key.PrivateKey).PrivateKeyData.GetEncoded();
        }
        /// <summary>
        /// Uses the same two encodings as ExportKeysBytes, but chooses by what is held rather than
        /// by a flag. The KeyPair getter therefore yields the fullest key, and the setter reads it
        /// back.
        /// </summary>
        private byte[] GetKeyPair()
        {
            this.AssertAsymmetricKeys();
            if (this.key.PrivateKey == null)
            {
                return PublicKeyInfoEncoder.CreateSubjectPublicKeyInfo(this.key.PublicKey).GetDerEncoded();
            }

            return PrivateKeyInfoDecoder.CreatePrivateKeyInfo(this.key.PrivateKey).PrivateKeyData.GetEncoded();
        }
        #endregion
        #region KeyAccessor

        /// <summary>
        /// Holds the public half and, when known, the private half. PrivateKey is null for
        /// public-only material.
        /// </summary>
        internal sealed class KeyMaterial
        {
            public RsaPublicKey PublicKey;
            public RsaPrivateKey PrivateKey;

            /// <summary>
            /// Both halves are cast directly, so a pair of other key types throws
            /// InvalidCastException.
            /// </summary>
            public KeyMaterial(RsaKeyPairBlob pair)
            {
                this.PublicKey = (RsaPublicKey)pair.Public;
                this.PrivateKey = (RsaPrivateKey)pair.Private;
            }

            /// <summary>
            /// Derives the public half from the private key's modulus and public exponent, so
            /// verification and export work when only a private key was given.
            /// </summary>
            public KeyMaterial(RsaPrivateKey accessor)
            {
                this.PublicKey = new RsaPublicKey(false, accessor.Modulus, accessor.PublicExponent);
                this.PrivateKey = accessor;
            }

            public KeyMaterial(RsaPublicKey publicKey)
            {
                this.PublicKey = publicKey;
            }

            /// <summary>
            /// Returns the bit length of the modulus, from the private key when present; a 2048-bit
            /// modulus gives 2048. With neither half set, cr stays null.
            /// </summary>
            public int GetKeySize()
            {
                BigNumber cr = null;

                if (this.PrivateKey != null)
                {
                    cr = this.PrivateKey.Modulus;
                }
                else if (this.PublicKey != null)
                {
                    cr = this.PublicKey.Modulus;
                }

                return cr.BitLength;
            }
        }

        #endregion
    }


}
