// Service and context types of the library that the repository does not hold, written from their
// callers. No information service is registered by the app, so restrictions that need one refuse.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Validation reads settings and looks up services through this. The context that
    /// LicenseServices hands out resolves services from its own registry.
    /// </summary>
    public interface ILicenseContext
    {
        ContextSettings Settings { get; }
        object GetService(Type serviceType);
    }

    /// <summary>
    /// A process-wide registry keyed by exact Type. A lookup matches only the key a service was
    /// added under, not base types or interfaces the object implements.
    /// </summary>
    public sealed class LicenseServices
    {
        /// <summary>
        /// Created once at type initialization and shared by every caller through Current.
        /// </summary>
        private static readonly LicenseServices current = new LicenseServices();
        /// <summary>
        /// Both GetService and AddService lock on this dictionary, so registration and lookup can
        /// run on different threads.
        /// </summary>
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static LicenseServices Current
        {
            get { return current; }
        }

        /// <summary>
        /// Made with fresh default settings. Because it resolves through Current, a service added
        /// after the context was taken is still found.
        /// </summary>
        public ILicenseContext LicenseContext { get; } = new ServicesContext();

        public object GetService(Type serviceType)
        {
            // An unregistered type gives null rather than an exception; a null serviceType throws
            // ArgumentNullException from the dictionary.
            lock (services)
                return services.TryGetValue(serviceType, out object service) ? service : null;
        }

        /// <summary>
        /// Replaces any service already held for the same type. A null service is stored, and
        /// lookups then return null just as if nothing were registered.
        /// </summary>
        public void AddService(Type serviceType, object service)
        {
            lock (services)
                services[serviceType] = service;
        }

        private sealed class ServicesContext : ILicenseContext
        {
            public ContextSettings Settings { get; } = new ContextSettings();

            /// <summary>
            /// Always resolves through the static Current, whichever instance created this context.
            /// </summary>
            public object GetService(Type serviceType)
            {
                return Current.GetService(serviceType);
            }
        }
    }

    public interface ISystemInformation
    {
        string ProcessorId { get; }
        string[] EthernetCards { get; }
        string[] DiskSerialNumbers { get; }
        string MotherboardSerialNumber { get; }
        string BiosSerialNumber { get; }
        string SystemName { get; }
    }

    public interface INetworkInformation
    {
        IEnumerable<string> NetworkDomains { get; }
    }

    public interface IEnvironmentInformation
    {
        string ApplicationName { get; }
        string ApplicationVersion { get; }
        bool IsVirtualEnvironment { get; }
        string VirtualEnvironment { get; }
        bool IsSystemClockRollback { get; }
        int InstanceCount { get; }
        string GetLicenseUsageMode(ILicenseContext context);
    }

    /// <summary>
    /// Each value is a distinct power of two, so components combine with | and are tested with
    /// &amp;; for example, Cpu | Disk is 5.
    /// </summary>
    [Flags]
    public enum HardwareComponents
    {
        Cpu = 1,
        Ethernet = 2,
        Disk = 4,
        Motherboard = 8,
        Bios = 16,
        SystemName = 32
    }

    public abstract class LicenseListenerBase
    {
        public abstract string ComputeDigest(string data);
        public abstract void RegisterLicense(string key, ILicense license);
        public abstract void RegisterError(string key, Exception exception);
    }

    /// <summary>
    /// Maps raw licence data, plus the type and instance being licensed, to a Restriction.
    /// </summary>
    public abstract class LicenseRestrictionProvider
    {
        public abstract Restriction GetLicenseRestriction(string licenseData, Type type, object instance);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LicenseRestrictionProviderAttribute : Attribute
    {
    }
}

namespace App.Licensing
{
    using Torsavex.Licensing;

    /// <summary>
    /// Wraps a licence factory for a listener; the listener's key travels with the wrapper.
    /// </summary>
    internal sealed class ListenerLicenseFactory : LicenseFactory
    {
        /// <summary>
        /// May be null. Fields and features then come from the base LicenseFactory, while
        /// restrictions and signature providers come back null.
        /// </summary>
        private readonly ILicenseFactory inner;

        public string Key { get; }

        public ListenerLicenseFactory(ILicenseFactory inner, string key)
        {
            this.inner = inner;
            Key = key;
        }

        public override Field CreateField(string name)
        {
            return inner != null ? inner.CreateField(name) : base.CreateField(name);
        }

        public override Feature CreateFeature(string name)
        {
            return inner != null ? inner.CreateFeature(name) : base.CreateFeature(name);
        }

        public override Restriction CreateRestriction(string typeName)
        {
            // Unlike fields and features there is no base fallback here, so a null inner yields
            // null.
            return inner?.CreateRestriction(typeName);
        }

        public override ISignatureProvider CreateSignatureProvider(string name)
        {
            return inner?.CreateSignatureProvider(name);
        }
    }

    internal static class LicenseFilter
    {
        /// <summary>
        /// Without a type every licence applies; with one, licences for any assembly or for the
        /// type's assembly.
        /// </summary>
        public static IEnumerable<ILicense> Filter(IEnumerable<ILicense> licenses, Type type)
        {
            // A licence whose list is empty or contains "*" applies to every type. Otherwise each
            // entry is parsed as a LicenseToken and its Identifier is compared with the assembly
            // full name using ordinal, case-sensitive string equality. Nothing is evaluated until
            // the caller iterates.
            return licenses.Where(l => type == null || l.Assemblies.Count == 0 || l.Assemblies.Contains("*")
                || l.Assemblies.Any(a => LicenseToken.Parse(a).Identifier == type.Assembly.FullName));
        }
    }

    internal static class TrialStore
    {
        /// <summary>
        /// The trial is tracked per licence and restriction.
        /// </summary>
        public static string Open(TrialRestriction restriction, IEnvironmentInformation environment)
        {
            // Concatenates the licence Id, or empty when no licence is set, with the restriction
            // Id and no separator. Licence "L1" with restriction "R2" gives "L1R2"; with no
            // licence the result is just "R2".
            return (restriction.License?.Id ?? string.Empty) + restriction.Id;
        }
    }

    internal static class AssemblyInformation
    {
        /// <summary>
        /// Read once, when the class is first used, and stored in UTC so it compares directly with
        /// DateTime.UtcNow values.
        /// </summary>
        public static readonly DateTime ProcessStartTime = Process.GetCurrentProcess().StartTime.ToUniversalTime();
    }
}
