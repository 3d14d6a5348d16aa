using System;
using System.Collections.Generic;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Specifies configuration for the license usage reporting operation.
    /// </summary>
    public class LicenseUsageReportOptions
    {
        private LicenseReportOptions _license;
        private EnvironmentReportOptions _environment;
        private SystemReportOptions _system;
        private NetworkReportOptions _network;
        private string _encryptionKey;
        private IEncoding _encoding;
        private bool _formatted;
        


        /// <summary>
        /// Gets or sets the license usage report options.
        /// </summary>
        public LicenseReportOptions License
        {
            get { return _license; }
            set { _license = value; }
        }

   
        /// <summary>
        /// Gets or sets the environment usage report options.
        /// </summary>
        public EnvironmentReportOptions Environment
        {
            get { return _environment; }
            set { _environment = value; }
        }


        /// <summary>
        /// Gets or sets the system usage report options.
        /// </summary>
        public SystemReportOptions System
        {
            get { return _system; }
            set { _system = value; }
        }

     
        /// <summary>
        /// Gets or sets the network report options.
        /// </summary>
        public NetworkReportOptions Network
        {
            get { return _network; }
            set { _network = value; }
        }
        

        /// <summary>
        /// Gets or sets the encryption key used to encrypt the report data.
        /// </summary>
        public string EncryptionKey
        {
            get { return _encryptionKey; }
            set { _encryptionKey = value; }
        }


        /// <summary>
        /// Gets or sets the encoding that will be used to encode the report data.
        /// </summary>
        public IEncoding EncryptionEncoding
        {
            get { return _encoding; }
            set { _encoding = value; }
        }


        public bool Formatted
        {
          get { return _formatted; }
          set { _formatted = value; }
        }


        /// <summary>
        /// Initializes an instance of the <see cref="LicenseUsageReportOptions"/> class.
        /// </summary>
        public LicenseUsageReportOptions()
        {
            // The encryption key and encoding stay null until the caller sets them.
            License = new LicenseReportOptions();
            Environment = new EnvironmentReportOptions();
            System = new SystemReportOptions();
            Network = new NetworkReportOptions();
        }
    }


    /// <summary>
    /// Specifies the license usage report options.
    /// </summary>
    public class LicenseReportOptions
    {
        private bool _collectFeaturesAccess;
        private bool _collectFieldsAccess;
        private bool _collectRestrictionsAccess;
        private List<string> _collectMembers;


        /// <summary>
        /// Gets or sets a boolean indicating whether feature access should be reported on or not.
        /// </summary>
        public bool CollectFeaturesAccess
        {
            get { return _collectFeaturesAccess; }
            set { _collectFeaturesAccess = value; }
        }


        /// <summary>
        /// Gets or sets a boolean indicating whether posession or aquisition of fields should be reported on or not.
        /// </summary>
        public bool CollectFieldsAccess
        {
            get { return _collectFieldsAccess; }
            set { _collectFieldsAccess = value; }
        }


        /// <summary>
        /// Gets or sets a boolean indicating whether restriction assertion success or failures should be reported on or not.
        /// </summary>
        public bool CollectRestrictionsAccess
        {
            get { return _collectRestrictionsAccess; }
            set { _collectRestrictionsAccess = value; }
        }


        /// <summary>
        /// Gets or sets the list of members that should be reported on.
        /// </summary>
        public List<string> CollectMembers
        {
            get { return _collectMembers; }
            set { _collectMembers = value; }
        }


        /// <summary>
        /// Initializes an instance of the <see cref="LicenseReportOptions"/> class.
        /// </summary>
        public LicenseReportOptions()
        {
            CollectFeaturesAccess = true;
            CollectFieldsAccess = true;
            CollectRestrictionsAccess = true;
            CollectMembers = new List<string>();
        }
    }
}
