/*
 * Serves as the common base for the JSON nodes. Parse turns text into a node tree through a new
 * JsonParser. Subclasses report their kind by overriding one of the Is flags, and the shared
 * Compact flag is read when a node serializes itself.
 */
using System;
using System.Runtime;

namespace App.Licensing
{
    internal abstract class JsonNode
    {
        protected JsonNode()
        {
        }

        public static JsonNode Parse(string text)
        {
            // Null input is rejected with ArgumentNullException before any parser is created.
            if (text == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(7486), 62250));
            }
            // A new parser is made on each call, so no parse state is shared between calls.
            JsonParser parser = new JsonParser();
            return parser.ParseText(text);
        }

        /// <summary>
        /// Defaults to false here; only a subclass that represents that kind overrides it to return
        /// true.
        /// </summary>
        public virtual bool IsObject
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsArray
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsPair
        {
            get
            {
                return false;
            }
        }

        public abstract void Add(object item);

        public bool Compact
        {
            get
            {
                return this.compact;
            }
            set
            {
                this.compact = value;
            }
        }

        private bool compact;
    }
}
