/*
 * Holds the data of one license built from a license text: its key, dates, type, site count,
 * licensee, product, and lists of assemblies, components, features, fields and restrictions. All
 * three constructors end in the three-argument one, which rejects a null text and then calls
 * Initialize to store the key, optional type and object, and fresh empty collections. Trial and
 * beta status are not stored but looked up by name among the restrictions on each read. Dispose,
 * whether called directly or from the finalizer, clears only the key, type and instance, so the
 * other properties stay readable afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Dynamic;
using System.Collections;
using App.Licensing;

namespace Torsavex.Licensing
{
    public class StringLicense : ILicense
    {
        public static int DefaultMaskSize = 1;
        private string id;
        private string licenseKey;
        private Type type;
        private object instance;
        /// <summary>
        /// Set by the field initializer when the object is created, before any constructor body
        /// runs, and exposed read-only through Timestamp.
        /// </summary>
        private System.DateTime timestamp = DateTime.UtcNow;
        private DateTime? issueDate;
        private DateTime? expireDate;
        private DateTime? supportExpireDate;
        private string licenseType;
        private int? sites;
        private Licensee licensee;
        private Product product;
        private List<string> components;
        private List<string> assemblies;
        private ICollection<Feature> features;
        private ICollection<Field> fields;
        private RestrictionCollection restrictions;

        public string LicenseKey
        {
            get { return licenseKey; }
        }

        /// <summary>
        /// Passes an empty string, which gets past the null check, so the result has an empty key
        /// and empty collections.
        /// </summary>
        public StringLicense()
            : this(string.Empty)
        {
        }

        internal StringLicense(string licenseText)
            : this(licenseText, null, null)
        {
        }

        internal StringLicense(string lt, Type t, object o)
        {

            // The check runs before Initialize, so a null text throws before any field but the
            // timestamp is set, while an empty string is accepted.
            if (lt == null)
            {

                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(2285), 63396));
            }

            Initialize(lt, t, o);
        }

        ~StringLicense()
        {
            // Call the private Dispose(bool) helper and indicate 
            // that we are not disposing 
            Dispose(false);
        }

        public void Dispose()
        {

            // Call the Dispose(bool) helper and indicate 
            // that we are explicitly disposing 
            Dispose(true);
            // Tell the garbage collector that the object doesn't require finalization
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not read, so explicit disposal and finalization do the same work.
        /// </summary>
        private void Dispose(bool disposing)
        {
            licenseKey = null;
            type = null;
            instance = null;
        }

        private void Initialize(string licenseText, Type t, object o)
        {

            licenseKey = licenseText;
            components = new List<string>();
            type = t;
            instance = o;
            assemblies = new List<string>();
            features = new List<Feature>();
            fields = new List<Field>();
            // The collection is given this license, so it keeps a reference back to its owner.
            restrictions = new RestrictionCollection(this);
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public DateTime? IssueDate
        {
            get { return issueDate; }
            set { issueDate = value; }
        }

        public DateTime? ExpireDate
        {
            get { return expireDate; }
            set { expireDate = value; }
        }
        
        public DateTime? SupportExpireDate
        {
            get { return supportExpireDate; }
            set { supportExpireDate = value; }
        }
        
        public bool IsTrial
        {
            // True only when FindRestriction returns a restriction for the looked-up name, so
            // adding or removing that restriction changes the result.
            get { return restrictions.FindRestriction(StringDecryptor.Decrypt(ResourceStrings.GetString(2312), 62815)) != null; }
        }
        
        public bool IsBeta
        {
            get { return restrictions.FindRestriction(StringDecryptor.Decrypt(ResourceStrings.GetString(2328), 61372)) != null; }
        }
        
        public string Type
        {
            get { return licenseType; }
            set { licenseType = value; }
        }

        public int? Sites
        {
            get { return sites; }
            set { sites = value; }
        }

        public Licensee Licensee
        {
            get { return licensee; }
            set { licensee = value; }
        }

        public Product Product
        {
            get { return product; }
            set { product = value; }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers add or remove entries in place, and
        /// with no setter the list itself cannot be replaced.
        /// </summary>
        public ICollection<string> Assemblies
        {
            get { return assemblies; }
        }

        public ICollection<string> Components
        {
            get { return components; }
        }

        public ICollection<Feature> Features
        {
            get { return features; }
        }

        public ICollection<Field> Fields
        {
            get { return fields; }
        }

        public ICollection<Restriction> Restrictions
        {
            // Exposes the same collection that IsTrial and IsBeta search, so edits made through it
            // change those flags.
            get { return restrictions; }
        }
    }
}
