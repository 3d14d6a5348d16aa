/*
 * Validate reports, through its result and through a LicenseValidationEvent, whether the stored
 * licence text is valid; after a failure, CanAccess refuses a context too.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Prism.Events;
using Qualatra.Core.Events;
using Qualatra.Core.Helpers;
using Qualatra.Droid.Security;
using Xamarin.Essentials;
using Xunit;

namespace Qualatra.Tests.Droid
{
    [Collection("app")]
    public class LicenseManagerTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("<License><Id>1</Id><Fields><Field name=\"x\">y</Field></Fields><Signature>AAAA</Signature></License>")]
        public async Task RefusesAMissingOrUnsignedLicence(string content)
        {
            // QUALATRA_DATA is given a temporary folder only when it is unset, and this happens
            // before SecureStorage is used.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("QUALATRA_DATA")))
                Environment.SetEnvironmentVariable("QUALATRA_DATA", Path.Combine(Path.GetTempPath(), "qualatra-tests"));
            await SecureStorage.SetAsync(Constants.PrefsLicenseContent, content);
            var events = new EventAggregator();
            bool? published = null;
            events.GetEvent<LicenseValidationEvent>().Subscribe(v => published = v);
            var manager = new LicenseManager(null, events);

            var result = await manager.Validate();

            Assert.False(result.Success);
            // An empty licence is reported as missing data and the unsigned one as invalid. In
            // both cases the event is published with false rather than skipped.
            Assert.Contains(content == "" ? Constants.DataCannotBeNull : Constants.InvalidLicense, result.GetAllMessagesFormatted());
            Assert.False(published);
            // After the failed validation, access to the Tiers context is refused as well.
            Assert.False((await manager.CanAccess(Constants.Context.Tiers)).Success);
        }
    }
}
