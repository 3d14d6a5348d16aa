namespace Torsavex.Licensing
{
    using System;

  
    /// <summary>
    ///		Constrains the validity of a license to a certain usage.
    /// </summary>
    public class UsageRestriction : Restriction
    {
        // Fields
        string usage;
        string processList;
        Nullable<bool> canRunInVirtualEnvironment;

        // Properties

        /// <summary>
        ///		Name of the restriction.
        /// </summary>
        public override string Name
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return "Usage"; }
        }

        /// <summary>
        ///		Usage to which the validity of the license is limited.
        /// </summary>
        public string Usage
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get Usage");
                return this.usage;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.usage = value; }
        }

        /// <summary>
        ///		List of process(es) to which the validity of the license is limited.
        /// </summary>
        public string ProcessList
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get ProcessList");
                return this.processList;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.processList = value; }
        }

        /// <summary>
        /// Gets or sets a flag that determines if a license should run in a virtual machine.
        /// </summary>
        public Nullable<bool> CanRunInVirtualEnvironment
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get CanRunInVirtualEnvironment");
                return this.canRunInVirtualEnvironment;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.canRunInVirtualEnvironment = value; }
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

            // The environment service is required even when no usage, process or virtual-machine
            // limit is set.
            IEnvironmentInformation env = (IEnvironmentInformation)context.GetService(typeof(IEnvironmentInformation));
            if (env == null)
            {
                throw new InvalidOperationException("Required service is offline."); 
            }
            
            if (!string.IsNullOrEmpty(this.usage)) {
                // check licensed usage mode
                string licensedUsage = env.GetLicenseUsageMode(context);

                // Entries are split on commas and semicolons and trimmed, so "Server; Desktop"
                // matches "desktop".
                string[] students = this.usage.Split(',', ';');
                int i = 0;
                while (i < students.Length) {
                    if (String.Equals(students[i].Trim(), licensedUsage, StringComparison.OrdinalIgnoreCase)) {
                        break;
                    }
                    i++;
                }

                // Only when no entry matched does the loop run to the end and the license fail.
                if (i == students.Length) {
                    return ValidationResult.Invalid;
                }
            }

            if (!string.IsNullOrEmpty(processList))
            {
                // check if current process is allowed to run this library
                var processes = processList.Split(',', ';');
                // The list is matched against the application name reported by the environment,
                // case-insensitively and by exact whole name.
                string appName = env.ApplicationName;
                int i = 0;
                while (i < processes.Length)
                {
                    if (string.Equals(processes[i].Trim(), appName, StringComparison.OrdinalIgnoreCase))
                        break;
                    i++;
                }

                if (i == processes.Length)
                    return ValidationResult.Invalid;
            }

            // A null flag or true allows any environment; only an explicit false rejects a virtual
            // machine.
            if (this.canRunInVirtualEnvironment.HasValue && !this.canRunInVirtualEnvironment.Value && env.IsVirtualEnvironment)
                return ValidationResult.Invalid;

            return base.Validate(context, type, instance);
        }
    }
}
