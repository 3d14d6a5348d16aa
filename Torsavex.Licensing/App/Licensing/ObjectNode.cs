/*
 * Holds a JSON object as an ordered list of key/value pairs and exposes it both as an
 * IList<JsonPair> and through lookup by key. Keys are not kept unique: lookups and the string
 * setter act on the first pair whose key matches, and the Add helpers append rather than replace.
 * The Add(object) override, reached through the JsonNode type, accepts a pair or a dictionary.
 * ToString renders the object through JsonWriter with this node's Compact setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace App.Licensing
{
    internal sealed class ObjectNode : JsonNode, IList<JsonPair>
    {
        /// <summary>
        /// Pairs stay in insertion order. Items returns this list itself, not a copy, so edits made
        /// through it skip the null checks done by Add, Insert and the index setter.
        /// </summary>
        private List<JsonPair> items;

        public List<JsonPair> Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// Yields the value of the first pair with this key, or null when none exists, so a missing
        /// key and a null value look the same. Setting updates that first pair or appends a new
        /// one.
        /// </summary>
        public object this[string property]
        {
            get
            {
                JsonPair pair = this.FindPair(property);
                object result;
                if (pair == null)
                {
                    result = null;
                }
                else
                {
                    result = pair.Value;
                }
                return result;
            }
            set
            {
                JsonPair pair = this.FindPair(property);
                if (pair != null)
                {
                    pair.Value = value;
                }
                else
                {
                    this.AddEntry(property, value);
                }
            }
        }

        public JsonPair this[int index]
        {
            get
            {
                return this.items[index];
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(7428), 62637));
                }
                this.items[index] = value;
            }
        }

        public override bool IsObject
        {
            get
            {
                return true;
            }
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public ObjectNode() : base()
        {
            this.items = new List<JsonPair>();
        }

        public void Clear()
        {
            this.items.Clear();
        }

        /// <summary>
        /// Null is ignored and a JsonPair is appended as is. A dictionary is expanded into one pair
        /// per string key. Any other type raises NotSupportedException naming that type.
        /// </summary>
        public override void Add(object value)
        {
            if (value == null)
            {
                return;
            }
            if (value is JsonPair)
            {
                this.Add((JsonPair)value);
                return;
            }
            if (value is IDictionary)
            {
                this.AddDictionary((IDictionary)value);
                return;
            }
            throw new NotSupportedException(string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(7444), 60728), value.GetType()));
        }

        public void Add(JsonPair item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(7306), 58930));
            }
            this.items.Add(item);
        }

        /// <summary>
        /// A null value leaves no pair at all.
        /// </summary>
        public void AddIfNotNull(string name, object value)
        {
            if (value == null)
            {
                return;
            }
            this.items.Add(new JsonPair(name, value));
        }

        public void AddEntry(string name, object value)
        {
            this.items.Add(new JsonPair(name, value));
        }

        /// <summary>
        /// Only entries with a string key become pairs, and the rest are skipped; pairs follow the
        /// dictionary's enumeration order.
        /// </summary>
        public void AddDictionary(IDictionary dictionary)
        {
            if (dictionary == null)
            {
                return;
            }
            foreach (object obj in dictionary)
            {
                DictionaryEntry dictionaryEntry = (DictionaryEntry)obj;
                if (dictionaryEntry.Key is string)
                {
                    this.items.Add(new JsonPair((string)dictionaryEntry.Key, dictionaryEntry.Value));
                }
            }
        }

        /// <summary>
        /// Null and empty strings both add nothing.
        /// </summary>
        public void AddIfNotEmpty(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            this.items.Add(new JsonPair(name, value));
        }

        /// <summary>
        /// Adds nothing without a value; with one, boxing stores a plain int rather than an int?.
        /// </summary>
        public void AddIfHasValue(string name, int? value)
        {
            if (!value.HasValue)
            {
                return;
            }
            this.items.Add(new JsonPair(name, value));
        }

        public override string ToString()
        {
            // The node's own Compact flag sets the writer's, and the text the writer built is
            // returned.
            JsonWriter writer = new JsonWriter
            {
                Compact = this.Compact
            };
            writer.WriteObject(this);
            return writer.ToString();
        }

        public IEnumerator<JsonPair> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int IndexOf(JsonPair item)
        {
            return this.items.IndexOf(item);
        }

        public void Insert(int index, JsonPair item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(7250), 58903));
            }
            this.items.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }

        public bool Remove(JsonPair item)
        {
            return this.items.Remove(item);
        }

        public bool Contains(JsonPair item)
        {
            return this.items.Contains(item);
        }

        public void CopyTo(JsonPair[] array, int arrayIndex)
        {
            this.items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns null when no pair has the key.
        /// </summary>
        private JsonPair FindPair(string name)
        {
            int index = this.IndexOfKey(name);
            if (index == -1)
            {
                return null;
            }
            return this.items[index];
        }

        /// <summary>
        /// Linear scan using ordinal, case-sensitive == and skipping null entries; for keys a, b, a
        /// it returns 0 for "a".
        /// </summary>
        private int IndexOfKey(string name)
        {
            for (int i = 0; i < this.items.Count; i++)
            {
                JsonPair pair = this.items[i];
                if (pair != null && pair.Key == name)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
