/*
 * Serializes node trees and plain .NET values into JSON text, collected in one StringBuilder and
 * read back through ToString. Pair values and list items go to WriteValue, and each container
 * raises indentLevel while its members are written, then lowers it before its closing bracket.
 * When Compact is set, each member starts on a new line, indented by indentLevel times IndentSize
 * spaces, and a space follows each colon; otherwise members run together on one line. An instance
 * keeps its text and depth between calls, so one writer builds one document.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace App.Licensing
{
    internal sealed partial class JsonWriter
    {
        public string NewLine
        {
            get
            {
                return this.newLine;
            }
            set
            {
                this.newLine = value;
            }
        }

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

        public int IndentSize
        {
            get
            {
                return this.indentSize;
            }
            set
            {
                this.indentSize = value;
            }
        }

        public JsonWriter()
        {
            this.builder = new StringBuilder();
            // The defaults are four spaces per indent level and the platform line ending; both can
            // be changed before writing.
            this.IndentSize = 4;
            this.NewLine = Environment.NewLine;
        }

        public override string ToString()
        {
            return this.builder.ToString();
        }

        public void WriteObject(ObjectNode node)
        {
            // An empty object writes a fixed text and returns without changing indentLevel, so no
            // line break appears inside it.
            if (node.Items.Count == 0)
            {
                this.builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(7590), 62689));
                return;
            }
            this.builder.Append('{');
            // The level is raised before the members so that their line breaks indent one level
            // deeper than the opening brace; it is lowered again before the closing text.
            this.indentLevel++;
            for (int index = 0; index < node.Items.Count; index++)
            {
                // The comma goes before every member except the first, so the output never has a
                // trailing comma.
                if (index != 0)
                {
                    this.builder.Append(',');
                }
                JsonPair pair = node.Items[index];
                if (this.Compact)
                {
                    this.WriteLineBreak();
                }
                this.WriteEntry(pair);
            }
            this.indentLevel--;
            // With Compact, the closing text sits on its own line at the parent's indent. For
            // example, at depth 1 with IndentSize 4 it is preceded by 4 spaces.
            if (this.Compact)
            {
                this.WriteLineBreak();
            }
            this.builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(7585), 61378));
        }

        public void WriteList(JsonArray array)
        {
            this.WriteEnumerable(array.Items);
        }

        public void WriteEntry(JsonPair pair)
        {
            this.WritePair(pair.Key, pair.Value);
        }

        /// <summary>
        /// Writes the name, a colon and the value with no surrounding separators; callers such as
        /// WriteObject add the comma and the line break.
        /// </summary>
        public void WritePair(string name, object value)
        {
            // Null names are rejected because the name is always written between quotes as the
            // property key.
            if (name == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(7613), 62709));
            }
            this.WriteName(name);
            this.builder.Append(':');
            if (this.Compact)
            {
                this.builder.Append(' ');
            }
            this.WriteValue(value);
        }

        /// <summary>
        /// Writes an IDictionary as an object and includes only the entries whose key is a string.
        /// </summary>
        private void WriteDictionary(IDictionary dictionary)
        {
            if (dictionary.Count == 0)
            {
                this.builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(7546), 59430));
                return;
            }
            this.builder.Append('{');
            this.indentLevel++;
            int count = 0;
            IDictionaryEnumerator enumerator = dictionary.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
                    // Entries with non-string keys are skipped, and count grows only for written
                    // entries. For example, keys 1, "a" and "b" yield the two string entries with
                    // one comma between them.
                    if (dictionaryEntry.Key is string)
                    {
                        if (count++ != 0)
                        {
                            this.builder.Append(',');
                        }
                        if (this.Compact)
                        {
                            this.WriteLineBreak();
                        }
                        this.WritePair((string)dictionaryEntry.Key, dictionaryEntry.Value);
                    }
                }
            }
            finally
            {
                // The enumerator is disposed if it supports IDisposable, even when writing a value
                // throws, in the same way a foreach loop would dispose it.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // If every key was skipped, the output is still the two braces, with a line break
            // between them under Compact, unlike the empty-dictionary case above.
            this.indentLevel--;
            if (this.Compact)
            {
                this.WriteLineBreak();
            }
            this.builder.Append('}');
        }

        /// <summary>
        /// Writes any sequence as a JSON array, and each item is serialized by WriteValue.
        /// </summary>
        private void WriteEnumerable(IEnumerable items)
        {
            this.builder.Append('[');
            this.indentLevel++;
            int count = 0;
            IEnumerator enumerator = items.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    object item = enumerator.Current;
                    if (count++ != 0)
                    {
                        this.builder.Append(',');
                    }
                    if (this.Compact)
                    {
                        this.WriteLineBreak();
                    }
                    this.WriteValue(item);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            this.indentLevel--;
            // The closing line break is skipped for an empty sequence, so it comes out as two
            // adjacent brackets even in Compact mode.
            if (this.Compact && count != 0)
            {
                this.WriteLineBreak();
            }
            this.builder.Append(']');
        }

        private void WriteName(string name)
        {
            this.builder.Append('"');
            this.builder.Append(name);
            this.builder.Append('"');
        }

        private void WriteString(string text)
        {
            this.builder.Append('"');
            this.WriteEscaped(text);
            this.builder.Append('"');
        }

        /// <summary>
        /// Escapes one character at a time. Quote, backslash and slash get a backslash prefix.
        /// Backspace, tab, newline, form feed and carriage return get their fixed escape texts. Any
        /// other character below space is written as a fixed prefix plus its numeric code,
        /// formatted in the invariant culture. Every remaining character is copied unchanged.
        /// </summary>
        private void WriteEscaped(string text)
        {
            for (int index = 0; index < text.Length; index++)
            {
                char c = text[index];
                switch (c)
                {
                    case '"':
                    case '\\':
                    case '/':
                        this.builder.Append('\\');
                        this.builder.Append(c);
                        break;
                    case '\b':
                        this.builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(7541), 61419));
                        break;
                    case '\t':
                        this.builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(7500), 59254));
                        break;
                    case '\n':
                        this.builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(7495), 62362));
                        break;
                    case '\f':
                        this.builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(7518), 58485));
                        break;
                    case '\r':
                        this.builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(7513), 58268));
                        break;
                    default:
                        if (c < ' ')
                        {
                            this.builder.Append(StringDecryptor.Decrypt(ResourceStrings.GetString(7504), 58419));
                            int code = c;
                            this.builder.Append(code.ToString(StringDecryptor.Decrypt(ResourceStrings.GetString(7467), 57636), CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            this.builder.Append(c);
                        }
                        break;
                }
            }
        }

        private void WriteLineBreak()
        {
            this.WriteNewLine();
            this.WriteIndent();
        }

        private void WriteIndent()
        {
            // The indent width is indentLevel times IndentSize spaces; for example, level 2 with
            // size 4 gives 8 spaces.
            this.builder.Append(new string(' ', this.indentLevel * this.IndentSize));
        }

        private void WriteNewLine()
        {
            this.builder.Append(this.NewLine);
        }

        public static string FormatDateTime(DateTime value)
        {
            // Converts to UTC first, so the same instant formats the same way whatever the local
            // time zone. A DateTime of Unspecified kind is treated as local by ToUniversalTime.
            return value.ToUniversalTime().ToString(StringDecryptor.Decrypt(ResourceStrings.GetString(7458), 60742));
        }

        internal static string FormatTimeSpan(TimeSpan value)
        {
            // Uses TimeSpan's default culture-invariant format; for example, one day, two hours,
            // three minutes and four seconds gives 1.02:03:04.
            return value.ToString();
        }

        /// <summary>
        /// Holds the current nesting depth, which the container writers raise and lower. It stays
        /// balanced only when each container finishes writing.
        /// </summary>
        private int indentLevel;

        private StringBuilder builder;

        private string newLine;

        private bool compact;

        private int indentSize;
    }
}
