/*
 * Models a license as comma-separated text and processes bytes with a key. LicenseToken holds an
 * identifier plus optional contact, company, edition, trial and offline settings, and builds its
 * text form lazily. It caches that text until a setter clears the cache. Parse fills a new token
 * from such text. LicenseEntry splits a text at its first comma into a name and a token. Cipher
 * runs strings or bytes through a CryptoEngine built anew on each call, and ObjectCloner copies
 * object graphs by reflection.
 */
namespace App.Licensing
{
    using System;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Every setter nulls serialized, so the next read of Serialized rebuilds the text from the
    /// current fields; the constructors write fields directly, but serialized starts null anyway.
    /// </summary>
    internal sealed class LicenseToken
    {
        /// <summary>
        /// Used by Parse, which then sets Identifier from the first comma-separated part.
        /// </summary>
        internal LicenseToken()
        {
        }

        public LicenseToken(string identifier)
        {
            // A null identifier throws; an empty one is accepted.
            this.identifier = identifier ?? throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(723), 61195));
        }
        public LicenseToken(string identifier, string contact)
        {
            // Contact may be null, in which case Serialized leaves it out.
            this.identifier = identifier ?? throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(676), 60140));
            this.contact = contact;
        }

        private string identifier;

        private string company;

        private string contact;

        private string edition;

        /// <summary>
        /// Cached result of Serialized; null means it is stale or not yet built.
        /// </summary>
        private string serialized;

        private bool trial;

        private bool offline;

        public string Identifier
        {
            get => this.identifier;
            set
            {
                this.identifier = value;
                this.serialized = null;
            }
        }

        public string Company
        {
            get => this.company;
            set
            {
                this.company = value;
                this.serialized = null;
            }
        }

        public string Contact
        {
            get => this.contact;
            set
            {
                this.contact = value;
                this.serialized = null;
            }
        }

        public string Edition
        {
            get => this.edition;
            set
            {
                this.edition = value;
                this.serialized = null;
            }
        }

        /// <summary>
        /// Trial and Offline are write-only and are read only by Serialized.
        /// </summary>
        public bool Trial
        {
            set
            {
                this.trial = value;
                this.serialized = null;
            }
        }

        public bool Offline
        {
            set
            {
                this.offline = value;
                this.serialized = null;
            }
        }

        public string Serialized
        {
            get
            {
                // The text is rebuilt only while the cache is null, so repeated reads return the
                // same string instance.
                if ((this.serialized == null))
                {
                    StringBuilder builder = new StringBuilder();
                    // The identifier goes first with no key, matching Parse, which takes part 0 as
                    // the identifier.
                    _ = builder.Append(this.identifier);
                    // Contact is written only when non-empty, while company and edition are
                    // written whenever non-null, with an empty value swapped for a fixed text.
                    if ((string.IsNullOrEmpty(this.contact) == false))
                    {
                        // The same piece, ResourceStrings entry 1382, precedes each keyed setting.
                        _ = builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(1382), 63102));
                        _ = builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(1409), 58317));
                        _ = builder.Append(this.contact);
                    }

                    if ((this.company != null))
                    {
                        _ = builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(1382), 63102));
                        _ = builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(1377), 62003));
                        _ = builder.Append(this.company.Length == 0 ? StringDecryptor.Decrypt(ResourceStrings.GetString(1350), 60072) : this.company);
                    }

                    if ((this.edition != null))
                    {
                        _ = builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(1382), 63102));
                        _ = builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(1360), 62516));
                        _ = builder.Append(this.edition.Length == 0 ? StringDecryptor.Decrypt(ResourceStrings.GetString(1282), 59543) : this.edition);
                    }

                    // Trial and offline add a single piece only when true; false leaves no trace,
                    // and a parsed token then keeps the default false.
                    if ((this.trial == true))
                    {
                        _ = builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(1303), 60696));
                    }

                    if ((this.offline == true))
                    {
                        _ = builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(1246), 57615));
                    }

                    this.serialized = builder.ToString();
                }

                return this.serialized;
            }
        }

        public static LicenseToken Parse(string text)
        {
            string[] parts;
            // Null and empty text throw different exception types.
            if ((text == null))
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(1131), 61614));
            }

            if ((text.Length == 0))
            {
                throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(1136), 59513));
            }

            LicenseToken value = new LicenseToken();
            // The text is split at every comma, so a value that contains a comma breaks into extra
            // parts. For example "ID1, k=v" gives the identifier "ID1" and the pair ["k","v"].
            parts = text.Split(',');
            for (int index = 0; (index < parts.Length); ++index)
            {
                // Only the ends of each part are trimmed, so spaces around '=' stay inside the
                // name or the value.
                string part = parts[index].Trim();
                if ((index == 0))
                {
                    value.Identifier = part;
                    continue;
                }

                // A part with no '=' or more than one throws. A trailing comma also throws: "ID1,"
                // yields an empty part that splits into one element.
                string[] pair = part.Split('=');
                if ((pair.Length != 2))
                {
                    throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(998), 62609));
                }

                // The name is lowercased, so keys match without regard to case while values are
                // kept as written. Unknown keys are ignored, and a repeated key overwrites the
                // earlier value.
                string name = pair[0].ToLowerInvariant();
                // Company is accepted under either of two key texts.
                if ((name == StringDecryptor.Decrypt(ResourceStrings.GetString(959), 58230)))
                    value.Contact = pair[1];
                else if ((name == StringDecryptor.Decrypt(ResourceStrings.GetString(905), 61238))
                            || (name == StringDecryptor.Decrypt(ResourceStrings.GetString(915), 62495)))
                    value.Company = pair[1];
                else if ((name == StringDecryptor.Decrypt(ResourceStrings.GetString(888), 61467)))
                    value.Edition = pair[1];
                else if ((name == StringDecryptor.Decrypt(ResourceStrings.GetString(815), 61192)))
                {
                    string trial = pair[1];
                    // Trial becomes true only when the value equals a fixed text, ignoring case;
                    // any other value sets it false instead of throwing.
                    value.Trial = ((StringDecryptor.Decrypt(ResourceStrings.GetString(742), 61405)).Equals(trial, StringComparison.OrdinalIgnoreCase) == true);
                }
                else if ((name == StringDecryptor.Decrypt(ResourceStrings.GetString(776), 59235)))
                {
                    string offline = pair[1];
                    value.Offline = ((StringDecryptor.Decrypt(ResourceStrings.GetString(764), 59765)).Equals(offline, StringComparison.OrdinalIgnoreCase) == true);
                }
            }
            // The setters left serialized null, so ToString rebuilds the text in its own fixed
            // order rather than returning the input.
            return value;
        }

        public override string ToString()
        {
            return this.Serialized;
        }
    }

    internal sealed class LicenseEntry
    {
        internal LicenseEntry()
        {
        }

        private string name;
        public string Name
        {
            set
            {
                this.name = value;
                this.serialized = null;
            }
        }

        private LicenseToken license;
        public LicenseToken License
        {
            get => this.license;
            set
            {
                this.license = value;
                this.serialized = null;
            }
        }

        private string serialized;

        /// <summary>
        /// Only the first comma separates the name; further commas belong to the token text.
        /// </summary>
        public static LicenseEntry Parse(string text)
        {
            LicenseEntry entry;
            if ((text == null))
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(697), 59274));
            }

            if (text.Length == 0)
            {
                throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(633), 60500));
            }

            entry = new LicenseEntry();
            // For "Main, ID1, k=v", Name becomes "Main" and the token is parsed from " ID1, k=v",
            // whose identifier trims to "ID1".
            int index = text.IndexOf(',');
            if ((index == -1))
            {
                // A text without any comma has no token part and throws.
                throw new ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(504), 61836));
            }

            entry.Name = text.Substring(0, index).Trim();
            // For "Main," the remainder is empty, so LicenseToken.Parse throws ArgumentException.
            entry.License = LicenseToken.Parse(text.Substring(index + 1));
            return entry;
        }
    }

    internal sealed class Cipher
    {
        private readonly Encoding encoding;
        private readonly KeyProvider provider;
        /// <summary>
        /// Overwritten with a new engine on every Process or ProcessWithIv call.
        /// </summary>
        private CryptoEngine cryptoEngine;
        private IKeySource keySource;

        public Cipher()
        {
            this.provider = new DefaultKeyProvider();
            this.keySource = new KeyMaterial();
            // UTF-8 both encodes the input strings and decodes the output, so a string survives an
            // encrypt and decrypt round trip.
            this.encoding = Encoding.UTF8;
        }

        public string EncryptToBase64(string text, byte[] key)
        {
            // UTF-8 bytes go through Process in the encrypt direction and come back as Base64
            // text.
            return Convert.ToBase64String(this.Process(true, this.encoding.GetBytes(text), key));
        }

        public string EncryptWithEncoding(string text, byte[] key, Torsavex.Licensing.IEncoding coder)
        {
            byte[] input = this.encoding.GetBytes(text);
            byte[] output = this.Process(true, input, key);
            // Same as EncryptToBase64, but the caller's coder chooses the text form of the output.
            return coder.Encode(output);
        }

        public byte[] Encrypt(byte[] data, byte[] key)
        {
            return this.Process(true, data, key);
        }

        public string DecryptFromBase64(string text, byte[] key)
        {
            // Reverses EncryptToBase64; invalid Base64 makes Convert throw FormatException before
            // the engine runs.
            byte[] input = this.Process(false, Convert.FromBase64String(text), key);
            return this.encoding.GetString(input, 0, input.Length);
        }

        public string DecryptWithEncoding(string text, byte[] key, Torsavex.Licensing.IEncoding coder)
        {
            // coder.Decode must undo the Encode used when encrypting, or Process receives the
            // wrong bytes.
            byte[] input = coder.Decode(text);
            byte[] output = this.Process(false, input, key);
            return this.encoding.GetString(output, 0, output.Length);
        }

        public byte[] Decrypt(byte[] data, byte[] key)
        {
            return this.Process(false, data, key);
        }

        public byte[] EncryptWithIv(byte[] data, byte[] key, byte[] iv)
        {
            return this.ProcessWithIv(true, data, key, iv);
        }

        public byte[] DecryptWithIv(byte[] data, byte[] key, byte[] iv)
        {
            return this.ProcessWithIv(false, data, key, iv);
        }

        private byte[] Process(bool encrypt, byte[] data, byte[] key)
        {
            ByteSource cipherParameters;
            byte[] numArray;
            try
            {
                // A new engine is built and initialized on each call, so each call starts from a
                // freshly initialized engine.
                this.cryptoEngine = (this.keySource == null) ? new CryptoEngine(this.provider) : new CryptoEngine(this.provider, this.keySource);
                this.cryptoEngine.Init(encrypt, cipherParameters = new ByteSource(key));
                numArray = this.cryptoEngine.DoFinal(data);
            }
            catch (CryptoException ex)
            {
                // Only CryptoException is converted; its message is kept, but the original is not
                // attached as the inner exception, and other exceptions pass through unchanged.
                throw new InvalidOperationException(ex.Message);
            }

            return numArray;
        }

        private byte[] ProcessWithIv(bool encrypt, byte[] data, byte[] key, byte[] iv)
        {
            byte[] numArray;
            try
            {
                // The IV variant wraps the provider in ProviderAdapter and passes the key and IV
                // together in CipherParams.
                ProviderAdapter engine = new ProviderAdapter(this.provider);
                this.cryptoEngine = (this.keySource == null) ? new CryptoEngine(engine) : new CryptoEngine(engine, this.keySource);
                CipherParams cipherParameters = new CipherParams(new ByteSource(key), iv);
                this.cryptoEngine.Init(encrypt, cipherParameters);
                numArray = this.cryptoEngine.DoFinal(data);
            }
            catch (CryptoException ex)
            {
                throw new InvalidOperationException(ex.Message);
            }

            return numArray;
        }
    }

    internal static class ObjectCloner
    {
        public static T DeepClone<T>(T source)
        {
            // Null is rejected only at the top level; null fields inside the graph are just
            // skipped.
            if (source == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(403), 60678));
            }

            return (T)ObjectCloner.CloneObject(source);
        }

        private static object CloneObject(object source)
        {
            if (source == null)
            {
                return null;
            }

            Type type = source.GetType();
            // Primitives, enums and strings are returned as the same instance rather than copied.
            if ((type.IsPrimitive == true)
                        || (type.IsEnum == true)
                        || (type == typeof(string)))
            {
                return source;
            }

            if (type.IsArray == true)
            {
                // The element type is resolved with Type.GetType from the array's FullName after a
                // resource text is removed from it.
                Type elementType = System.Type.GetType(type.FullName.Replace(StringDecryptor.Decrypt(ResourceStrings.GetString(361), 60161), string.Empty));
                Array sourceArray = source as Array;
                Array copy = Array.CreateInstance(elementType, sourceArray.Length);
                for (int index = 0; (index < sourceArray.Length); ++index)
                    copy.SetValue(ObjectCloner.CloneObject(sourceArray.GetValue(index)), index);
                return copy;
            }

            if ((type.IsClass == true)
                        || (type.IsValueType == true))
            {
                // Activator.CreateInstance needs a parameterless constructor for classes; value
                // types always have one.
                object clone = Activator.CreateInstance(source.GetType());
                FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic
                                | (BindingFlags.Instance | BindingFlags.Public));
                for (int index = 0; (index < fields.Length); ++index)
                {
                    FieldInfo field = fields[index];
                    object value = field.GetValue(source);
                    // Null fields are skipped, leaving whatever the new instance's constructor
                    // set.
                    if ((value != null))
                    {
                        field.SetValue(clone, ObjectCloner.CloneObject(value));
                    }
                }

                return clone;
            }

            // Types matching none of the cases above are returned as is.
            return source;
        }
    }
}
