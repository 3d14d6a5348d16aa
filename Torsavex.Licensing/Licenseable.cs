/*
 * Fluent extension methods that fill in an ILicense in place, then hand it to a builder for
 * signing, validation and file storage. Each license-side setter checks its license argument for
 * null, changes that same object and returns it typed as the caller's own T, so calls chain
 * without casts. Restriction setters go through the private AddRestriction helper, which keeps one
 * restriction object per restriction type, so several calls aimed at the same type edit one entry.
 * Build gets a builder for the license's runtime type from LicenseServices.Current and loads the
 * license into it. SignWith, SignWithKeys, ValidateWith and ValidateWithPublicKey call Build,
 * while the ILicenseBuilder overloads work on a builder that already exists.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Torsavex.Licensing {
    /// <summary>
    /// Holds no state of its own; all data lives on the license and builder objects passed to each
    /// method.
    /// </summary>
    public static class Licenseable {
        /// <summary>
        /// Clears any assembly names added before, so afterward the list holds exactly one entry,
        /// "*". A later ForAssembly call appends beside that entry and does not remove it.
        /// </summary>
        public static T ForAnyAssembly <T> (this T license) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            license.Assemblies.Clear();
            license.Assemblies.Add("*");

            return license;
        }

        /// <summary>
        /// Appends the assembly's FullName. When the assembly carries at least one
        /// AssemblyProductAttribute, it also assigns license.Product a new Product built from the
        /// attributes, so values held on an earlier Product object are no longer on the license.
        /// Without a product attribute, the existing Product is left as it was.
        /// </summary>
        public static T ForAssembly <T> (this T license, System.Reflection.Assembly assembly) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (assembly == null) {
                throw new ArgumentNullException(nameof(assembly));
            }

            license.Assemblies.Add(assembly.FullName);
            // Only the first attribute of each kind is read. A missing file-version or description
            // attribute leaves that property of the new Product at its initial value.
            var productAttribute = assembly.GetCustomAttributes <System.Reflection.AssemblyProductAttribute>().ToArray();
            var fileVersionAttribute = assembly.GetCustomAttributes <System.Reflection.AssemblyFileVersionAttribute>().ToArray();
            var descriptionAttribute = assembly.GetCustomAttributes <System.Reflection.AssemblyDescriptionAttribute>().ToArray();

            if (productAttribute?.Length > 0) {
                var product = new Product();

                product.Name = productAttribute[0].Product;

                if (fileVersionAttribute != null && fileVersionAttribute.Length > 0) {
                    product.Version = fileVersionAttribute[0].Version;
                }

                if (descriptionAttribute != null && descriptionAttribute.Length > 0) {
                    product.Description = descriptionAttribute[0].Description;
                }

                license.Product = product;
            }

            return license;
        }

        /// <summary>
        /// The raw fullName is not stored; what lands in Assemblies is the Serialized value of the
        /// object returned by LicenseToken.Parse. Like the Assembly overload, this adds without
        /// checking whether the name is already listed.
        /// </summary>
        public static T ForAssembly <T> (this T license, string fullName) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            var asmName = global::App.Licensing.LicenseToken.Parse(fullName);

            license.Assemblies.Add(asmName.Serialized);

            return license;
        }

        /// <summary>
        /// Sets Id verbatim and replaces any earlier value; a null id throws, while an empty string
        /// is accepted.
        /// </summary>
        public static T WithId <T> (this T license, string id) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            if (id == null) {
                throw new ArgumentNullException(nameof(id));
            }

            license.Id = id;

            return license;
        }

        /// <summary>
        /// Passes the prefix and prefix.Length + 5 to IdGenerator.Create, so the default empty
        /// prefix sends 5 and a four-character prefix sends 9. The result overwrites any earlier
        /// Id.
        /// </summary>
        public static T WithUniqueId <T> (this T license, string prefix = "") where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (prefix == null) {
                throw new ArgumentNullException(nameof(prefix));
            }

            license.Id = IdGenerator.Create(prefix, prefix.Length + 5);

            return license;
        }

        /// <summary>
        /// Stores the type string as given; only null is rejected.
        /// </summary>
        public static T WithType <T> (this T license, string type) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (type == null) {
                throw new ArgumentNullException(nameof(type));
            }

            license.Type = type;

            return license;
        }

        /// <summary>
        /// Null is accepted and clears a previously set issue date.
        /// </summary>
        public static T IssuedAt <T> (this T license, DateTime? issueDate) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            license.IssueDate = issueDate;

            return license;
        }

        /// <summary>
        /// Null is accepted and clears a previously set expiry date.
        /// </summary>
        public static T ExpiresAt <T> (this T license, DateTime? expireDate) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            license.ExpireDate = expireDate;

            return license;
        }

        /// <summary>
        /// Sets SupportExpireDate, which is separate from ExpireDate; null clears it.
        /// </summary>
        public static T SupportExpiresAt <T> (this T license, DateTime? expireDate) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            license.SupportExpireDate = expireDate;

            return license;
        }

        /// <summary>
        /// Reuses the existing Licensee object when there is one, so any other reference to it sees
        /// the change; otherwise it attaches a new one. All five properties are assigned on every
        /// call, so an omitted optional argument resets that property to null even if an earlier
        /// call set it.
        /// </summary>
        public static T LicensedTo <T> (this T license, string name, string contactInfo = null, string company = null, string url = null, byte [] data = null) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (name == null) {
                throw new ArgumentNullException(nameof(name));
            }

            var licensee = license.Licensee;

            if (licensee == null) {
                licensee = new Licensee();
                license.Licensee = licensee;
            }

            licensee.Name = name;
            licensee.ContactInfo = contactInfo;
            licensee.Company = company;
            licensee.Url = url;
            licensee.Data = data;

            return license;
        }

        /// <summary>
        /// Follows the same rule as LicensedTo: it edits the existing Product or attaches a new
        /// one, then overwrites all five properties. For example, ForProduct("X") after
        /// ForProduct("X", "1.0") leaves Version null.
        /// </summary>
        public static T ForProduct <T> (this T license, string name, string version = null, string description = null, string url = null, string copyright = null) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (name == null) {
                throw new ArgumentNullException(nameof(name));
            }

            var product = license.Product;

            if (product == null) {
                product = new Product();
                license.Product = product;
            }

            product.Name = name;
            product.Version = version;
            product.Url = url;
            product.Description = description;
            product.Copyright = copyright;

            return license;
        }

        /// <summary>
        /// Works like ForAnyAssembly, but on Components: the list ends with the single entry "*".
        /// </summary>
        public static T ForAnyComponent <T> (this T license) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            license.Components.Clear();
            license.Components.Add("*");

            return license;
        }

        /// <summary>
        /// Drops a "free" entry first, then appends each given name not already present. For
        /// example, Components ["free", "A"] with WithComponents("A", "B", "B") ends as ["A", "B"].
        /// A "*" entry from ForAnyComponent is kept alongside the new names.
        /// </summary>
        public static T WithComponents <T> (this T license, params string [] components) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (components == null) {
                throw new ArgumentNullException(nameof(components));
            }

            license.Components.Remove("free");

            for (int i = 0; i < components.Length; i++) {
                var value = components [i];

                if (license.Components.Contains(value)) {
                    continue;
                }

                license.Components.Add(value);
            }

            return license;
        }

        /// <summary>
        /// Names are compared with string ==, which is ordinal and case-sensitive, so "Seats" and
        /// "seats" can both exist. Only the name is null-checked; a null value is stored.
        /// </summary>
        public static T WithField <T> (this T license, string name, string value) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (name == null) {
                throw new ArgumentNullException(nameof(name));
            }

            var field = license.Fields.FirstOrDefault(a => a.Name == name);

            if (field != null) {
                throw new InvalidOperationException($"Duplicate field '{name}' detected.");
            }

            field = new Field(name, value);
            license.Fields.Add(field);

            return license;
        }

        /// <summary>
        /// Each key is checked against the fields as they stand at that moment. Pairs handled
        /// before a clashing key stay on the license when the exception is thrown, and the
        /// dictionary's enumeration order decides which pairs those are.
        /// </summary>
        public static T WithFields <T> (this T license, System.Collections.Generic.IDictionary <string, string> fields) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (fields == null) {
                throw new ArgumentNullException(nameof(fields));
            }

            foreach(var item in fields) {
                if (license.Fields.FirstOrDefault(a => a.Name == item.Key) != null) {
                    throw new InvalidOperationException($"Duplicate field '{item.Key}' detected.");
                }

                license.Fields.Add(new Field(item.Key, item.Value));
            }

            return license;
        }

        /// <summary>
        /// Adds the given Field objects themselves. Each item is checked after the earlier items of
        /// the same call were added, so two array entries with one name throw at the second and
        /// leave the first in place.
        /// </summary>
        public static T WithFields <T> (this T license, params Field [] fields) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (fields == null) {
                throw new ArgumentNullException(nameof(fields));
            }

            for (int i = 0; i < fields.Length; i++) {
                var item = fields [i];

                if (license.Fields.FirstOrDefault(a => a.Name == item.Name) != null) {
                    throw new InvalidOperationException($"Duplicate field '{item.Name}' detected.");
                }

                license.Fields.Add(item);
            }

            return license;
        }

        /// <summary>
        /// Creates the Feature with an Id from IdGenerator.Create(typeof(Feature).Name, 5), then
        /// sets the other properties. Names must be unique by ordinal ==; description, data,
        /// expires and key may all be null.
        /// </summary>
        public static T WithFeature <T> (this T license, string name, string description, byte [] data, DateTime? expires = null, byte [] key = null) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (name == null) {
                throw new ArgumentNullException(nameof(name));
            }

            var feature = license.Features.FirstOrDefault(a => a.Name == name);

            if (feature != null) {
                throw new InvalidOperationException($"Duplicate feature '{name}' detected.");
            }

            feature = new Feature(name) {
                Id = IdGenerator.Create(typeof (Feature).Name, 5)
            };

            feature.Description = description;
            feature.Data = data;
            feature.ExpireDate = expires;
            feature.Key = key;

            license.Features.Add(feature);

            return license;
        }

        /// <summary>
        /// Adds the given instance as it is, with its own Id; only the name is checked against
        /// existing features.
        /// </summary>
        public static T WithFeature <T> (this T license, Feature feature) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (feature == null) {
                throw new ArgumentNullException(nameof(feature));
            }

            if (license.Features.FirstOrDefault(a => a.Name == feature.Name) != null) {
                throw new InvalidOperationException($"Duplicate feature '{feature.Name}' detected.");
            }

            license.Features.Add(feature);

            return license;
        }

        /// <summary>
        /// Same checks as the single-feature overload, applied item by item. Features added before
        /// a clashing name remain on the license after the exception.
        /// </summary>
        public static T WithFeatures <T> (this T license, params Feature [] features) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            if (features == null) {
                throw new ArgumentNullException(nameof(features));
            }

            for (int i = 0; i < features.Length; i++) {
                var item = features [i];

                if (license.Features.FirstOrDefault(a => a.Name == item.Name) != null) {
                    throw new InvalidOperationException($"Duplicate feature '{item.Name}' detected.");
                }

                license.Features.Add(item);
            }

            return license;
        }

        /// <summary>
        /// Restrictions added here are matched by Name and not by type, and a clash throws
        /// ArgumentException instead of the InvalidOperationException used for fields and features.
        /// Items are added as given, and those before the clash stay added.
        /// </summary>
        public static T WithRestrictions <T> (this T license, params Restriction [] restrictions) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            if (restrictions == null) {
                throw new ArgumentNullException(nameof(restrictions));
            }

            for (int i = 0; i < restrictions.Length; i++) {
                var item = restrictions [i];

                if (license.Restrictions.FirstOrDefault(a => a.Name == item.Name) != null) {
                    throw new ArgumentException($"Duplicate restriction '{item.Name}' detected.");
                }

                license.Restrictions.Add(item);
            }

            return license;
        }

        /// <summary>
        /// Edits the license's existing BetaRestriction if it has one, so repeated calls overwrite
        /// RecentChanges, BuildType and ExpireDate instead of adding a second restriction.
        /// buildType defaults to an empty string and is stored as passed.
        /// </summary>
        public static T ForBetaTesters <T> (this T license, string recentChanges, string buildType = "", DateTime? expires = null) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (recentChanges == null) {
                throw new ArgumentNullException(nameof(recentChanges));
            }

            var restriction = license.AddRestriction <BetaRestriction>();

            restriction.RecentChanges = recentChanges;
            restriction.BuildType = buildType;
            restriction.ExpireDate = expires;

            return license;
        }

        /// <summary>
        /// Under lifted nullable rules, trialDays &lt; 0 is false for null, so null passes the
        /// check and then skips the assignment. WithTrialDays(null) leaves the license unchanged,
        /// WithTrialDays(0) stores 0, and WithTrialDays(-1) throws. A TrialRestriction is created
        /// only for a non-null value.
        /// </summary>
        public static T WithTrialDays <T> (this T license, int? trialDays) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (trialDays < 0) {
                throw new ArgumentOutOfRangeException(nameof(trialDays));
            }

            if (trialDays != null) {
                license.AddRestriction <TrialRestriction>().ExpireDays = trialDays;
            }

            return license;
        }

        /// <summary>
        /// Null changes nothing. A non-null value goes on the same TrialRestriction used by
        /// WithTrialDays, WithMaximumRunningInstances and WithMaximumRunCount.
        /// </summary>
        public static T WithTrialRunTime <T> (this T license, TimeSpan? runTime) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            if (runTime != null) {
                license.AddRestriction <TrialRestriction>().RunTime = runTime;
            }

            return license;
        }

        /// <summary>
        /// The lower bound is 1: 0 throws, 1 is stored, and null passes the lifted comparison and
        /// changes nothing. The count is set on the shared TrialRestriction.
        /// </summary>
        public static T WithMaximumRunningInstances <T> (this T license, int? instanceCount) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (instanceCount < 1) {
                throw new ArgumentOutOfRangeException(nameof(instanceCount));
            }

            if (instanceCount != null) {
                license.AddRestriction <TrialRestriction>().RunInstances = instanceCount;
            }

            return license;
        }

        /// <summary>
        /// Same rules as WithMaximumRunningInstances: values below 1 throw, null is a no-op, and
        /// the value lands on the shared TrialRestriction.
        /// </summary>
        public static T WithMaximumRunCount <T> (this T license, int? runCount) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (runCount < 1) {
                throw new ArgumentOutOfRangeException(nameof(runCount));
            }

            if (runCount != null) {
                license.AddRestriction <TrialRestriction>().RunCount = runCount;
            }

            return license;
        }

        /// <summary>
        /// A second call replaces the key on the single HardwareRestriction instead of adding
        /// another.
        /// </summary>
        public static T WithHardwareKey <T> (this T license, string hardwareKey) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (hardwareKey == null) {
                throw new ArgumentNullException(nameof(hardwareKey));
            }

            license.AddRestriction <HardwareRestriction>().HardwareKey = hardwareKey;

            return license;
        }

        /// <summary>
        /// Usage, the virtual-environment flag and the process list all live on one
        /// UsageRestriction. UseOnlyAt, NotForVirtualEnvironment and RestrictedToProcess can
        /// therefore be combined in any order without overwriting each other's properties.
        /// </summary>
        public static T UseOnlyAt <T> (this T license, string usage) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (usage == null) {
                throw new ArgumentNullException(nameof(usage));
            }

            license.AddRestriction <UsageRestriction>().Usage = usage;

            return license;
        }

        /// <summary>
        /// Only sets the flag to false; no method here sets it back.
        /// </summary>
        public static T NotForVirtualEnvironment <T> (this T license) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            license.AddRestriction <UsageRestriction>().CanRunInVirtualEnvironment = false;

            return license;
        }

        /// <summary>
        /// Names are joined with commas, so ("a.exe", "b.exe") becomes "a.exe,b.exe", replacing any
        /// earlier list. With no names, the UsageRestriction is still created if absent, but
        /// ProcessList keeps its previous value.
        /// </summary>
        public static T RestrictedToProcess <T> (this T license, params string [] process) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (process == null) {
                throw new ArgumentNullException(nameof(process));
            }

            var restriction = license.AddRestriction <UsageRestriction>();

            if (process.Length > 0) {
                restriction.ProcessList = string.Join(",", process);
            }

            return license;
        }

        /// <summary>
        /// Overwrites the target's Id, dates, Type, Sites, Licensee, Assemblies, Product, Fields,
        /// Features and Restrictions from other. Licensee, Product, each Field and each Feature go
        /// through copy constructors, and each restriction goes through ObjectCloner.DeepClone.
        /// Assembly names and Sites are assigned directly.
        /// </summary>
        public static T CopyFrom <T> (this T license, T other) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (other == null) {
                throw new ArgumentNullException(nameof(other));
            }

            license.Id = other.Id;
            license.IssueDate = other.IssueDate;
            license.ExpireDate = other.ExpireDate;
            license.Type = other.Type;
            license.Sites = other.Sites;

            // A null Licensee on the source clears the target's Licensee.
            if (other.Licensee == null) {
                license.Licensee = null;
            } else {
                license.Licensee = new Licensee(other.Licensee);
            }

            // Each target list is cleared before copying, so its old entries are replaced and not
            // merged.
            license.Assemblies.Clear();

            foreach(var item in other.Assemblies) {
                license.Assemblies.Add(item);
            }

            // A null Product on the source clears the target's Product.
            if (other.Product == null) {
                license.Product = null;
            } else {
                license.Product = new Product(other.Product);
            }

            license.Fields.Clear();

            foreach(var item in other.Fields) {
                license.Fields.Add(new Field(item));
            }

            license.Features.Clear();

            foreach(var item in other.Features) {
                license.Features.Add(new Feature(item));
            }

            license.Restrictions.Clear();

            foreach(var item in other.Restrictions) {
                license.Restrictions.Add(global::App.Licensing.ObjectCloner.DeepClone <Restriction> (item));
            }

            return license;
        }

        /// <summary>
        /// Reuses the license's DomainRestriction if present. domain and role are stored as passed,
        /// so null values clear them.
        /// </summary>
        public static T ToRestrictedDomain <T> (this T license, string domain, string role = null) where T : ILicense {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            var restriction = license.AddRestriction <DomainRestriction>();

            restriction.Domain = domain;
            restriction.Role = role;

            return license;
        }

        /// <summary>
        /// Works only when the builder also implements IReadableLicenseString; any other builder
        /// throws ArgumentException. The format string is passed through unchanged.
        /// </summary>
        public static string ToReadableString(this ILicenseBuilder builder, string format = "") {
            if (builder == null) {
                throw new ArgumentNullException(nameof(builder));
            }

            if (!(builder is IReadableLicenseString)) {
                throw new ArgumentException($"This action requires the {nameof(IReadableLicenseString)} interface be implemented.", nameof(builder));
            }

            return ((IReadableLicenseString)builder).ToReadableString(format);
        }

        /// <summary>
        /// Builds a new builder holding this license, installs the provider and signs right away,
        /// then returns that builder so Save or ToReadableString can follow.
        /// </summary>
        public static ILicenseBuilder SignWith(this ILicense license, ISignatureProvider signature) {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            var builder = license.Build();

            builder.SignatureProvider = signature;
            builder.Sign();

            return builder;
        }

        /// <summary>
        /// Both keys must be non-null and non-empty: null throws ArgumentNullException, and ""
        /// throws ArgumentException whose message is the parameter name. ECDsaSignature.FromKeys
        /// turns the two strings into the provider handed to SignWith.
        /// </summary>
        public static ILicenseBuilder SignWithKeys(this ILicense license, string publicKey, string privateKey) {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (publicKey == null) {
                throw new ArgumentNullException(nameof(publicKey));
            }
            if (publicKey.Length == 0) {
                throw new ArgumentException(nameof(publicKey));
            }
            if (privateKey == null) {
                throw new ArgumentNullException(nameof(privateKey));
            }
            if (privateKey.Length == 0) {
                throw new ArgumentException(nameof(privateKey));
            }

            return license.SignWith(ECDsaSignature.FromKeys(publicKey, privateKey));
        }

        /// <summary>
        /// Throws ArgumentException when Validate returns false, so a returned builder means the
        /// signature check passed.
        /// </summary>
        public static ILicenseBuilder ValidateWith(this ILicense license, ISignatureProvider signature) {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            var builder = license.Build();

            builder.SignatureProvider = signature;

            if (!builder.Validate()) {
                throw new ArgumentException("The license signature is invalid.");
            }

            return builder;
        }

        /// <summary>
        /// Applies the same public-key checks as SignWithKeys, then passes null as the private key
        /// to FromKeys.
        /// </summary>
        public static ILicenseBuilder ValidateWithPublicKey(this ILicense license, string publicKey) {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }
            if (publicKey == null) {
                throw new ArgumentNullException(nameof(publicKey));
            }
            if (publicKey.Length == 0) {
                throw new ArgumentException(nameof(publicKey));
            }

            return license.ValidateWith(ECDsaSignature.FromKeys(publicKey, null));
        }

        /// <summary>
        /// Closes ILicenseBuilderProvider&lt;&gt; over the license's runtime type, so a license
        /// whose class is X looks up ILicenseBuilderProvider&lt;X&gt; in LicenseServices.Current.
        /// If no service is registered, it throws InvalidOperationException with an empty message.
        /// </summary>
        public static ILicenseBuilder Build(this ILicense license) {
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            var genericType = typeof (ILicenseBuilderProvider <> ).MakeGenericType(license.GetType());
            var builderProviderServiceType = LicenseServices.Current.GetService(genericType);

            if (builderProviderServiceType == null) {
                throw new InvalidOperationException("");
            }

            // The interface map for the non-generic ILicenseBuilderProvider has that interface as
            // its InterfaceType. The first method from its GetMethods list is then invoked with no
            // arguments on the provider instance to create the builder.
            var theBuilderType = builderProviderServiceType.GetType().GetInterfaceMap(typeof (ILicenseBuilderProvider)).InterfaceType;

            if (theBuilderType == null) {
                throw new InvalidOperationException("");
            }

            var createMethod = theBuilderType.GetMethods().FirstOrDefault();

            if (createMethod == null) {
                throw new InvalidOperationException("");
            }

            // The cast requires the invoked method to return an ILicenseBuilder. A null result
            // skips AddOrUpdate and is returned as null.
            var builder = (ILicenseBuilder)createMethod.Invoke(builderProviderServiceType, null);

            if (builder != null) {
                builder.AddOrUpdate(license);
            }

            return builder;
        }

        /// <summary>
        /// Adds or updates the license in the builder and returns the builder typed as the caller's
        /// T, for further chaining.
        /// </summary>
        public static T AddLicense <T> (this T builder, ILicense license) where T : ILicenseBuilder {
            if (builder == null) {
                throw new ArgumentNullException(nameof(builder));
            }
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            builder.AddOrUpdate(license);

            return builder;
        }

        /// <summary>
        /// Removes the license from the builder and returns the builder typed as the caller's T.
        /// </summary>
        public static T RemoveLicense <T> (this T builder, ILicense license) where T : ILicenseBuilder {
            if (builder == null) {
                throw new ArgumentNullException(nameof(builder));
            }
            if (license == null) {
                throw new ArgumentNullException(nameof(license));
            }

            builder.Remove(license);

            return builder;
        }

        /// <summary>
        /// Same as the ILicense overload but on an existing builder, so the licenses already in it
        /// are signed together; here a null provider throws before Sign is called.
        /// </summary>
        public static ILicenseBuilder SignWith(this ILicenseBuilder builder, ISignatureProvider provider) {
            if (builder == null) {
                throw new ArgumentNullException(nameof(builder));
            }
            if (provider == null) {
                throw new ArgumentNullException(nameof(provider));
            }

            builder.SignatureProvider = provider;
            builder.Sign();

            return builder;
        }

        /// <summary>
        /// Uses the same key rules as the ILicense overload, but installs the ECDsa provider on the
        /// existing builder and signs it directly.
        /// </summary>
        public static ILicenseBuilder SignWithKeys(this ILicenseBuilder builder, string publicKey, string privateKey) {
            if (builder == null) {
                throw new ArgumentNullException(nameof(builder));
            }
            if (publicKey == null) {
                throw new ArgumentNullException(nameof(publicKey));
            }
            if (publicKey.Length == 0) {
                throw new ArgumentException(nameof(publicKey));
            }
            if (privateKey == null) {
                throw new ArgumentNullException(nameof(privateKey));
            }
            if (privateKey.Length == 0) {
                throw new ArgumentException(nameof(privateKey));
            }

            builder.SignatureProvider = ECDsaSignature.FromKeys(publicKey, privateKey);

            builder.Sign();

            return builder;
        }

        /// <summary>
        /// Requires a provider already set, for example by SignWith or SignWithKeys; otherwise it
        /// throws before Validate runs. An invalid signature also throws, so a returned builder has
        /// passed the check.
        /// </summary>
        public static ILicenseBuilder ValidateSignature(this ILicenseBuilder builder) {
            if (builder == null) {
                throw new ArgumentNullException(nameof(builder));
            }
            if (builder.SignatureProvider == null) {
                throw new ArgumentException("The signature provider is undefined.");
            }
            if (!builder.Validate()) {
                throw new ArgumentException("The license signature is invalid.");
            }

            return builder;
        }

        /// <summary>
        /// Opens the file read-only with FileShare.None, so a missing file throws from
        /// FileMode.Open and another open handle on the file makes the open fail. The stream is
        /// disposed once builder.Load(Stream) returns or throws.
        /// </summary>
        public static ILicenseBuilder Load(this ILicenseBuilder builder, string path) {
            if (builder == null) {
                throw new ArgumentNullException(nameof(builder));
            }

            if (path == null) {
                throw new ArgumentNullException(nameof(path));
            }

            using(var stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None)) {
                builder.Load(stream);
            }

            return builder;
        }

        /// <summary>
        /// FileMode.Create creates a new file or truncates an existing one before builder.Save
        /// writes to it. The stream is disposed afterward, even on failure.
        /// </summary>
        public static T Save <T> (this T builder, string path) where T : ILicenseBuilder {
            if (builder == null) {
                throw new ArgumentNullException(nameof(builder));
            }

            if (path == null) {
                throw new ArgumentNullException(nameof(path));
            }

            using(var stream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None)) {
                builder.Save(stream);
            }

            return builder;
        }

        /// <summary>
        /// Returns the first restriction on the license that is a T, including a subclass of T,
        /// since OfType matches by assignability. Only when none exists does it create one with an
        /// Id from IdGenerator.Create(typeof(T).Name, 5) and add it. This find-or-create step is
        /// why WithTrialDays(30) followed by WithMaximumRunCount(5) leaves a single
        /// TrialRestriction holding both values.
        /// </summary>
        private static T AddRestriction<T> (this ILicense license) where T : Restriction, new() {
            var restriction = license.Restrictions.OfType < T > ().FirstOrDefault();

            if (restriction == null) {
                restriction = new T() {
                    Id = IdGenerator.Create(typeof (T).Name, 5)
                };

                license.Restrictions.Add(restriction);
            }

            return restriction;
        }
    }
}
