using System;
using System.Collections.Generic;
using App.Licensing;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Extension of the LicenseManager class which instantiates StringLicense licenses from license strings.
    /// </summary>
    public class StringLicenseManager : ICreateCustomRestriction, ICreateCustomSignatureProvider
    {
        private ILicenseFactory _createCustomRestriction;

        private ISignatureProvider _createCustomSignatureProvider;
        private ILicenseContext _licenseContext;

        /// <summary>
        /// Internal class providing the StringLicense specific ILicenseFactory instance.
        /// </summary>
        private sealed class ManagerLicenseFactory : LicenseFactory
        {
            private StringLicenseManager _owner;
            private Type _type;
            private object _instance;

            /// <summary>
            /// Initializes a new instance of the <see cref="ManagerLicenseFactory"/> class.
            /// </summary>
            /// <param name="owner">The owner.</param>
            /// <param name="type">The type.</param>
            /// <param name="instance">The instance.</param>
            /// <exception cref="ArgumentNullException">owner</exception>
            public ManagerLicenseFactory(StringLicenseManager owner, Type type, object instance)
            {
                // Only owner is required; type and instance may be null and are stored without
                // checks.
                if (owner == null)
                {
                    throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(1820), 60764));
                }
                _owner = owner;
                _type = type;
                _instance = instance;
            }

            /// <summary>
            /// Creates a restriction.
            /// </summary>
            /// <param name="typeName">Name of the type.</param>
            /// <returns></returns>
            public override Restriction CreateRestriction(string typeName)
            {
                // An explicitly assigned LicenseFactory is tried first; the
                // CreateCustomRestriction event is raised only when no factory is set or it
                // returns null.
                if (_owner.LicenseFactory != null)
                {
                    var nsgwRestriction = _owner.LicenseFactory.CreateRestriction(typeName);
                    if (nsgwRestriction != null)
                    {
                        return nsgwRestriction;
                    }
                }
                {
                  var i = new CreateCustomRestrictionEventArgs(typeName);
                  _owner.RaiseCustomRestriction(i);
                  if (i.Restriction != null)
                  {
                    {
                      return i.Restriction;
                    }
                  }
                }
              
                // Null here means neither the factory nor any event handler knew the type name;
                // how that is handled is up to the loader.
                return null;
            }

            /// <summary>
            /// Creates a signature provider.
            /// </summary>
            /// <param name="publicKey">The public key.</param>
            /// <returns></returns>
            public override ISignatureProvider CreateSignatureProvider(string publicKey)
            {
                // Same order as for restrictions: the assigned factory first, then the
                // CreateCustomSignatureProvider event.
                if (_owner.LicenseFactory != null)
                {
                    var x = _owner.LicenseFactory.CreateSignatureProvider(publicKey);
                    if (x != null)
                    {
                        return x;
                    }
                }
                var x1 = new CreateCustomSignatureProviderEventArgs(publicKey);
                _owner.RaiseCustomSignatureProvider(x1);
                if (x1.SignatureProvider != null)
                {
                  return x1.SignatureProvider;
                }

                return null;
            }
        }

        /// <summary>Occurs when [create custom restriction].</summary>
        public event EventHandler<CreateCustomRestrictionEventArgs> CreateCustomRestriction;

        /// <summary>Called when [create custom restriction].</summary>
        /// <param name="ea">The <see cref="CreateCustomRestrictionEventArgs"/> instance containing the event data.</param>
        protected virtual void OnCreateCustomRestriction(CreateCustomRestrictionEventArgs ea)
        {
            // Raising the event with no subscribers leaves the event args untouched, so the
            // factory method returns null.
            if (CreateCustomRestriction != null)
            {
                CreateCustomRestriction(this, ea);
            }
        }

        /// <summary>Raises the [create custom restriction] event.</summary>
        internal void RaiseCustomRestriction(CreateCustomRestrictionEventArgs a)
        {
            OnCreateCustomRestriction(a);
        }

        /// <summary>Occurs when [create custom signature provider].</summary>
        public event EventHandler<CreateCustomSignatureProviderEventArgs> CreateCustomSignatureProvider;

        /// <summary>Called when [create custom signature provider].</summary>
        /// <param name="ea">The <see cref="CreateCustomSignatureProviderEventArgs"/> instance containing the event data.</param>
        protected virtual void OnCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs ea)
        {
            if (CreateCustomSignatureProvider != null)
            {
                CreateCustomSignatureProvider(this, ea);
            }
        }

        /// <summary>Raises the [create custom signature provider] event.</summary>
        internal void RaiseCustomSignatureProvider(CreateCustomSignatureProviderEventArgs a)
        {
            OnCreateCustomSignatureProvider(a);
        }

        /// <summary>
        /// Factory class establishing the relationship between license components and the StringLicense class
        /// </summary>
        public ILicenseFactory LicenseFactory
        {
            get { return _createCustomRestriction; }
            set { _createCustomRestriction = value; }
        }

        /// <summary>
        /// SignatureProvider used to verify StringLicense
        /// </summary>
        public ISignatureProvider SignatureProvider
        {
            get { return _createCustomSignatureProvider; }
            set { _createCustomSignatureProvider = value; }
        }

        /// <summary>
        /// Ensures a valid license context is available in the Validate method.
        /// </summary>
        public ILicenseContext CurrentContext
        {
            get
            {
                // Set lazily on first use, so a context assigned before the first validation is
                // never replaced by the global one.
                if (_licenseContext == null)
                {
                    _licenseContext = LicenseServices.Current.LicenseContext;
                }

                return _licenseContext;
            }
            set
            {
                _licenseContext = value;
            }
        }

        /// <summary>
        /// Determines whether the specified license key is valid.
        /// </summary>
        /// <param name="license">License KEY in the form of [payload]|[signature].</param>
        /// <param name="type">Type.</param>
        /// <param name="instance">Optional instance of the licensed type.</param>
        /// <returns>
        /// true if the specified license key is valid; otherwise, false.
        /// </returns>
        public bool IsValid(string license, Type type = null, object instance = null)
        {
            // Every exception is turned into false, including ArgumentNullException for a null key
            // and signature or restriction failures.
            try
            {
                return Validate(license, type, instance) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Validate the specified license key and return the first valid StringLicense
        /// </summary>
        /// <param name="licenseKey">License KEY in the form of [payload]|[signature].</param>
        /// <param name="type">Type.</param>
        /// <param name="instance">Optional instance of the licensed type.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">licenseKey</exception>
        public StringLicense Validate(string licenseKey, Type type = null, object instance = null)
        {
            //Perform basic check
            if (licenseKey == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(1842), 58790));
            }
            //Load the license key
            var loader = new LicenseLoader(new ManagerLicenseFactory(this, type, instance));
            // Loading must come first because the signature check below needs loader.Content,
            // loader.Signature and possibly loader.SignatureProvider.
            loader.Load(licenseKey);
            {
                //Get the currrent signature provider
                var provider = SignatureProvider;
                if (provider == null)
                {
                    //first try the strong name signature of the type
                    var strongNameSignature = LicenseValidatorBase.GetStrongNameSignature(type);
                    // A strong name signature on the licensed type takes precedence over whatever
                    // provider the license key itself declares.
                    if (strongNameSignature != null) // type KeyPair should always be checked first
                    {
                        provider = strongNameSignature;
                        // When the loaded provider accepts RSA keys, it keeps its own algorithm
                        // but is given the strong name key pair, so the key comes from the type
                        // while the provider comes from the license key.
                        if (loader.SignatureProvider is IRSAKeys)
                        {
                            var rsaSigProvider = loader.SignatureProvider as IRSAKeys;
                            rsaSigProvider.KeyPair = strongNameSignature.KeyPair;
                            provider = loader.SignatureProvider;
                        }
                    }
                    else
                    {
                        provider = loader.SignatureProvider;
                    }
                    if (provider == null)
                    {
                        throw PredefinedOutcomes.NoSignature.ToException(null);
                    }
                    // The chosen provider is cached on the manager, so later calls skip this
                    // selection even when they pass a different type or license key.
                    SignatureProvider = provider;
                }
                // The public key is checked on every call, including when the provider came from
                // the cache or was assigned directly.
                LicenseValidatorBase.CheckPublicKey(provider);
                //And check the license signature
                if (!provider.VerifyData(loader.Content, loader.Signature))
                {
                    //Does the signature match?
                    throw PredefinedOutcomes.InvalidSignature.ToException(null);
                }
            }
            // The context is read once per call, so every license in the loop is checked against
            // the same context even if CurrentContext is reassigned meanwhile.
            var currentContext = CurrentContext;
            var failures = new List<ValidationOutcome>();
            //Test the individual licenses
            foreach (var license in LicenseFilter.Filter(loader.Licenses, type))
            {
                // The cast assumes the loader only produces StringLicense instances; any other
                // license type throws InvalidCastException.
                var stringLicense = (StringLicense)license;
                var outcome = LicenseValidatorBase.ValidateLicense(stringLicense, currentContext, type, instance);
                if (outcome.IsSuccess())
                {
                    //If the restriction is met, break out and serve the license
                    return stringLicense;
                }
                //Add the restriction failure to the failure collection
                failures.Add(outcome);
            }
            //Serve the exception that bests describes the license failures
            if (failures.Count == 1)
            {
                throw failures[0].ToException(null);
            }
            // Several failures are merged into one exception so that no individual reason is lost.
            if (failures.Count > 1)
            {
                throw LicenseValidatorBase.CreateMultipleLicenseException(failures);
            }
            //There are no licenses
            throw PredefinedOutcomes.AssemblyNotLicensed.ToException(null);
        }
    }
}
