// Public licence types of the library that the repository does not hold, written from their callers.
using System;
using System.Collections.Generic;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Dates and Sites are nullable, so null means not set. The collections have no setter, so
    /// callers fill the existing ones.
    /// </summary>
    public interface ILicense
    {
        string Id { get; set; }
        string Type { get; set; }
        DateTime? IssueDate { get; set; }
        DateTime? ExpireDate { get; set; }
        DateTime? SupportExpireDate { get; set; }
        int? Sites { get; set; }
        Licensee Licensee { get; set; }
        Product Product { get; set; }
        ICollection<string> Assemblies { get; }
        ICollection<string> Components { get; }
        ICollection<Feature> Features { get; }
        ICollection<Field> Fields { get; }
        ICollection<Restriction> Restrictions { get; }
    }

    /// <summary>
    /// The XML form of a licence; it holds the same data as <see cref="StringLicense"/>.
    /// </summary>
    public class XmlLicense : StringLicense
    {
        /// <summary>
        /// The constructor is internal, so only this assembly can create an instance; the text goes
        /// unchanged to StringLicense.
        /// </summary>
        internal XmlLicense(string licenseText) : base(licenseText)
        {
        }
    }

    public class Licensee
    {
        public Licensee() { }

        /// <summary>
        /// Strings are shared, which is harmless because they are immutable. Data is cloned so the
        /// copy does not share the byte array. A null Data stays null, and a null other throws.
        /// </summary>
        public Licensee(Licensee other)
        {
            Id = other.Id;
            Name = other.Name;
            Company = other.Company;
            ContactInfo = other.ContactInfo;
            Url = other.Url;
            Data = (byte[])other.Data?.Clone();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string ContactInfo { get; set; }
        public string Url { get; set; }
        public byte[] Data { get; set; }
    }

    public class Product
    {
        public Product() { }

        /// <summary>
        /// Every member is a string, so copying the references gives an independent copy.
        /// </summary>
        public Product(Product other)
        {
            Id = other.Id;
            Name = other.Name;
            Version = other.Version;
            Description = other.Description;
            Url = other.Url;
            Copyright = other.Copyright;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string Copyright { get; set; }
    }

    public enum ValidationResult
    {
        Valid,
        BadFormat,
        Expired,
        Invalid
    }

    /// <summary>
    /// Base of every restriction; subclasses supply Name and can extend Validate.
    /// </summary>
    public abstract class Restriction : IObservableObject
    {
        public string Id { get; set; }
        public DateTime? ExpireDate { get; set; }
        public ILicense License { get; set; }
        public abstract string Name { get; }

        public virtual void Notify(params object[] args)
        {
            // No listener is ever attached to a restriction in this library.
        }

        /// <summary>
        /// The check every restriction ends with: its own expiry date.
        /// </summary>
        public virtual ValidationResult Validate(ILicenseContext context, Type type, object instance)
        {
            return ExpireDate.HasValue && DateTime.UtcNow > ExpireDate.Value ? ValidationResult.Expired : ValidationResult.Valid;
        }
    }

    /// <summary>
    /// Validate is not overridden, so a beta restriction fails only on its expiry date. BuildType
    /// and RecentChanges are carried but never checked here.
    /// </summary>
    public class BetaRestriction : Restriction
    {
        public override string Name
        {
            get { return "Beta"; }
        }

        public string BuildType { get; set; }
        public string RecentChanges { get; set; }
    }

    public interface IObservableObject
    {
    }

    public interface IObjectListener
    {
        void Update(IObservableObject sender, params object[] args);
    }

    public enum LicenseStatus
    {
        Valid,
        InternalError,
        AssemblyNotLicensed,
        AssemblyNotSigned,
        BadLicenseFormat,
        BadRestrictionFormat,
        ComponentNotLicensed,
        InvalidRestriction,
        InvalidSignature,
        LicenseExpired,
        NoPublicKey,
        NoSignature,
        RestrictionExpired,
        TimeRollback,
        MultipleLicenseValidationErrors
    }

    /// <summary>
    /// The status overload uses the status name as the message, so LicenseExpired gives the message
    /// "LicenseExpired". The message overload always sets InternalError.
    /// </summary>
    public class TorsavexLicenseException : Exception
    {
        public LicenseStatus Status { get; }

        public TorsavexLicenseException(LicenseStatus status, Exception innerException = null)
            : base(status.ToString(), innerException)
        {
            Status = status;
        }

        public TorsavexLicenseException(string message) : base(message)
        {
            Status = LicenseStatus.InternalError;
        }
    }

    /// <summary>
    /// Keeps the list it is given, not a copy, and fixes the status at
    /// MultipleLicenseValidationErrors.
    /// </summary>
    public class TorsavexMultipleLicenseException : TorsavexLicenseException
    {
        public IList<LicenseValidationResult> Results { get; }

        public TorsavexMultipleLicenseException(IList<LicenseValidationResult> results)
            : base(LicenseStatus.MultipleLicenseValidationErrors)
        {
            Results = results;
        }
    }

    /// <summary>
    /// LicenseId and Error are fixed at construction, while Restriction can still be set
    /// afterwards.
    /// </summary>
    public class LicenseValidationResult
    {
        public string LicenseId { get; }
        public Exception Error { get; }
        public string Restriction { get; set; }

        public LicenseValidationResult(string licenseId, Exception error)
        {
            LicenseId = licenseId;
            Error = error;
        }
    }
}
