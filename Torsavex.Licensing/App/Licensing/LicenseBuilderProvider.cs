/*
 * Supplies license builders: each GetLicenseBuilder call returns a new, unshared
 * StringLicenseBuilder instance.
 */
using Torsavex.Licensing;

namespace App.Licensing {
	internal sealed class LicenseBuilderProvider : ILicenseBuilderProvider<StringLicense>, ILicenseBuilderProvider {
		public ILicenseBuilder GetLicenseBuilder()	{
			return new StringLicenseBuilder();
		}
	}
}
