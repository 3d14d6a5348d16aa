/*
 * Declares twenty-one shared Identifier values, each built from a resource string run through
 * StringDecryptor.Decrypt with its own index and key. The runtime initializes them in textual
 * order on first access to the class, which also triggers the StringDecryptor setup if it has not
 * run yet. KeyRegistry uses LookupKey15 through LookupKey19 as dictionary keys.
 */
namespace App.Licensing
{
	/// <summary>
	/// It is abstract with a protected constructor, so it cannot be created directly and only
	/// exposes its static fields.
	/// </summary>
	internal abstract class LookupKeys
	{
		public static readonly Identifier LookupKey01 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107767), 57543));

		public static readonly Identifier LookupKey02 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107197), 62031));

		public static readonly Identifier LookupKey03 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(106890), 63014));

		public static readonly Identifier LookupKey04 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(106982), 61204));

		public static readonly Identifier LookupKey05 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107676), 63241));

		public static readonly Identifier LookupKey06 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107073), 61306));

		public static readonly Identifier LookupKey07 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107295), 61044));

		public static readonly Identifier LookupKey08 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107538), 57445));

		public static readonly Identifier LookupKey09 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(106973), 59120));

		public static readonly Identifier LookupKey10 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107065), 61389));

		public static readonly Identifier LookupKey11 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107310), 61396));

		public static readonly Identifier LookupKey12 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107557), 58815));

		public static readonly Identifier LookupKey13 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107636), 62771));

		public static readonly Identifier LookupKey14 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107212), 58101));

		/// <summary>
		/// LookupKey15 to LookupKey19 are the keys KeyRegistry fills. Reordering these lines has no
		/// effect on the values, since no field here reads another.
		/// </summary>
		public static readonly Identifier LookupKey15 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107440), 63011));

		public static readonly Identifier LookupKey16 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107152), 62304));

		public static readonly Identifier LookupKey17 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107459), 63053));

		public static readonly Identifier LookupKey18 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107695), 58122));

		public static readonly Identifier LookupKey19 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107361), 63495));

		/// <summary>
		/// LookupKey20 decodes the same index with the same key as LookupKey18, and LookupKey21
		/// does the same as LookupKey19, so each pair has equal text in separate Identifier
		/// instances. Whether they match as dictionary keys depends on Identifier equality.
		/// </summary>
		public static readonly Identifier LookupKey20 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107695), 58122));

		public static readonly Identifier LookupKey21 = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(107361), 63495));

		protected LookupKeys()
		{
		}
	}
}
