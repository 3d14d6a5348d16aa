namespace Torsavex.Licensing
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///		Constrains the validity of a license to a certain domain.
    /// </summary>
    public class DomainRestriction : Restriction
    {
        // Fields
        string domain;
        string role;

        // Properties

        /// <summary>
        ///		Name of the restriction.
        /// </summary>
        public override string Name
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return "Domain"; }
        }

        /// <summary>
        ///		Security domains/realms to which the validity of the license is limited.
        /// </summary>
        public string Domain
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get Domain");
                return this.domain;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.domain = value; }
        }

        /// <summary>
        ///		Active Directory roles to which the validity of the license is limited.
        /// </summary>
        public string Role
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get Role");
                return this.role;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.role = value; }
        }


        // Methods

        /// <summary>
        ///		Checks the restriction.
        /// </summary>
        /// <param name="context">
        ///		License context information.
        /// </param>
        /// <param name="type">
        ///		Type.
        /// </param>
        /// <param name="instance">
        ///		Instance.
        /// </param>
        /// <returns>
        ///		Result of the validation.
        /// </returns>
        public override ValidationResult Validate(ILicenseContext context, Type type, object instance)
        {
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            // The network service is required even when no domain is set, so a missing service
            // throws before the empty-domain shortcut below.
            INetworkInformation net = (INetworkInformation)context.GetService(typeof(INetworkInformation));
            if (net == null) {
                throw new InvalidOperationException("Required service is offline.");
            }

            IEnumerable<string> networkDomains = net.NetworkDomains;

            // nothing specified, so it is valid on all computers
            if (string.IsNullOrEmpty(this.domain))
                return base.Validate(context, type, instance);

            // A null domain list from the service is treated as a pass, not a failure.
            if (networkDomains == null)
                return base.Validate(context, type, instance);

            // Both comma and semicolon separate entries, so "a;b,c" yields three names; each is
            // trimmed and compared case-insensitively.
            var domains = this.domain.Split(',', ';');
            int i = 0;
            // The loop stops on the first entry that matches any network domain, leaving i below
            // the length.
            while (i < domains.Length)
            {
                string role = domains[i];
                if (role != null)
                {
                    role = role.Trim();
                    bool hasRoleInADDomain = false;
                    foreach (string cDomain in networkDomains)
                    {
                        if (string.Equals(cDomain, role, StringComparison.OrdinalIgnoreCase))
                        {
                            hasRoleInADDomain = true;
                            break;
                        }
                    }
                    if (hasRoleInADDomain)
                        break;
                }
                i++;
            }

            // Reaching the end means no entry matched, for example "x,y" against domains {"z"}
            // gives i == 2 and the license is invalid.
            if (i == domains.Length)
            {
                return ValidationResult.Invalid;
            }
            
            // Every restriction passes through base.Validate last, so checks chained in the base
            // run only after this one succeeds.
            return base.Validate(context, type, instance);
        }
    }
}
