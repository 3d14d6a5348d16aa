/*
 * Represents one named entry: a non-null key and a value of any type. Add either grows an array
 * value in place or replaces the value. ToString writes the pair as name, colon and value through
 * a JsonWriter that takes this node's Compact setting.
 */
using System;
using System.Text;

namespace App.Licensing
{
    internal sealed class JsonPair : JsonNode
    {
        public string Key
        {
            get
            {
                return this.key;
            }
            set
            {
                this.key = value;
            }
        }

        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        public override bool IsPair
        {
            get
            {
                return true;
            }
        }

        public JsonPair(string key)
        {
            // The key must be non-null because the writer emits it as the property name and also
            // rejects a null name.
            if (key == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(7475), 57551));
            }
            this.Key = key;
        }

        /// <summary>
        /// Chains to the key-only constructor, so the null check runs before the value is stored.
        /// </summary>
        public JsonPair(string key, object value) : this(key)
        {
            this.Value = value;
        }

        public override void Add(object item)
        {
            // When the value is already an array, the item is appended to it; otherwise the item
            // replaces the value. For example, with Value null, Add(5) then Add(6) leaves Value
            // equal to 6, not a list.
            if (this.Value is JsonArray)
            {
                ((JsonArray)this.Value).Add(item);
                return;
            }
            this.Value = item;
        }

        public override string ToString()
        {
            JsonWriter writer = new JsonWriter();
            writer.Compact = this.Compact;
            writer.WriteEntry(this);
            return writer.ToString();
        }

        private string key;

        private object value;
    }
}
