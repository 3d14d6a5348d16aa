namespace Torsavex.Licensing
{
    using System;
    using App.Licensing;

    /// <summary>
    ///		Constrains the validity of a license to a certain system hardware encoded as Base-32 string.
    /// </summary>
    public class HardwareRestriction : Restriction
    {
        // Fields
        string hardwareKey;
        byte[] data;

        // Properties

        /// <summary>
        ///		Name of the restriction.
        /// </summary>
        public override string Name
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return "Hardware"; }
        }

        /// <summary>
        ///		Hardware key in base-32 encoding to which the validity of the license is limited.
        /// </summary>
        public string HardwareKey
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get HardwareKey");
                return this.hardwareKey;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.hardwareKey = value; }
        }

        /// <summary>
        ///		Additional license data.
        /// </summary>
        public byte[] Data
        {
            [System.Diagnostics.DebuggerStepThrough]
            get {
                this.Notify(Name, "Get Data");
                return this.data;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.data = value; }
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
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            
            // The system information service is mandatory; without it the check throws rather than
            // returning Invalid.
            ISystemInformation hw = (ISystemInformation)context.GetService(typeof(ISystemInformation));
            if (hw == null)
            {
                throw new InvalidOperationException("Required service is offline."); 
            }

            // The hardware comparison is delegated to LicenseValidator built over this device's
            // system information, so the key format rules live there.
            LicenseValidator validate = new LicenseValidator(hw);
            // A null or empty key is passed on unchanged, so whether an unset key passes depends
            // on IsValidHardwareId.
            if (!validate.IsValidHardwareId(this.hardwareKey))
            {
                return ValidationResult.Invalid;
            }
            
            return base.Validate(context, type, instance);
        }
    }
}
