/*
 * Loads an RSA private key from a CryptoAPI private-key blob and turns it into a usable RSA
 * object. The key can come from a machine-level key container, from a password-protected
 * certificate file or byte array, or from a raw blob file or byte array. Each source is reduced to
 * blob bytes, and ParseBlob splits them into the key components held in the fields. CreateRsa then
 * rebuilds an RSA instance from those components, so ParseBlob must have filled them first.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace App.Licensing
{
    internal sealed class RsaKeyBlob
    {
        private const byte PrivateKeyBlobType = 7;
        private const byte BlobVersion = 2;
        private const uint SignatureAlgorithmId = 0x2400;
        private const uint Rsa2Magic = 0x32415352;

        private byte[] exponent;
        private byte[] modulus;
        private byte[] prime1;
        private byte[] prime2;
        private byte[] exponent1;
        private byte[] exponent2;
        private byte[] coefficient;
        private byte[] privateExponent;

        public static RsaKeyBlob Open(string containerName, string certificatePath, string password)
        {
            try
            {
                // A null or empty container name selects the certificate path instead. A null or
                // empty path then makes the whole call return null.
                if (string.IsNullOrEmpty(containerName))
                {
                    return FromCertificateFile(certificatePath, password);
                }
                return FromContainer(containerName);
            }
            catch (Exception ex)
            {
                // Every failure from either source, including a null result's absence of key
                // material later, is rethrown here as one InvalidOperationException with the cause
                // kept as inner exception.
                throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(12059), 57590), ex);
            }
        }

        public static RsaKeyBlob FromCertificateFile(string path, string password)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // A null password means the file is not a certificate but a raw CSP blob, read
            // directly by the path constructor.
            if (password != null)
            {
                X509Certificate2 certificate = new X509Certificate2();
                // Exportable is required, or ExportCspBlob(true) below would refuse to export the
                // private key.
                certificate.Import(path, password, X509KeyStorageFlags.Exportable);
                RSACryptoServiceProvider rsa = certificate.PrivateKey as RSACryptoServiceProvider;
                // A certificate without a private key, or whose key is not held by a
                // CryptoServiceProvider, ends up null here.
                if (rsa == null)
                {
                    throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(11960), 58957), StringDecryptor.Decrypt(ResourceStrings.GetString(11895), 61834));
                }
                return new RsaKeyBlob(rsa.ExportCspBlob(true));
            }
            return new RsaKeyBlob(path);
        }

        public static RsaKeyBlob FromCertificateBytes(byte[] data, string password)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            // Same rule as the file overload: only a non-null password triggers certificate
            // import, otherwise the bytes are parsed as a blob.
            if (password != null)
            {
                X509Certificate2 certificate = new X509Certificate2();
                certificate.Import(data, password, X509KeyStorageFlags.Exportable);
                RSACryptoServiceProvider rsa = certificate.PrivateKey as RSACryptoServiceProvider;
                if (rsa == null)
                {
                    throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(11868), 58434), StringDecryptor.Decrypt(ResourceStrings.GetString(11803), 62357));
                }
                return new RsaKeyBlob(rsa.ExportCspBlob(true));
            }
            return new RsaKeyBlob(data);
        }

        public static RsaKeyBlob FromContainer(string containerName)
        {
            if (containerName == null)
            {
                return null;
            }
            return new RsaKeyBlob(CreateContainerProvider(containerName).ExportCspBlob(true));
        }

        private static RSACryptoServiceProvider CreateContainerProvider(string containerName)
        {
            // UseMachineKeyStore reads the container from the machine store rather than the
            // current user's profile.
            CspParameters parameters = new CspParameters(1)
            {
                Flags = CspProviderFlags.UseMachineKeyStore,
                KeyContainerName = containerName,
                KeyNumber = 2
            };
            return new RSACryptoServiceProvider(parameters);
        }

        public RsaKeyBlob()
        {
        }

        public RsaKeyBlob(byte[] blob)
        {
            ParseBlob(new BinaryReader(new MemoryStream(blob)));
        }

        public RsaKeyBlob(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                ParseBlob(new BinaryReader(stream));
            }
        }

        public void ParseBlob(BinaryReader reader)
        {
            try
            {
                // The header is checked in file order, and any mismatch throws before the key
                // fields are touched.
                byte blobType = reader.ReadByte();
                if (blobType != PrivateKeyBlobType)
                {
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(11744), 57850));
                }

                byte version = reader.ReadByte();
                if (version != BlobVersion)
                {
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(11656), 59117));
                }

                // This two-byte header field is skipped without being checked.
                reader.ReadUInt16();

                uint algorithmId = reader.ReadUInt32();
                if (algorithmId != SignatureAlgorithmId)
                {
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(11642), 60278));
                }

                uint magic = reader.ReadUInt32();
                if (magic != Rsa2Magic)
                {
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(11607), 58052));
                }

                // The key size in bits sets the length of every field that follows.
                uint bitLength = reader.ReadUInt32();
                exponent = UtilityHelpers.ReadReversedBytes(reader, 4);

                // Example: a 2048-bit key gives fullLength 256 and halfLength 128, so after the
                // 4-byte exponent the reader consumes 256 + 5 × 128 + 256 = 1152 bytes.
                int fullLength = (int)(bitLength / 8u);
                int halfLength = (int)(bitLength / 16u);

                // The read order must match the blob layout exactly: modulus, the two primes, the
                // two CRT exponents, the coefficient, then the private exponent.
                modulus = UtilityHelpers.ReadReversedBytes(reader, fullLength);
                prime1 = UtilityHelpers.ReadReversedBytes(reader, halfLength);
                prime2 = UtilityHelpers.ReadReversedBytes(reader, halfLength);
                exponent1 = UtilityHelpers.ReadReversedBytes(reader, halfLength);
                exponent2 = UtilityHelpers.ReadReversedBytes(reader, halfLength);
                coefficient = UtilityHelpers.ReadReversedBytes(reader, halfLength);
                privateExponent = UtilityHelpers.ReadReversedBytes(reader, fullLength);
            }
            catch (IOException ex)
            {
                throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(11550), 60254), ex);
            }
        }

        /// <summary>
        /// CSP blobs store integers little-endian while RSAParameters expects big-endian values, so
        /// the fields must already be in that order.
        /// </summary>
        public RSA CreateRsa()
        {
            RSAParameters parameters = new RSAParameters
            {
                Modulus = modulus,
                Exponent = exponent,
                P = prime1,
                Q = prime2,
                DP = exponent1,
                DQ = exponent2,
                InverseQ = coefficient,
                D = privateExponent
            };

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            try
            {
                rsa.ImportParameters(parameters);
                return rsa;
            }
            catch
            {
                // The half-built provider is disposed only on failure. On success the caller owns
                // the returned instance.
                rsa.Dispose();
                throw;
            }
        }
    }
}
