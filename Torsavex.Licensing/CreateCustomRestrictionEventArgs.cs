/*
 * Carries a restriction name to event handlers, which may supply a Restriction object for it.
 */
using App.Licensing;
using System;

namespace Torsavex.Licensing
{
	public class CreateCustomRestrictionEventArgs : EventArgs
	{
		private string restrictionName;

		private Restriction restriction;

		public string RestrictionName
		{
			get
			{
				return restrictionName;
			}
		}

		public Restriction Restriction
		{
			get
			{
				return restriction;
			}
			set
			{
				restriction = value;
			}
		}

		/// <summary>
		/// The name is required and rejected when null. Restriction starts as null until a handler
		/// sets it.
		/// </summary>
		public CreateCustomRestrictionEventArgs(string restrictionName)
		{
			if (restrictionName == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(19370), 58249));
			}
			this.restrictionName = restrictionName;
		}
	}
}
