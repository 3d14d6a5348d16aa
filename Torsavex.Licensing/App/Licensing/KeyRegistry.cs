/*
 * Builds a fixed table of five EcdsaKeyParameters keyed by LookupKeys identifiers, plus a two-way
 * mapping between those identifiers and decoded names. The static constructor fills all three
 * dictionaries, and the runtime runs it once, before the first use of the class, so GetMember is
 * then a plain lookup. Each entry is built in the same steps: decode text values with
 * StringDecryptor, build a MethodSignature from three of them, ask it for a point, and combine
 * signature, point and an extra value into an EcdsaKeyParameters.
 */
using System.Collections;

namespace App.Licensing
{
	internal sealed class KeyRegistry
	{
		/// <summary>
		/// Maps each decoded name to its LookupKeys identifier. NamesByKey holds the same pairs the
		/// other way round, because both are filled from the same resource index and key pairs.
		/// </summary>
		internal static readonly IDictionary KeyByName = DictionaryFactory.Create();

		internal static readonly IDictionary MembersByKey = DictionaryFactory.Create();

		internal static readonly IDictionary NamesByKey = DictionaryFactory.Create();

		/// <summary>
		/// Returns whatever the dictionary holds for key, cast to EcdsaKeyParameters. A match
		/// depends on the dictionary treating key as equal to one of the five registered
		/// identifiers.
		/// </summary>
		public static EcdsaKeyParameters GetMember(Identifier key)
		{
			return (EcdsaKeyParameters)KeyRegistry.MembersByKey[key];
		}

		private KeyRegistry()
		{
		}

		/// <summary>
		/// LookupKey15 and LookupKey18 are built from the same resource indexes and keys, so they
		/// get equal inputs in separate instances. LookupKey19 and LookupKey17 likewise share
		/// theirs.
		/// </summary>
		static KeyRegistry()
		{
			KeyTextSource source = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(113949), 60576));
			KeyTextSource extra = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(113713), 62426));
			MethodSignature signature = new MethodSignature(source, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(113445), 61775)), new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(113241), 61892)));
			EcdsaKeyParameters value = new EcdsaKeyParameters(signature, signature.CreatePoint(KeyTextSource.One, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(112494), 59475)), false), extra);
			KeyRegistry.MembersByKey[LookupKeys.LookupKey15] = value;
			source = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(113949), 60576));
			extra = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(113713), 62426));
			signature = new MethodSignature(source, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(113445), 61775)), new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(113241), 61892)));
			value = new EcdsaKeyParameters(signature, signature.CreatePoint(KeyTextSource.One, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(112494), 59475)), false), extra);
			KeyRegistry.MembersByKey[LookupKeys.LookupKey18] = value;
			source = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(113199), 63166));
			extra = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(112964), 57547));
			signature = new MethodSignature(source, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(112263), 59793)), new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(112060), 57848)));
			value = new EcdsaKeyParameters(signature, signature.CreatePoint(KeyTextSource.One, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(111829), 61457)), false), extra);
			KeyRegistry.MembersByKey[LookupKeys.LookupKey16] = value;
			source = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(114383), 62320));
			extra = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(106849), 57696));
			signature = new MethodSignature(source, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(106646), 60103)), new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(114575), 61685)));
			// These two entries pass KeyTextSource.Zero as the first CreatePoint argument, where
			// the three above pass KeyTextSource.One.
			value = new EcdsaKeyParameters(signature, signature.CreatePoint(KeyTextSource.Zero, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(114148), 61556)), false), extra);
			KeyRegistry.MembersByKey[LookupKeys.LookupKey19] = value;
			source = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(114383), 62320));
			extra = new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(106849), 57696));
			signature = new MethodSignature(source, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(106646), 60103)), new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(114575), 61685)));
			value = new EcdsaKeyParameters(signature, signature.CreatePoint(KeyTextSource.Zero, new KeyTextSource(StringDecryptor.Decrypt(ResourceStrings.GetString(114148), 61556)), false), extra);
			KeyRegistry.MembersByKey[LookupKeys.LookupKey17] = value;
			// Names are registered after all parameters, so when the constructor finishes, every
			// key in MembersByKey also has a name in both directions.
			KeyRegistry.KeyByName[StringDecryptor.Decrypt(ResourceStrings.GetString(112765), 61588)] = LookupKeys.LookupKey15;
			KeyRegistry.KeyByName[StringDecryptor.Decrypt(ResourceStrings.GetString(112652), 57566)] = LookupKeys.LookupKey16;
			KeyRegistry.KeyByName[StringDecryptor.Decrypt(ResourceStrings.GetString(112607), 63401)] = LookupKeys.LookupKey17;
			KeyRegistry.KeyByName[StringDecryptor.Decrypt(ResourceStrings.GetString(114591), 59504)] = LookupKeys.LookupKey18;
			KeyRegistry.KeyByName[StringDecryptor.Decrypt(ResourceStrings.GetString(114471), 58275)] = LookupKeys.LookupKey19;
			KeyRegistry.NamesByKey[LookupKeys.LookupKey15] = StringDecryptor.Decrypt(ResourceStrings.GetString(112765), 61588);
			KeyRegistry.NamesByKey[LookupKeys.LookupKey16] = StringDecryptor.Decrypt(ResourceStrings.GetString(112652), 57566);
			KeyRegistry.NamesByKey[LookupKeys.LookupKey17] = StringDecryptor.Decrypt(ResourceStrings.GetString(112607), 63401);
			KeyRegistry.NamesByKey[LookupKeys.LookupKey18] = StringDecryptor.Decrypt(ResourceStrings.GetString(114591), 59504);
			KeyRegistry.NamesByKey[LookupKeys.LookupKey19] = StringDecryptor.Decrypt(ResourceStrings.GetString(114471), 58275);
		}
	}
}
