/*
 * Counts how often licensed fields, features and restrictions are used for each license key, and
 * builds a usage report tree. UsageTracker keeps one UsageBucket per key, created by the first
 * RegisterLicense or RegisterError call for that key. Update notifications from Field, Feature or
 * Restriction senders then find that bucket and bump a UsageRecord stored under a UsageKey of type
 * name and member name. The tracker's own reads and writes of its map and of bucket dictionaries
 * all happen under one lock object. UsageReport builds its sections into a node, nests that node
 * under a header node, and turns the result into a string only when Content is first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Torsavex.Licensing;

namespace App.Licensing
{
    /// <summary>
    /// Usage is counted only for keys that were registered earlier, so RegisterLicense or
    /// RegisterError must run before Update for that key, or those notifications are dropped.
    /// </summary>
    internal sealed class UsageTracker : LicenseListenerBase, IObjectListener
    {
        /// <summary>
        /// Guards both the key map and the Fields, Features and Restrictions dictionaries inside
        /// every bucket.
        /// </summary>
        private object _lock;
        private Dictionary<string, UsageBucket> _dictionary;

        public IEnumerable<UsageBucket> Buckets
        {
            get
            {
                // Hands out a copied list, so later registrations do not change or break a
                // caller's enumeration of the result.
                lock(_lock)
                    return new ReadOnlyCollection<UsageBucket>(new List<UsageBucket>(_dictionary.Values)); 
            }
        }

        public UsageTracker()
        {
            _lock = new object();
            _dictionary = new Dictionary<string, UsageBucket>();
        }

        public override void RegisterLicense(string key, ILicense license)
        {
            if (license == null)
                return;

            lock(_lock)
            {
                // The first registration for a key wins; a later license or error for the same key
                // is ignored, and a null key makes the dictionary throw ArgumentNullException.
                if (_dictionary.ContainsKey(key))
                    return;
                
                var audit = new UsageBucket();
                audit.License = license;
                _dictionary.Add(key, audit);
            }
        }

        public override void RegisterError(string key, Exception exception)
        {
            if (exception == null)
                return;

            lock (_lock)
            {
                if (_dictionary.ContainsKey(key))
                    return;

                var audit = new UsageBucket();
                audit.Error = exception;
                _dictionary.Add(key, audit);
            }
        }


        public void Update(IObservableObject sender, params object[] args)
        {
            // Expects exactly three strings: the type name, the member name, then the bucket key;
            // a non-string element throws InvalidCastException on the cast.
            if (args.Length != 3)
                return;

            var code = (string)args[0];
            var s1 = (string)args[1];
            var s2 = (string)args[2];

            // The sender's runtime type picks which bucket dictionary is updated; any other sender
            // type is ignored.
            if(sender is Field)
                ModifyField(s2, code, s1);
            else if(sender is Feature)
                ModifyFeature(s2, code, s1);
            else if(sender is Restriction)
                ModifyRestriction(s2, code, s1);
        }

        private void ModifyField(string key, string code, string memberName)
        {
            lock (_lock)
            {
                var audit = GetAudit(key);
                if(audit == null)
                    return;
                
                var id = new UsageKey(code, memberName);

                // A record is created with a count of zero on first sight, so the RecordUse call
                // below brings it to one.
                if(!audit.Fields.TryGetValue(id, out var item))
                {
                    item = new UsageRecord(id.TypeName, id.MemberName);

                    audit.Fields.Add(id, item);
                }


                item.RecordUse();
            }
        }

        private void ModifyFeature(string key, string code, string memberName)
        {
            lock(_lock)
            {
                var audit = GetAudit(key);
                if(audit == null)
                    return;

                var id = new UsageKey(code, memberName);

                if(!audit.Features.TryGetValue(id, out var item))
                {
                    item = new UsageRecord(id.TypeName, id.MemberName);

                    audit.Features.Add(id, item);
                }

                item.RecordUse();
            }
        }

        private void ModifyRestriction(string key, string code, string memberName)
        {
            lock(_lock)
            {
                var audit = GetAudit(key);
                if(audit == null)
                    return;

                var id = new UsageKey(code, memberName);

                if(!audit.Restrictions.TryGetValue(id, out var item))
                {
                    item = new UsageRecord(id.TypeName, id.MemberName);

                    audit.Restrictions.Add(id, item);
                }


                item.RecordUse();
            }
        }

        /// <summary>
        /// Callers must already hold _lock; a null key returns null instead of letting the
        /// dictionary throw.
        /// </summary>
        private UsageBucket GetAudit(string key)
        {
            if(key == null)
                return null;

            return _dictionary.TryGetValue(key, out var audit) ? audit : null;
        }

        public override string ComputeDigest(string data)
        {
            // Null and empty input both map to an empty string without hashing.
            if (string.IsNullOrEmpty(data))
                return string.Empty;

            // The hash runs over the UTF-8 bytes of the input, and the resulting bytes are
            // returned as Base64 text.
            var digester = new GuidGenerator(0);
            var bytes = Encoding.UTF8.GetBytes(data);
            digester.ComputeHash(bytes, 0, bytes.Length);
            return Convert.ToBase64String(digester.Bytes);
        }
    }

    internal sealed class UsageRecord
    {
        private DateTime _startDate;
        private DateTime? _endDate;
        private string _typeName;
        private string _memberName;
        private int _invocationCount;


        public string TypeName
        {
            set { _typeName = value; }
        }


        public string MemberName
        {
            get { return _memberName; }
            set { _memberName = value; }
        }


        public int UseCount
        {
            get { return _invocationCount; }
            set { _invocationCount = value; }
        }


        public DateTime FirstUsedUtc
        {
            get { return _startDate; }
        }


        public DateTime? LastUsedUtc
        {
            get { return _endDate; }
        }


        /// <summary>
        /// Null until a second use; for example, uses at 10:00:00 and 10:00:05 give a five-second
        /// span.
        /// </summary>
        public TimeSpan? Duration
        {
            get
            {

                if(_endDate.HasValue)
                    return _endDate.Value - _startDate;
                return null;
            }
        }


        public UsageRecord(string code, string memberName)
        {
            if(code == null)
                throw new ArgumentNullException("memberType");
            

            if(memberName == null)
                throw new ArgumentNullException("memberName");

            TypeName = code;
            MemberName = memberName;
        }


        /// <summary>
        /// The first call stamps the start time and every later call moves the end time; after
        /// three calls UseCount is 3, the start is the first call and the end is the third.
        /// </summary>
        public void RecordUse()
        {
            if(UseCount == 0)
                _startDate = DateTime.UtcNow;
            else
                _endDate = DateTime.UtcNow;

            UseCount++;
        }
    }

    /// <summary>
    /// Serves as a dictionary key; Dictionary's default comparer calls the IEquatable Equals below.
    /// </summary>
    internal readonly struct UsageKey : IEquatable<UsageKey>
    {
        public readonly string TypeName;
        public readonly string MemberName;

        public UsageKey(string code, string memberName)
        {
            if(code == null)
                throw new ArgumentNullException("code");

            if(memberName == null)
                throw new ArgumentNullException("memberName");

            this.TypeName = code;
            this.MemberName = memberName;
        }

        public bool Equals(UsageKey id)
        {
            // Both names must match exactly, using ordinal comparison.
            return string.Equals(TypeName, id.TypeName) && string.Equals(MemberName, id.MemberName);
        }

        public override int GetHashCode()
        {
            // XOR makes swapped pairs such as (A, B) and (B, A) hash alike, but Equals still tells
            // them apart.
            return UtilityHelpers.ComputeHash(TypeName) ^ UtilityHelpers.ComputeHash(MemberName);
        }
    }

    /// <summary>
    /// Holds the license or error that created it plus three usage maps, which UsageTracker fills
    /// and reads only under its lock.
    /// </summary>
    internal sealed class UsageBucket
    {
        private ILicense _license;
        private Exception _exception;
        private readonly Dictionary<UsageKey, UsageRecord> _features;
        private readonly Dictionary<UsageKey, UsageRecord> _restrictions;
        private readonly Dictionary<UsageKey, UsageRecord> _fields;

        public ILicense License
        {
            get { return _license; }
            set { _license = value; }
        }

        public Exception Error
        {
            set { _exception = value; }
        }

        public Dictionary<UsageKey, UsageRecord> Fields
        {
            get { return _fields; }
        }

        public Dictionary<UsageKey, UsageRecord> Features
        {
            get { return _features; }
        }

        public Dictionary<UsageKey, UsageRecord> Restrictions
        {
            get { return _restrictions; }
        }

        public UsageBucket()
        {
            _fields = new Dictionary<UsageKey, UsageRecord>();
            _features = new Dictionary<UsageKey, UsageRecord>();
            _restrictions = new Dictionary<UsageKey, UsageRecord>();
        }
    }

    internal sealed class UsageReport : Report
    {
        private LicenseUsageReportOptions _options;
        private ObjectNode _xml;
        private string _content;

        /// <summary>
        /// Caches the serialized text; Build must run first, because _xml is null until then, and
        /// Build clears the cache so a rebuild is serialized again.
        /// </summary>
        public override string Content
        {
          get
          {
            if (_content == null)
              _content = _xml.ToString();
            return _content;
          }
        }


        public override string BaseAddress
        {
            get { return "https://activation.licensecube.io/api/reports"; }
        }

        internal ObjectNode Document
        {
            get { return _xml; }
        }


        public UsageReport(LicenseUsageReportOptions options) : base("Usage")
        {
            if(options == null)
                throw new ArgumentNullException("options");

            _options = options;
        }

        /// <summary>
        /// Sections are written into a fresh body node, and only then wrapped, so Document and
        /// Content always see the header-wrapped tree after this returns.
        /// </summary>
        public override void Build()
        {
            _xml = new ObjectNode();
            _xml.Compact = _options.Formatted;
            _content = null;

            BuildProperties();
            BuildLicense();
            BuildEnvironment();
            BuildSystem();

            var header = BuildHeader();
            // The whole body becomes the value of a single pair inside the header, so the sections
            // end up nested one level below the header entries.
            header.Add(new JsonPair(StringDecryptor.Decrypt(ResourceStrings.GetString(29262), 58303), _xml));
            _xml = header;
        }

        private ObjectNode BuildHeader()
        {
            var xml = new ObjectNode { Compact = _options.Formatted };

            xml.AddEntry("ApplicationId", StringDecryptor.Decrypt(ResourceStrings.GetString(29229), 58350));
            xml.AddEntry("L3Version", Report.FormatVersion);
            // The base report's date is used when set; otherwise the time of this build is used.
            xml.AddEntry("CollectedDate", Date.HasValue ? Date.GetValueOrDefault() : DateTime.UtcNow);

            return xml;
        }

        private void BuildProperties()
        {
            // Every section catches and discards its own exceptions, so a failing section is left
            // out and the remaining sections are still built.
            try
            {
                _xml.AddEntry("Properties", Properties);

            }
            catch
            {
                // ignored
            }
        }
        

        private void BuildLicense()
        {
            try
            {
                new LicenseReportWriter(_xml, _options.License).Collect();
            }
            catch
            {
                // ignored
            }
        }


        private void BuildEnvironment()
        {
            try
            {
                new EnvironmentReporter2(_xml, _options.Environment).Collect();
            }
            catch
            {
                // ignored
            }
        }


        private void BuildSystem()
        {
            try
            {
                new SystemReportWriter(_xml, _options.System).Collect();
            }
            catch
            {
                // ignored
            }
        }
    }
}
