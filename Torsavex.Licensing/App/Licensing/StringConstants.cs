/*
 * Builds a tree of Identifier names by string concatenation: RootName is decoded from a resource,
 * and every other field is the text of an earlier field with a decoded suffix appended. Six names
 * hang off RootName, twenty-one off PropertyName and four off ObjectName. The runtime evaluates
 * these static initializers in textual order, so each parent must be declared above its children.
 */
using System;

namespace App.Licensing
{
	internal sealed class StringConstants
	{
		/// <summary>
		/// RootName is the only field decoded without a prefix, so changing its resource changes
		/// the text of all thirty-one other names.
		/// </summary>
		public static readonly Identifier RootName = new Identifier(StringDecryptor.Decrypt(ResourceStrings.GetString(108063), 59470));

		/// <summary>
		/// Convert.ToString turns the parent Identifier into text before the suffix is appended.
		/// For example, with parent text R and suffix S, ListName's text is RS. For a null parent
		/// Convert.ToString returns an empty string, so a parent declared below its child would
		/// leave the child with the suffix alone.
		/// </summary>
		public static readonly Identifier ListName = new Identifier(Convert.ToString(StringConstants.RootName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107974), 62534));

		public static readonly Identifier ValueName = new Identifier(Convert.ToString(StringConstants.RootName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107995), 61454));

		public static readonly Identifier KeyName = new Identifier(Convert.ToString(StringConstants.RootName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107948), 63709));

		public static readonly Identifier FieldName = new Identifier(Convert.ToString(StringConstants.RootName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107937), 61417));

		public static readonly Identifier PropertyName = new Identifier(Convert.ToString(StringConstants.RootName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107954), 58826));

		/// <summary>
		/// EventName appends the same decoded suffix that PropertyName used (resource 107954, key
		/// 58826), so its text is RootName followed by that suffix twice.
		/// </summary>
		public static readonly Identifier EventName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107954), 58826));

		public static readonly Identifier MethodName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107917), 60941));

		/// <summary>
		/// This suffix (resource 107908, key 58992) is reused below for ObjectName and for
		/// ObjectNameBeta.
		/// </summary>
		public static readonly Identifier TypeName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107908), 58992));

		public static readonly Identifier ParameterName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107935), 60825));

		public static readonly Identifier LocalName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107926), 60097));

		public static readonly Identifier ReturnName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107921), 60325));

		public static readonly Identifier ArrayName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107880), 62421));

		public static readonly Identifier IndexName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107875), 61350));

		public static readonly Identifier DelegateName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107897), 61965));

		public static readonly Identifier EnumName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107855), 60341));

		public static readonly Identifier ConstructorName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107845), 57719));

		public static readonly Identifier AttributeName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107867), 58543));

		public static readonly Identifier NamespaceName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107857), 60500));

		public static readonly Identifier ResourceName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107815), 57842));

		public static readonly Identifier GenericName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107837), 62232));

		public static readonly Identifier InterfaceName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107827), 59366));

		public static readonly Identifier EventHandlerName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107785), 63442));

		public static readonly Identifier SetterName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107807), 62489));

		public static readonly Identifier GetterName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107797), 60485));

		public static readonly Identifier ValueTypeName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107755), 61786));

		public static readonly Identifier NullableName = new Identifier(Convert.ToString(StringConstants.PropertyName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107745), 63342));

		/// <summary>
		/// ObjectName branches from RootName rather than PropertyName and uses the same suffix as
		/// TypeName, so the two differ only in whether PropertyName's suffix sits in between.
		/// </summary>
		public static readonly Identifier ObjectName = new Identifier(Convert.ToString(StringConstants.RootName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107908), 58992));

		/// <summary>
		/// The four ObjectName children reuse the suffixes of EventName, MethodName, TypeName and
		/// ParameterName in that order, so each mirrors one PropertyName child with ObjectName as
		/// its parent.
		/// </summary>
		public static readonly Identifier ObjectNameSuffix = new Identifier(Convert.ToString(StringConstants.ObjectName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107954), 58826));

		public static readonly Identifier ObjectNameAlpha = new Identifier(Convert.ToString(StringConstants.ObjectName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107917), 60941));

		public static readonly Identifier ObjectNameBeta = new Identifier(Convert.ToString(StringConstants.ObjectName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107908), 58992));

		public static readonly Identifier ObjectNameGamma = new Identifier(Convert.ToString(StringConstants.ObjectName) + StringDecryptor.Decrypt(ResourceStrings.GetString(107935), 60825));

		/// <summary>
		/// The constructor is private because the class only serves its static fields.
		/// </summary>
		private StringConstants()
		{
		}
	}
}
