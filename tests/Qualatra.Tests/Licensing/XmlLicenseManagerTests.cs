/*
 * XmlLicenseManager.Validate throws a TorsavexLicenseException with a status other than Valid,
 * both for a licence with no signature block and for one whose signature does not match its
 * content.
 */
using Torsavex.Licensing;
using Xunit;

namespace Qualatra.Tests.Licensing
{
    public class XmlLicenseManagerTests
    {
        private const string Licence = "<Licenses><License Id=\"L1\" Type=\"Full\"><Fields><Field Name=\"device\">uuid-1</Field></Fields></License>";

        [Theory]
        [InlineData(Licence + "</Licenses>")]
        [InlineData(Licence + "<Signature><SignatureProvider Type=\"RSA\" /><Signature>AAECAwQF</Signature></Signature></Licenses>")]
        public void UnsignedOrTamperedLicenceIsRefused(string xml)
        {
            var error = Assert.ThrowsAny<TorsavexLicenseException>(() => new XmlLicenseManager().Validate(xml));
            Assert.NotEqual(LicenseStatus.Valid, error.Status);
        }
    }
}
