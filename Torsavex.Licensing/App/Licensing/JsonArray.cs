/*
 * Holds an ordered list of values of any type as a JSON array node. Items are appended through
 * Add, and the whole node is handed to a JsonWriter, which walks Items in order to produce the
 * text.
 */
using System.Collections.Generic;

namespace App.Licensing
{
    internal sealed class JsonArray : JsonNode
    {
        public List<object> Items
        {
            get
            {
                return this.items;
            }
            set
            {
                this.items = value;
            }
        }

        public JsonArray()
        {
            // Starts with an empty list so that Add and serialization work without a null check.
            this.Items = new List<object>();
        }

        public override void Add(object item)
        {
            this.Items.Add(item);
        }

        public override string ToString()
        {
            JsonWriter writer = new JsonWriter();
            // Copies this node's Compact flag so the writer uses the same layout setting as the
            // node.
            writer.Compact = this.Compact;
            writer.WriteList(this);
            return writer.ToString();
        }

        public override bool IsArray
        {
            get
            {
                return true;
            }
        }

        private List<object> items;
    }
}
