/*
 * Exception raised while parsing JSON text; it keeps the character index where parsing failed and
 * builds Message by formatting that index together with the base message.
 */
using System;

namespace App.Licensing
{
    internal sealed class JsonParseException : Exception
    {
        private int position;

        public int Position
        {
            get
            {
                return this.position;
            }
        }

        /// <summary>
        /// Position keeps its default of zero with this constructor.
        /// </summary>
        public JsonParseException(string message) : base(message)
        {
        }

        public JsonParseException(string message, int position) : base(message)
        {
            this.position = position;
        }

        public override string Message
        {
            get
            {
                return string.Format(StringDecryptor.Decrypt(ResourceStrings.GetString(7207), 57873), this.Position, base.Message);
            }
        }
    }
}
