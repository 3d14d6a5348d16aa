/*
 * Creates EC key pairs for licenses, stores them as a compact binary blob, and signs and verifies
 * data against the curve held in the current key descriptor. Keys cross every public boundary as
 * Base32 text and are decoded to raw bytes only inside each method. DeserializeLicense replaces
 * the descriptor with one built for the stored key size, so later Sign and Verify calls on the
 * same instance use that curve, seed and stored r value. FixedByteRandom feeds the signer preset
 * bytes in place of real randomness.
 */
using System;
using System.IO;
using Torsavex.Licensing;

namespace App.Licensing
{
	/// <summary>
	/// Creates, serializes, signs and verifies license keys.
	/// </summary>
	internal sealed class LicenseSigner
	{
		/// <summary>
		/// Used only by CreateLicense, so fresh key pairs come from this source while signatures
		/// draw their randomness from the descriptor's Seed.
		/// </summary>
		private RandomSource random;
		/// <summary>
		/// Set by the constructor and replaced by DeserializeLicense; Sign, Verify and
		/// CreateLicense all read curve data from it.
		/// </summary>
		private KeyDescriptorBase keyStructure;

		/// <summary>
		/// Gets the license key structure.
		/// </summary>
		public KeyDescriptorBase Settings
		{
			get { return keyStructure; }
		}

		/// <summary>
		/// Creates a new instance of <see cref="LicenseSigner"/>.
		/// </summary>
		/// <param name="keyStructure"></param>
		public LicenseSigner(KeyDescriptorBase keyStructure)
		{
			this.random = new RandomSource();
			this.keyStructure = keyStructure;
		}

		/// <summary>
		/// Writes the generated license keys to binary data.
		/// </summary>
		/// <param name="generatedLicense">The license</param>
		/// <returns>The binary data of the license.</returns>
		public byte[] SerializeLicense(LicenseKeyPair generatedLicense)
		{
			Base32Encoding encoding;
			byte[] privateKey;
			byte[] publicKey;
			using (MemoryStream result = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(result))
			{
				// The Int16 key size comes first because DeserializeLicense reads it back to pick
				// the curve before touching any key bytes.
				writer.Write((short)keyStructure.KeySize);

				encoding = new Base32Encoding();
				// The decoded PublicKey is always written as the first block, as an Int32 length
				// followed by the raw bytes.
				privateKey = encoding.Decode(generatedLicense.PublicKey);

				writer.Write(privateKey.Length);
				writer.Write(privateKey);

				// The second block is written only when PrivateKey is non-empty, so a public-only
				// license is shorter.
				if (!string.IsNullOrEmpty(generatedLicense.PrivateKey))
				{
					publicKey = encoding.Decode(generatedLicense.PrivateKey);
					writer.Write(publicKey.Length);
					writer.Write(publicKey);
				}

				return result.ToArray();
			}
		}

		/// <summary>
		/// Reads and initializes a <see cref="LicenseKeyPair"/>.
		/// </summary>
		/// <param name="serializedData">The data to initialize license.</param>
		/// <returns>The license initialized from binary data.</returns>
		public LicenseKeyPair DeserializeLicense(byte[] serializedData)
		{
			int privateKeyLength;
			int publicKeyLength;
			byte[] privateKey;
			byte[] publicKey;
			LicenseKeyPair result = default(LicenseKeyPair);

			using (MemoryStream ms = new MemoryStream(serializedData))
			using (BinaryReader reader = new BinaryReader(ms))
			{
				// Reads the same two bytes that SerializeLicense wrote for the key size.
				ECDsaKeySize keySize = (ECDsaKeySize)reader.ReadInt16();

				// Replaces the instance's descriptor, so deserializing changes how this signer
				// behaves afterwards.
				keyStructure = EcdsaProviderFactory.CreateForKeySize(keySize);

				// With only the two size bytes present, for example a 2-byte array, Position
				// equals Length, and the result keeps default null keys.
				if (ms.Position < serializedData.Length)
				{
					privateKeyLength = reader.ReadInt32();
					privateKey = new byte[privateKeyLength];
					Base32Encoding encoding = new Base32Encoding();

					reader.Read(privateKey, 0, privateKeyLength);

					// The first block is re-encoded as Base32 into PublicKey, which mirrors the
					// order used by SerializeLicense.
					result.PublicKey = encoding.Encode(privateKey);

					publicKeyLength = reader.ReadInt32();
					publicKey = new byte[publicKeyLength];
					reader.Read(publicKey, 0, publicKeyLength);

					result.PrivateKey = encoding.Encode(publicKey);
				}
			}

			return result;
		}

		/// <summary>
		/// Generates a new license key pair.
		/// </summary>
		/// <returns>A new generated license key.</returns>
		public LicenseKeyPair CreateLicense()
		{
			EcKeyPairGenerator rawKeyGen = new EcKeyPairGenerator();
			EcKeyGenerationParameters param = new EcKeyGenerationParameters(keyStructure.DomainParameters, random);
			rawKeyGen.Init(param);
			// The generated pair holds EC parameter objects, which the casts below rely on.
			RsaKeyPairBlob keyPair = rawKeyGen.GenerateKeyPair();
			LicenseKeyPair resultLicense;
			resultLicense = default(LicenseKeyPair);
			Base32Encoding encoding = new Base32Encoding();

			EcPrivateKeyParameters priv = (EcPrivateKeyParameters)keyPair.Private;

			// The private scalar D is stored as its big-integer bytes so Sign can rebuild it with
			// new BigNumber from the decoded text.
			resultLicense.PrivateKey = encoding.Encode(priv.D.ToByteArray());

			EcPublicKeyParameters pub = (EcPublicKeyParameters)keyPair.Public;

			// Q.GetEncoded gives the point bytes that Verify passes to Curve.DecodePoint.
			resultLicense.PublicKey = encoding.Encode(pub.Q.GetEncoded());

			return resultLicense;
		}

		/// <summary>
		/// Signs the given data with the provided private key.
		/// </summary>
		/// <param name="documentKey">The encoded private key.</param>
		/// <param name="licenseKey">The data to sign.</param>
		/// <returns>The second part of the signature.</returns>
		public byte[] Sign(string documentKey, byte[] licenseKey)
		{
			if (documentKey == null)
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(22860), 60955));

			if (documentKey.Length == 0)
				throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(22860), 60955));

			Base32Encoding encoding = new Base32Encoding();
			EcPrivateKeyParameters privKey = new EcPrivateKeyParameters(new BigNumber(encoding.Decode(documentKey)), keyStructure.DomainParameters);

			// The signer's randomness comes from the descriptor's fixed Seed bytes, so the r part
			// of the signature depends only on those bytes and the curve.
			RandomSource secureRandom = FixedByteRandom.FromChunks(keyStructure.Seed);

			ParametersWithRandom param = new ParametersWithRandom(privKey, secureRandom);

			SignatureVerifier signer = new SignatureVerifier();
			signer.Init(true, param);

			Sha256Digest hash = new Sha256Digest();
			hash.BlockUpdate(licenseKey, 0, licenseKey.Length);
			byte[] encoded = new byte[20];
			hash.DoFinal(encoded, 0);

			BigNumber[] signature = signer.GenerateSignature(encoded);

			// The r value must match the stored SignatureR, or the call throws; when it matches,
			// only s needs to travel with the license.
			if (encoding.Encode(signature[0].ToByteArray()) != keyStructure.SignatureR)
				throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(22831), 60660));

			// Only s is returned; Verify supplies r from SignatureR.
			return signature[1].ToByteArray();
		}

		/// <summary>
		/// Verifies the signature of the document.
		/// </summary>
		/// <param name="publicKey">The public key.</param>
		/// <param name="originalData">The original data that was signed.</param>
		/// <param name="certificateSignature">The certificate signature.</param>
		/// <returns>
		/// A <see cref="bool"/> value that represents whether document license signature is valid or not.
		/// </returns>
		public bool Verify(string publicKey, byte[] originalData, byte[] certificateSignature)
		{
			if (publicKey == null)
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(22811), 62916));

			if (publicKey.Length == 0)
				throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(22811), 62916));

			if (originalData == null)
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(22783), 58806));

			if (certificateSignature == null)
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(22768), 63611));

			Base32Encoding encoding = new Base32Encoding();

			// The public key text is decoded back into a curve point on the descriptor's curve,
			// which reverses the GetEncoded step in CreateLicense.
			EcPublicKeyParameters pub = new EcPublicKeyParameters(keyStructure.Curve.DecodePoint(encoding.Decode(publicKey)), keyStructure.DomainParameters);

			SignatureVerifier verifier = new SignatureVerifier();
			verifier.Init(false, pub);

			// The data is hashed exactly as in Sign, so both sides work from the same digest
			// bytes.
			Sha256Digest hash = new Sha256Digest();
			hash.BlockUpdate(originalData, 0, originalData.Length);
			byte[] encoded = new byte[20];
			hash.DoFinal(encoded, 0);

			// The signature is rebuilt from the stored SignatureR as r and the caller's bytes as
			// s.
			return verifier.VerifySignature(encoded, new BigNumber(encoding.Decode(keyStructure.SignatureR)), new BigNumber(certificateSignature));
		}
	}

	/// <summary>
	/// A secure random generator adapter that allows us our own keys.
	/// </summary>
	internal sealed class FixedByteRandom : RandomSource
	{
		/// <summary>
		/// The concatenated preset bytes, handed out in order from position onward.
		/// </summary>
		private byte[] data;
		private int position;
		private FixedByteRandom(byte[] randomNumbers)
		{
			this.data = randomNumbers;
		}

		/// <summary>
		/// Gets random bytes.
		/// </summary>
		/// <param name="randomNumbers">The random bytes.</param>
		/// <returns>Returns the <see cref="FixedByteRandom"/>.</returns>
		public static FixedByteRandom FromChunks(params byte[][] randomNumbers)
		{
			MemoryStream ms = new MemoryStream();
			int i = 0;
			// Chunks are appended in argument order, so the order of the chunks decides the byte
			// sequence the signer sees.
			while (i != randomNumbers.Length)
			{
				byte[] _bytes;
				try
				{
					_bytes = randomNumbers[i];
					ms.Write(_bytes, 0, _bytes.Length);
				}
				catch (IOException)
				{
					throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(22740), 59841));
				}
				i++;
			}
			return new FixedByteRandom(ms.ToArray());
		}

		/// <summary>
		/// Adds the next chunk of random bytes to the given array.
		/// </summary>
		/// <param name="bytes">An array of bytes to contain random bytes.</param>
		public override void NextBytes(byte[] bytes)
		{
			// Copies the next bytes.Length bytes and advances; with 64 stored bytes, two 32-byte
			// requests use them all, and a third makes Array.Copy throw because the source is too
			// short.
			Array.Copy(data, position, bytes, 0, bytes.Length);
			position += bytes.Length;
		}

		/// <summary>
		/// Adds the next chunk of random bytes to the given array.
		/// </summary>
		/// <param name="bytes">An array of bytes to contain random bytes.</param>
		/// <param name="start">The starting point.</param>
		/// <param name="length">The length.</param>
		public override void NextBytes(byte[] bytes, int start, int length)
		{
			// Same cursor as the overload above, so the two overloads can be mixed and still hand
			// out bytes in one order.
			Array.Copy(data, position, bytes, start, length);
			position += length;
		}
	}
}
