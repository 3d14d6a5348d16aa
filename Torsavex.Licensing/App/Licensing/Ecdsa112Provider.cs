/*
 * Describes the 112-bit key size by exposing values that the constructor decodes once per
 * instance, and all properties return the cached results. Seed returns the bytes parsed at
 * construction, and SignatureR returns the decoded label text.
 */
using Torsavex.Licensing;

namespace App.Licensing
{
	/// <summary>
	/// Fixed 112-bit descriptor: the seed, curve and key parameters are all built from
	/// embedded constants at construction.
	/// </summary>
	internal sealed class Ecdsa112Provider : KeyDescriptorBase
	{
		private byte[] publicKey;

		private KeyHandle curve;

		private EcdsaKeyParameters keyParameters;

		private string label;

		public override ECDsaKeySize KeySize
		{
			get
			{
				return ECDsaKeySize.KeySize112bit;
			}
		}

		public override byte[] Seed
		{
			get
			{
				return publicKey;
			}
		}

		public override KeyHandle Curve
		{
			get
			{
				return curve;
			}
		}

		public override EcdsaKeyParameters DomainParameters
		{
			get
			{
				return keyParameters;
			}
		}

		public override string SignatureR
		{
			get
			{
				return label;
			}
		}

		/// <summary>
		/// Each call repeats all decoding and parsing, and the factory creates a new instance per
		/// request. The steps must run in this order because the point can only be decoded once the
		/// curve exists.
		/// </summary>
		public Ecdsa112Provider()
		{
			// Unlike the lines after it, this parse passes no radix, so the text is read in
			// BigNumber's default base before being turned into unsigned bytes.
			publicKey = new BigNumber(StringDecryptor.Decrypt(ResourceStrings.GetString(19027), 59971)).ToByteArrayUnsigned();
			BigNumber curveParameter1 = new BigNumber(StringDecryptor.Decrypt(ResourceStrings.GetString(18709), 61928), 16);
			BigNumber curveParameter2 = new BigNumber(StringDecryptor.Decrypt(ResourceStrings.GetString(18463), 60788), 16);
			BigNumber curveParameter3 = new BigNumber(StringDecryptor.Decrypt(ResourceStrings.GetString(18760), 60455), 16);
			curve = new MethodSignature(curveParameter1, curveParameter2, curveParameter3);
			BigNumber keyParameter = new BigNumber(StringDecryptor.Decrypt(ResourceStrings.GetString(18344), 61486), 16);
			// The curve decodes the point from hex bytes, so the point is tied to the three
			// parameters passed in just above.
			EcPoint point = curve.DecodePoint(UtilityHelpers.FromHexString(StringDecryptor.Decrypt(ResourceStrings.GetString(18622), 61831)));
			keyParameters = new EcdsaKeyParameters(curve, point, keyParameter);
			label = StringDecryptor.Decrypt(ResourceStrings.GetString(18501), 61439);
		}
	}
}
