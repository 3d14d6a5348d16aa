using System;
using System.Collections.Generic;
using Torsavex.Licensing;

namespace App.Licensing {
  /// <summary>
  /// Static methods used for getting restriction instances from restriction providers.
  /// </summary>
  /// <remarks>
  /// Restriction providers are cached per type and shared between all callers.
  /// </remarks>
  internal sealed class RestrictionCache {
    private static Dictionary<Type, Object> restrictionTable;
    private static Dictionary<Type, LicenseRestrictionProvider> providerTable;

    /// <summary>
    /// Reads the per-type table, which can hold a null entry for a type known to have no provider.
    /// </summary>
    private static LicenseRestrictionProvider GetCachedAttributeProvider(Type type) {
      object cached;
      if (restrictionTable != null && restrictionTable.TryGetValue(type, out cached)) {
        return (LicenseRestrictionProvider) cached;
      }
      return null;
    }

    /// <summary>
    /// True even when the cached entry is null, which lets a negative lookup skip the attribute
    /// scan next time.
    /// </summary>
    private static bool HasCachedRestriction(Type type) {
      return restrictionTable != null && restrictionTable.ContainsKey(type);
    }

    /// <summary>
    /// Keyed by the provider's own runtime type, not by the licensed type.
    /// </summary>
    private static LicenseRestrictionProvider GetCachedRestrictionProvider(Type type) {
      LicenseRestrictionProvider cached;
      if (providerTable != null && providerTable.TryGetValue(type, out cached)) {
        return cached;
      }
      return null;
    }

    /// <summary>
    /// Tables are created lazily; the dictionaries have no locking, so concurrent first calls can
    /// race.
    /// </summary>
    private static void StoreRestrictionProvider(Type type,
      LicenseRestrictionProvider provider) {
      if (restrictionTable == null) {
        restrictionTable = new Dictionary<Type, Object>();
      }
      // Null is stored on purpose to remember that the type has no provider.
      restrictionTable[type] = provider;
      if (provider != null) {
        if (providerTable == null) {
          providerTable = new Dictionary<Type, LicenseRestrictionProvider>();
        }
        providerTable[provider.GetType()] = provider;
      }
    }

    /// <summary>
    /// Gets the restriction instance.
    /// </summary>
    /// <param name="licenseData"> The xml content of the license. </param>
    /// <param name="context"> The <see cref="ILicenseContext"/> instance. </param>
    /// <param name="type"> A <see cref="Type"/> associated with the license. </param>
    /// <param name="instance"> An optional (nullable) instance associated with the license. </param>
    /// <returns> A restriction instance created by the restriction provider, or null if 
    /// the restriction could not be created. </returns>
    public static Restriction GetRestriction(string licenseData, ILicenseContext context,
      Type type, object instance) {
      LicenseRestrictionProvider provider = GetCachedAttributeProvider(type);
      Restriction restriction;
      if (provider == null) {
        // Attribute lookup runs at most once per type; after that the cached entry, null or not,
        // decides.
        if (HasCachedRestriction(type) == false) {
          LicenseRestrictionProviderAttribute attr = (LicenseRestrictionProviderAttribute)
            UtilityHelpers.GetAttribute(type,
              typeof(LicenseRestrictionProviderAttribute), false);
          if (attr != null) {
            provider = GetCachedRestrictionProvider(type);
            if (provider == null) {
              // The instance is created from the licensed type itself, which must therefore derive
              // from LicenseRestrictionProvider or the cast throws.
              provider = (LicenseRestrictionProvider) UtilityHelpers.CreateInstance(type);
            }
          }
          StoreRestrictionProvider(type, provider);
        }
      }
      // With no provider the result is null rather than an exception.
      restriction = null;
      if (provider != null) {
        restriction = provider.GetLicenseRestriction(licenseData, type, instance);
      }
      return restriction;
    }
  }
}
