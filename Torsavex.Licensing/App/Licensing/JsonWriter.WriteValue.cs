/*
 * Writes one value as JSON text into the writer's shared builder. It picks the form from the
 * value's runtime type and passes strings, nodes, arrays, dictionaries and other sequences to the
 * writer's own methods.
 */
using System;
using System.Collections;
using System.Globalization;

namespace App.Licensing
{
    /// <summary>
    /// The value writer of <see cref="JsonWriter"/>, whose other half is not in the repository.
    /// </summary>
    internal sealed partial class JsonWriter
    {
        private void WriteValue(object value)
        {
            // The first matching case wins, so string must stay above IEnumerable, since a string
            // is also a sequence of chars.
            switch (value)
            {
                case null:
                    this.builder.Append("null");
                    break;
                case string text:
                    this.WriteString(text);
                    break;
                case bool flag:
                    this.builder.Append(flag ? "true" : "false");
                    break;
                case DateTime date:
                    this.WriteString(FormatDateTime(date));
                    break;
                case TimeSpan span:
                    this.WriteString(FormatTimeSpan(span));
                    break;
                case ObjectNode node:
                    this.WriteObject(node);
                    break;
                case JsonArray array:
                    this.WriteList(array);
                    break;
                case IDictionary dictionary:
                    this.WriteDictionary(dictionary);
                    break;
                case IEnumerable items:
                    this.WriteEnumerable(items);
                    break;
                // Only primitive numbers and decimal are written bare, in invariant culture, so
                // 1.5 stays "1.5" even under a comma-decimal locale.
                case IFormattable number when value.GetType().IsPrimitive || value is decimal:
                    this.builder.Append(number.ToString(null, CultureInfo.InvariantCulture));
                    break;
                default:
                    // Anything else, such as an enum or a Guid, becomes its invariant text in
                    // quotes.
                    this.WriteString(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
            }
        }
    }
}
