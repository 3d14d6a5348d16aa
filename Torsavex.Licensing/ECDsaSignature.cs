/*
 * Wraps ECDSA key handling and license signing behind one object. Keys are held as Base32 strings,
 * while a LicenseSigner built from a key descriptor does the actual signing, verifying, key
 * generation and key-pair serialization. Instances come either from a constructor that picks a key
 * size or from FromKeys, which derives the descriptor from the supplied keys. Reading a public key
 * through ILicenseSerializable rebuilds that signer, so its key size follows the loaded key. Keys
 * can leave the object as a Base64 key pair, as XML or binary license data, or as PEM. A separate
 * LicenseVerifier checks a signature from a Base32 public key alone.
 */
using App.Licensing;
using System;
using System.IO;
using System.Xml;

namespace Torsavex.Licensing
{
    public sealed class ECDsaSignature : ISignatureProvider, ILicenseSerializable, ISignatureWriter, ISignatureKeyInfo
    {
        /// <summary>
        /// Either key may be omitted, but not both, and an empty public key counts as absent. When
        /// both are given, their descriptors must report the same key size, and the private key's
        /// descriptor is the one the signer is built from. Both strings are stored exactly as
        /// passed.
        /// </summary>
        public static ECDsaSignature FromKeys(string publicKey, string privateKey = null)
        {
            bool noPublicKey = string.IsNullOrEmpty(publicKey);
            if (noPublicKey && privateKey == null)
            {
                throw new ArgumentException("Neither public nor private key provided.");
            }
            bool noPrivateKey = string.IsNullOrEmpty(privateKey);
            // Catches a null public key paired with an empty private key, which the previous check
            // lets through.
            if (noPublicKey && noPrivateKey)
            {
                throw new ArgumentException("Neither public nor private key provided.");
            }
            Base32Encoding base32Encoding = new Base32Encoding();
            KeyDescriptorBase publicDescriptor = null;
            if (!noPublicKey)
            {
                publicDescriptor = EcdsaProviderFactory.CreateFromKeyBytes(base32Encoding.Decode(publicKey));
            }
            KeyDescriptorBase privateDescriptor = null;
            if (!noPrivateKey)
            {
                privateDescriptor = EcdsaProviderFactory.CreateFromPublicKey(base32Encoding.Decode(privateKey));
            }
            if (privateDescriptor != null && publicDescriptor != null && privateDescriptor.KeySize != publicDescriptor.KeySize)
            {
                throw new ArgumentException("");
            }
            return new ECDsaSignature((privateDescriptor == null) ? publicDescriptor : privateDescriptor)
            {
                PublicKey = publicKey,
                PrivateKey = privateKey
            };
        }

        /// <summary>
        /// Base32 text; null and empty both count as absent for HasPublicKey and the Ensure guards.
        /// </summary>
        private string publicKey;

        private string privateKey;

        /// <summary>
        /// Replaced whenever a public key is loaded through LoadPublicKey, so KeySize and PEM
        /// output follow the most recently loaded key.
        /// </summary>
        private LicenseSigner signer;

        /// <summary>
        /// Controls whether the public key is emitted during serialization; every constructor turns
        /// it on.
        /// </summary>
        private bool generateKeyInfo;

        public ECDsaKeySize KeySize
        {
            get
            {
                return signer.Settings.KeySize;
            }
        }

        public string PublicKey
        {
            get
            {
                return publicKey;
            }
            internal set
            {
                publicKey = value;
            }
        }

        public string PrivateKey
        {
            get
            {
                return privateKey;
            }
            internal set
            {
                privateKey = value;
            }
        }

        public bool GenerateKeyInfo
        {
            get
            {
                return generateKeyInfo;
            }
            set
            {
                generateKeyInfo = value;
            }
        }

        public bool HasKeySize
        {
            get
            {
                if (signer != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Maps the enum to a bit count, e.g. KeySize384bit gives 384. A result of 0 means there is
        /// no signer, and -1 means an enum value not listed here.
        /// </summary>
        int ISignatureKeyInfo.KeySize
        {
            get
            {
                if (signer == null)
                {
                    return 0;
                }
                switch (signer.Settings.KeySize)
                {
                    case ECDsaKeySize.KeySize112bit:
                        return 112;
                    case ECDsaKeySize.KeySize192bit:
                        return 192;
                    case ECDsaKeySize.KeySize256bit:
                        return 256;
                    case ECDsaKeySize.KeySize384bit:
                        return 384;
                    case ECDsaKeySize.KeySize521bit:
                        return 521;
                    default:
                        return -1;
                }
            }
        }

        public bool HasPublicKey
        {
            get
            {
                return !string.IsNullOrEmpty(PublicKey);
            }
        }

        public bool HasPrivateKey
        {
            get
            {
                return !string.IsNullOrEmpty(PrivateKey);
            }
        }

        internal LicenseSigner Engine
        {
            get
            {
                return signer;
            }
        }

        /// <summary>
        /// With no argument, the 112-bit key size is used.
        /// </summary>
        public ECDsaSignature()
            : this(ECDsaKeySize.KeySize112bit)
        {

        }

        public ECDsaSignature(ECDsaKeySize keySize)
        {
            signer = new LicenseSigner(EcdsaProviderFactory.CreateForKeySize(keySize));
            GenerateKeyInfo = true;
        }

        private ECDsaSignature(KeyDescriptorBase descriptor)
        {
            signer = new LicenseSigner(descriptor);
            GenerateKeyInfo = true;
        }

        /// <summary>
        /// The public key is required even when the private key is exported as well. The pair is
        /// serialized by the signer and Base64-encoded, which is exactly the format ImportKeys
        /// accepts.
        /// </summary>
        public string ExportKeys(bool publicKeyOnly)
        {
            LicenseKeyPair keyPair = default(LicenseKeyPair);
            EnsurePublicKey();
            keyPair.PublicKey = PublicKey;
            if (!publicKeyOnly)
            {
                EnsurePrivateKey();
                keyPair.PrivateKey = PrivateKey;
            }
            return Convert.ToBase64String(signer.SerializeLicense(keyPair));
        }

        /// <summary>
        /// The signer is kept as it is, so the imported keys are expected to match its current key
        /// size.
        /// </summary>
        public void ImportKeys(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // Both keys are assigned only after decoding and deserializing succeed, so a bad
            // string leaves the current keys unchanged. Any failure surfaces as an
            // InvalidOperationException, and the original exception is not attached.
            try
            {
                byte[] array = Convert.FromBase64String(key);
                LicenseKeyPair keyPair = signer.DeserializeLicense(array);
                PrivateKey = keyPair.PrivateKey;
                PublicKey = keyPair.PublicKey;
                return;
            }
            catch (Exception)
            {
                throw new InvalidOperationException("There was an error loading the provider to check key correctness.");
            }
        }

        public string AlgorithmName
        {
            get
            {
                return "ECDSA";
            }
        }

        /// <summary>
        /// Generates a fresh pair from the current signer settings and replaces both stored keys.
        /// </summary>
        public void CreateKeyPair()
        {
            LicenseKeyPair keyPair = signer.CreateLicense();
            PublicKey = keyPair.PublicKey;
            PrivateKey = keyPair.PrivateKey;
        }

        public byte[] SignData(byte[] data)
        {
            string privateKey = PrivateKey;
            if (string.IsNullOrEmpty(privateKey))
            {
                throw new InvalidOperationException("Missing private key.");
            }
            return signer.Sign(privateKey, data);
        }

        /// <summary>
        /// A missing public key throws rather than returning false.
        /// </summary>
        public bool VerifyData(byte[] data, byte[] signature)
        {
            string publicKey = PublicKey;
            if (string.IsNullOrEmpty(publicKey))
            {
                throw new InvalidOperationException("Missing public key.");
            }
            return signer.Verify(publicKey, data, signature);
        }

        /// <summary>
        /// Reader types other than XmlReader and BinaryReader are ignored. In binary form a single
        /// string holds the public key. An empty string, as written when GenerateKeyInfo is off,
        /// leaves the object unchanged.
        /// </summary>
        void ILicenseSerializable.Read(object reader)
        {
            if (reader is XmlReader)
            {
                ReadXml((XmlReader)reader);
                return;
            }
            if (!(reader is BinaryReader))
            {
                return;
            }
            BinaryReader binaryReader = (BinaryReader)reader;
            string text = binaryReader.ReadString();
            if (text.Length > 0)
            {
                LoadPublicKey(text);
            }
        }

        /// <summary>
        /// Scans every remaining element. For PublicKey or PrivateKey it steps onto the content and
        /// reads it as a string. A PublicKey element reloads the signer through LoadPublicKey,
        /// while a PrivateKey element is only stored. If an element appears more than once, the
        /// last one wins.
        /// </summary>
        private void ReadXml(XmlReader reader)
        {
            string text = null;
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (reader.Name == "PublicKey")
                {
                    if (reader.Read())
                    {
                        text = reader.ReadContentAsString();
                        LoadPublicKey(text);
                    }
                }
                else if (reader.Name == "PrivateKey")
                {
                    if (reader.Read())
                    {
                        PrivateKey = reader.ReadContentAsString();
                    }
                }
            }
        }

        /// <summary>
        /// Writer types other than XmlWriter and BinaryWriter produce nothing.
        /// </summary>
        void ILicenseSerializable.Write(object writer)
        {
            if (writer is XmlWriter)
            {
                WriteXml((XmlWriter)writer);
                return;
            }
            if (!(writer is BinaryWriter))
            {
                return;
            }
            BinaryWriter binaryWriter = (BinaryWriter)writer;
            // A null key is written as an empty string, so the binary Read sees length 0 and skips
            // loading.
            string text = PublicKey;
            if (text == null)
            {
                text = string.Empty;
            }
            if (GenerateKeyInfo)
            {
                binaryWriter.Write(text);
            }
            else
            {
                binaryWriter.Write(string.Empty);
            }
        }

        /// <summary>
        /// Only the public key is ever written as XML, and the private key never is.
        /// </summary>
        private void WriteXml(XmlWriter writer)
        {
            if (!GenerateKeyInfo)
            {
                return;
            }
            string publicKey = PublicKey;
            // A key containing whitespace produces no element at all.
            if (!UtilityHelpers.ContainsWhitespace(publicKey))
            {
                writer.WriteElementString("PublicKey", publicKey);
            }
        }

        /// <summary>
        /// Disposing the StreamWriter also closes the file.
        /// </summary>
        public void WritePem(string path, bool publicKeyOnly)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            using StreamWriter streamWriter = new StreamWriter(path);
            WritePemCore(streamWriter, publicKeyOnly);
        }

        /// <summary>
        /// Disposing the StreamWriter at the end also closes the caller's stream, so it cannot be
        /// reused afterwards.
        /// </summary>
        public void WritePem(Stream stream, bool publicKeyOnly)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            using StreamWriter streamWriter = new StreamWriter(stream);
            WritePemCore(streamWriter, publicKeyOnly);
        }

        /// <summary>
        /// Public output decodes the Base32 public key into a point on the signer's curve. Private
        /// output treats the decoded private key bytes as a big number. Both attach the signer's
        /// domain parameters, so the keys must belong to the curve the signer was built for.
        /// </summary>
        private void WritePemCore(TextWriter writer, bool publicKeyOnly)
        {
            PemWriter pemWriter = new PemWriter(writer);
            if (publicKeyOnly)
            {
                EnsurePublicKey();
                KeyDescriptorBase descriptor = Engine.Settings;
                Base32Encoding base32Encoding = new Base32Encoding();
                EcPublicKeyParameters publicParameters = new EcPublicKeyParameters(descriptor.Curve.DecodePoint(base32Encoding.Decode(PublicKey)), descriptor.DomainParameters);
                pemWriter.WriteObject(new PemKeyObject(publicParameters));
            }
            else
            {
                EnsurePrivateKey();
                Base32Encoding base32Encoding = new Base32Encoding();
                KeyDescriptorBase descriptor = Engine.Settings;
                EcPrivateKeyParameters privateParameters = new EcPrivateKeyParameters(new BigNumber(base32Encoding.Decode(PrivateKey)), descriptor.DomainParameters);
                pemWriter.WriteObject(new PemKeyObject(privateParameters));
            }
        }

        /// <summary>
        /// Builds a new signer from the key bytes so that the key size follows the key. The stored
        /// private key is left as it was.
        /// </summary>
        private void LoadPublicKey(string key)
        {
            Base32Encoding base32Encoding = new Base32Encoding();
            signer = new LicenseSigner(EcdsaProviderFactory.CreateFromKeyBytes(base32Encoding.Decode(key)));
            PublicKey = key;
        }

        /// <summary>
        /// Shared guard used by export and PEM output; empty strings count as missing.
        /// </summary>
        private void EnsurePublicKey()
        {
            if (string.IsNullOrEmpty(PublicKey))
            {
                throw new InvalidOperationException("Missing public key.");
            }
        }

        private void EnsurePrivateKey()
        {
            if (string.IsNullOrEmpty(PrivateKey))
            {
                throw new InvalidOperationException("Missing private key.");
            }
        }
    }
}

namespace App.Licensing
{
    /// <summary>
    /// Verifies using only a Base32 public key. The same decoded key bytes supply both the curve
    /// descriptor and the public point. The message is then digested, and the digest is checked
    /// against the descriptor's SignatureR and the signature bytes, each taken as a big number.
    /// </summary>
    internal sealed class LicenseVerifier
    {
        public bool Verify(string publicKey, byte[] message, byte[] signature)
        {
            Torsavex.Licensing.Base32Encoding base32Encoding = new Torsavex.Licensing.Base32Encoding();
            byte[] keyBytes = base32Encoding.Decode(publicKey);
            KeyDescriptorBase descriptor = EcdsaProviderFactory.CreateFromKeyBytes(keyBytes);
            EcPublicKeyParameters publicParameters = new EcPublicKeyParameters(descriptor.Curve.DecodePoint(keyBytes), descriptor.DomainParameters);
            SignatureVerifier verifier = new SignatureVerifier();
            verifier.Init(false, publicParameters);
            Sha256Digest digest = new Sha256Digest();
            digest.BlockUpdate(message, 0, message.Length);
            byte[] hash = new byte[20];
            digest.DoFinal(hash, 0);
            return verifier.VerifySignature(hash, new BigNumber(base32Encoding.Decode(descriptor.SignatureR)), new BigNumber(signature));
        }
    }
}
