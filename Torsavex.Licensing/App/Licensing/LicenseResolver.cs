using System;
using Torsavex.Licensing;

namespace App.Licensing {
  /// <summary>
  /// A license factory that validates license xml with an <see cref="XmlLicenseManager"/>
  /// and, when a <see cref="LicenseListenerBase"/> service is registered with
  /// <see cref="LicenseServices.Current"/>, reports the validation outcome to it.
  /// </summary>
  internal sealed class LicenseResolver : LicenseValidatorBase {
    /// <summary>
    /// Creates the <see cref="ILicense"/> instance.
    /// </summary>
    /// <param name="xml"> The license xml data. </param>
    /// <param name="context"> The <see cref="ILicenseContext"/> instance assigned to the
    /// license manager. </param>
    /// <param name="type"> A <see cref="Type"/> associated with the license. </param>
    /// <param name="instance"> An optional (nullable) instance associated with the license. </param>
    /// <returns> An <see cref="ILicense"/> instance containing the license information. </returns>
    public override ILicense CreateLicense(string xml, ILicenseContext context, Type type,
      object instance) {
      // A fresh manager per call, so the context and factory set below never leak between calls.
      XmlLicenseManager manager = new XmlLicenseManager();
      manager.CurrentContext = context;
      LicenseListenerBase factory = null;
      factory = (LicenseListenerBase) LicenseServices.
        Current.GetService(typeof(LicenseListenerBase));
      // With a listener registered, every outcome, success or failure, is reported to it under one
      // token.
      if (factory != null) {
        return CreateTemporaryLicense(manager, factory, xml, type, instance);
      }
      // Only reached with no listener; the resolver's own factory builds the license unchanged.
      manager.LicenseFactory = this.LicenseFactory;
      return manager.Validate(xml, type, instance);
    }

    private ILicense CreateTemporaryLicense(XmlLicenseManager manager,
      LicenseListenerBase factory, string xml, Type type, object instance) {
      // The token is created before validation so the same value can key both the stored license
      // and any stored exception.
      string ticket = factory.ComputeDigest(xml);
      // The token-bearing factory wraps this resolver's factory, so licenses built during this
      // validation carry the token.
      manager.LicenseFactory = new ListenerLicenseFactory(this.LicenseFactory, ticket);
      try {
        ILicense license = manager.Validate(xml, type, instance);
        // A null result is returned but not stored, so the listener hears nothing for it.
        if (license != null) {
          factory.RegisterLicense(ticket, license);
        }
        return license;
      } catch (Exception e) {
        // The exception is stored under the token and then rethrown with its stack intact; callers
        // still see the failure.
        factory.RegisterError(ticket, e);
        throw;
      }
    }
  }
}
