/*
 * Validates an XML licence document in three stages. It parses the document with a reader whose
 * factory defers to this manager's LicenseFactory, settles on a signature provider and verifies
 * the signature, then tries each licence that applies to the requested type against the current
 * context. The provider chosen on the first call is stored in SignatureProvider and reused on
 * later calls, so the key settled first governs every later document. The context is resolved
 * lazily from LicenseServices and kept.
 */
using System;
using System.Collections.Generic;
using App.Licensing;

namespace Torsavex.Licensing
{
    /// <summary>
    /// The XML twin of <see cref="StringLicenseManager"/>: reads a licence document through
    /// <see cref="LicenseFileReader"/>, checks its signature, then validates each licence.
    /// </summary>
    public class XmlLicenseManager
    {
        /// <summary>
        /// Null until it is first read or set; the getter then fills it from the shared
        /// LicenseServices context.
        /// </summary>
        private ILicenseContext _licenseContext;

        /// <summary>
        /// Reads the owner's LicenseFactory on every call, so a factory assigned after construction
        /// still takes effect. With none set, restrictions and providers resolve to null, while
        /// fields and features use the base LicenseFactory.
        /// </summary>
        private sealed class ManagerLicenseFactory : LicenseFactory
        {
            private readonly XmlLicenseManager _owner;

            public ManagerLicenseFactory(XmlLicenseManager owner)
            {
                _owner = owner;
            }

            public override Restriction CreateRestriction(string typeName)
            {
                return _owner.LicenseFactory?.CreateRestriction(typeName);
            }

            public override ISignatureProvider CreateSignatureProvider(string name)
            {
                return _owner.LicenseFactory?.CreateSignatureProvider(name);
            }
        }

        /// <summary>
        /// Optional. When it is null, restriction and provider names in the document resolve to
        /// null.
        /// </summary>
        public ILicenseFactory LicenseFactory { get; set; }

        /// <summary>
        /// When preset, this provider alone verifies signatures. When null, Validate picks one and
        /// stores it here.
        /// </summary>
        public ISignatureProvider SignatureProvider { get; set; }

        public ILicenseContext CurrentContext
        {
            get { return _licenseContext ?? (_licenseContext = LicenseServices.Current.LicenseContext); }
            set { _licenseContext = value; }
        }

        /// <summary>
        /// Returns the first licence of the document that passes; throws a
        /// <see cref="TorsavexLicenseException"/> when none does.
        /// </summary>
        public XmlLicense Validate(string license, Type type = null, object instance = null)
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            // Parse must run first, because the reader's SignatureProvider, SignatureBytes,
            // Document and Licenses are all read after it.
            var reader = new LicenseFileReader(new ManagerLicenseFactory(this));
            reader.Parse(license);

            var provider = SignatureProvider;
            if (provider == null)
            {
                // A strong-name key on the type's assembly takes precedence. If the document named
                // a provider with RSA keys, the strong-name pair is copied into it and that
                // provider verifies; otherwise the strong-name signature verifies directly.
                var strongNameSignature = LicenseValidatorBase.GetStrongNameSignature(type);
                if (strongNameSignature != null)
                {
                    provider = strongNameSignature;
                    if (reader.SignatureProvider is IRSAKeys rsaSigProvider)
                    {
                        rsaSigProvider.KeyPair = strongNameSignature.KeyPair;
                        provider = reader.SignatureProvider;
                    }
                }
                else
                {
                    provider = reader.SignatureProvider;
                }
                // With neither a strong name nor a provider in the document, validation fails
                // before any signature check.
                if (provider == null)
                    throw PredefinedOutcomes.NoSignature.ToException(null);
                SignatureProvider = provider;
            }
            // Runs on every call, whether the provider was cached or just chosen.
            LicenseValidatorBase.CheckPublicKey(provider);
            // The signature covers the document as re-serialized by XmlLicenseNodeSerializer, not
            // the raw string. A document without signature bytes fails exactly like one with a bad
            // signature.
            if (reader.SignatureBytes == null ||
                !provider.VerifyData(new XmlLicenseNodeSerializer().Serialize(reader.Document), reader.SignatureBytes))
                throw PredefinedOutcomes.InvalidSignature.ToException(null);

            var currentContext = CurrentContext;
            var failures = new List<ValidationOutcome>();
            // Only licences that apply to type are tried, in document order. The first one that
            // passes is returned, and later ones are never checked.
            foreach (var item in LicenseFilter.Filter(reader.Licenses, type))
            {
                var xmlLicense = (XmlLicense)item;
                var outcome = LicenseValidatorBase.ValidateLicense(xmlLicense, currentContext, type, instance);
                if (outcome.IsSuccess())
                    return xmlLicense;
                failures.Add(outcome);
            }
            // A single failure rethrows its own outcome and several are combined into one
            // exception. No failures at all means no licence applied to the type's assembly.
            if (failures.Count == 1)
                throw failures[0].ToException(null);
            if (failures.Count > 1)
                throw LicenseValidatorBase.CreateMultipleLicenseException(failures);
            throw PredefinedOutcomes.AssemblyNotLicensed.ToException(null);
        }
    }
}
