/*
 * Turns JSON text into a tree of JsonArray, ObjectNode and JsonPair nodes in one left-to-right
 * pass over the characters. ParseText keeps three things: a stack of open containers, a current
 * node that receives values, and a buffer. The buffer holds either a string read by ReadString or
 * the bare characters of a number or literal. Brackets, commas, colons and quotes decide when
 * ParseValue turns the buffer into a value and which node becomes current next. ParseText only
 * ever raises Depth, to the deepest stack size reached, so the value carries over between calls on
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace App.Licensing
{
    internal sealed class JsonParser
    {
        private int depth;

        public int Depth
        {
            get
            {
                return this.depth;
            }
            set
            {
                this.depth = value;
            }
        }

        /// <summary>
        /// Returns the last container popped as the root, so for {"a":1} it is the ObjectNode
        /// holding pair a with int value 1. Text that never opens a bracket, including empty text
        /// or a lone string, returns null. Whitespace outside strings never reaches the buffer.
        /// </summary>
        public JsonNode ParseText(string text)
        {
            // Tells ParseValue and the ':' check whether the buffer came from a string literal;
            // any non-structural character clears it.
            bool quoted = false;
            Stack<JsonNode> stack = new Stack<JsonNode>();
            StringBuilder buffer = new StringBuilder();
            JsonNode current = null;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    continue;
                }
                switch (c)
                {
                    case '"':
                        quoted = true;
                        // ReadString returns the index of the closing quote, so the loop's
                        // increment resumes just past it.
                        i = JsonParser.ReadString(buffer, i, text);
                        if (current != null)
                        {
                            // In an array or after a colon the string is a value and is stored at
                            // once; in an object it is a key and stays buffered until ':' reads
                            // it.
                            if (current.IsArray || current.IsPair)
                            {
                                current.Add(JsonParser.ParseValue(buffer, quoted));
                                buffer.Length = 0;
                            }
                            // Outside an array, current falls back to the innermost open
                            // container. For a key this is the object itself; for a pair value it
                            // is the object holding the pair, ready for ',' or '}'.
                            if (!current.IsArray)
                            {
                                current = stack.Peek();
                            }
                        }
                        break;
                    case ',':
                        {
                            bool inArray = false;
                            // Buffered unquoted text such as 42 is flushed into the current pair
                            // or array; buffered text with only an object to receive it, such as a
                            // key with no colon, is an error.
                            if (buffer.Length > 0)
                            {
                                if (current == null || current.IsObject)
                                {
                                    throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(6629), 57914), i);
                                }
                                current.Add(JsonParser.ParseValue(buffer, quoted));
                                buffer.Length = 0;
                            }
                            if (current.IsArray)
                            {
                                inArray = true;
                            }
                            // Outside an array the comma ends a pair or a closed child object, so
                            // current returns to the container on top of the stack.
                            if (!inArray)
                            {
                                if (stack.Count == 0)
                                {
                                    throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(6609), 62508), i);
                                }
                                current = stack.Peek();
                            }
                            break;
                        }
                    case ':':
                        {
                            // A key must be non-empty quoted text read just before the colon;
                            // whitespace does not reset quoted, so {"a" : 1} passes.
                            if (buffer.Length == 0)
                            {
                                throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(7043), 57357), i);
                            }
                            if (!quoted)
                            {
                                throw new JsonParseException(string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(6838), 63037), buffer), i);
                            }
                            string name = buffer.ToString();
                            buffer.Length = 0;
                            // The pair starts with a null value and becomes current, so the
                            // following string, number, array or object is attached to it.
                            JsonPair pair = new JsonPair(name, null);
                            ObjectNode objectNode = current as ObjectNode;
                            if (!(current is ObjectNode))
                            {
                                throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(6699), 62226), i);
                            }
                            objectNode.Add(pair);
                            current = pair;
                            break;
                        }
                    case '[':
                        {
                            JsonArray array = new JsonArray();
                            // A nested array pushes its parent, so ']' pops the parent back as
                            // current; a root array pushes itself, so the final ']' pops it as the
                            // result.
                            if (current != null)
                            {
                                current.Add(array);
                                stack.Push(current);
                            }
                            else if (stack.Count == 0)
                            {
                                stack.Push(array);
                            }
                            else
                            {
                                throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(7043), 57357), i);
                            }
                            buffer.Length = 0;
                            current = array;
                            // For [[1]] the stack reaches two entries, so Depth becomes 2.
                            if (stack.Count > this.Depth)
                            {
                                this.Depth = stack.Count;
                            }
                            break;
                        }
                    case ']':
                        {
                            if (stack.Count == 0)
                            {
                                throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(6980), 63096));
                            }
                            // A trailing unquoted item such as the 3 in [1,2,3] is still buffered
                            // and is flushed before the array closes.
                            if (current is JsonArray && buffer.Length != 0)
                            {
                                current.Add(JsonParser.ParseValue(buffer, quoted));
                            }
                            current = stack.Pop();
                            buffer.Length = 0;
                            break;
                        }
                    case '{':
                        {
                            ObjectNode objectNode = new ObjectNode();
                            // Objects push themselves, so '}' pops the object just closed and
                            // leaves it as current.
                            stack.Push(objectNode);
                            if (current != null)
                            {
                                // An object directly inside an object has no key; inside a pair or
                                // an array it becomes the value or element.
                                if (current.IsObject)
                                {
                                    throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(7163), 57846), i);
                                }
                                current.Add(objectNode);
                            }
                            buffer.Length = 0;
                            current = objectNode;
                            if (stack.Count > this.Depth)
                            {
                                this.Depth = stack.Count;
                            }
                            break;
                        }
                    case '}':
                        {
                            if (stack.Count == 0)
                            {
                                throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(6980), 63096), i);
                            }
                            // Closing may complete a pair whose unquoted value is still buffered,
                            // as in {"a":1}; a pair left with no value, as in {"a":}, is rejected.
                            // After a quoted value current is already the object, so pair is null.
                            JsonPair pair = current as JsonPair;
                            if (buffer.Length != 0)
                            {
                                if (pair != null)
                                {
                                    pair.Value = JsonParser.ParseValue(buffer, quoted);
                                }
                                else
                                {
                                    throw new JsonParseException(string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(6972), 58170), buffer), i);
                                }
                            }
                            else if (pair != null && pair.Value == null)
                            {
                                throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(6907), 59275), i);
                            }
                            // The popped entry must be an object, so "[}" fails here.
                            current = stack.Pop() as ObjectNode;
                            if (current == null)
                            {
                                throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(7163), 57846), i);
                            }
                            buffer.Length = 0;
                            break;
                        }
                    default:
                        // Digits, letters, signs and dots are gathered for ParseValue and mark the
                        // buffer as unquoted.
                        buffer.Append(text[i]);
                        quoted = false;
                        break;
                }
            }
            // Every bracket must be closed; the reported position is the text length.
            if (stack.Count != 0)
            {
                throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(6558), 59015), text.Length);
            }
            return current;
        }

        /// <summary>
        /// Quoted text stays a string; otherwise the first type that parses wins, so 42 gives int,
        /// 3000000000 gives long, 1.5 gives double and true gives bool. Anything else, null
        /// included, comes back as its raw text. The TryParse calls use the current culture.
        /// </summary>
        private static object ParseValue(StringBuilder buffer, bool quoted)
        {
            string text = buffer.ToString();
            if (quoted)
            {
                return text;
            }
            int intValue;
            if (int.TryParse(text, out intValue))
            {
                return intValue;
            }
            long longValue;
            if (long.TryParse(text, out longValue))
            {
                return longValue;
            }
            double doubleValue;
            if (double.TryParse(text, out doubleValue))
            {
                return doubleValue;
            }
            bool boolValue;
            if (bool.TryParse(text, out boolValue))
            {
                return boolValue;
            }
            return text;
        }

        /// <summary>
        /// Copies the literal that starts at the opening quote into the buffer, decoding escapes,
        /// and returns the index of the closing quote; unterminated text throws with the text
        /// length as position.
        /// </summary>
        private static int ReadString(StringBuilder buffer, int start, string text)
        {
            int i;
            for (i = start + 1; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\')
                {
                    // The index moves onto the escape letter, so the loop's increment steps past
                    // it.
                    char escaped = text[i = i + 1];
                    switch (escaped)
                    {
                        case '"':
                        case '\\':
                        case '/':
                            buffer.Append(escaped);
                            break;
                        case 'b':
                            buffer.Append('\b');
                            break;
                        case 'f':
                            buffer.Append('\f');
                            break;
                        case 'n':
                            buffer.Append('\n');
                            break;
                        case 'r':
                            buffer.Append('\r');
                            break;
                        case 't':
                            buffer.Append('\t');
                            break;
                        case 'u':
                            {
                                string hex = text.Substring(i + 1, 4);
                                buffer.Append((char)int.Parse(hex, NumberStyles.AllowHexSpecifier));
                                i += 4;
                                break;
                            }
                        // Unknown escapes are kept as written, backslash included.
                        default:
                            buffer.Append('\\');
                            buffer.Append(escaped);
                            break;
                    }
                    continue;
                }
                if (c == '"')
                {
                    return i;
                }
                buffer.Append(c);
            }
            throw new JsonParseException(StringDecryptor.Decrypt(ResourceStrings.GetString(6512), 60282), i);
        }
    }
}
