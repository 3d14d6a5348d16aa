/*
 * Accumulates bytes in an in-memory stream: Append writes at the current position and returns the
 * builder for chaining, ToArray copies the stream's contents out as a new array, and ToString
 * gives that copy as Base64.
 */
using System;
using System.IO;

namespace Qualatra.Infrastructure
{
    public class ByteArrayBuilder : IDisposable
    {
        const byte BOOL_TRUE = 1;
        const byte BOOL_FALSE = 0;
        MemoryStream _stream = new MemoryStream();
        public ByteArrayBuilder() { }

        /// <summary>
        /// This is the stream's total length, not its position, so Seek and Rewind leave it
        /// unchanged.
        /// </summary>
        public int Length => (int)_stream.Length;
        public ByteArrayBuilder Append(byte[] b) { PutBytes(b); return this; }

        /// <summary>
        /// The old stream is disposed and replaced with a new empty one, so Length drops to zero.
        /// </summary>
        public void Clear() { _stream.Close(); _stream.Dispose(); _stream = new System.IO.MemoryStream(); }
        /// <summary>
        /// Rewind and Seek only move the write position; later Appends overwrite from there and
        /// grow Length only past the old end.
        /// </summary>
        public void Rewind() { _stream.Seek(0, System.IO.SeekOrigin.Begin); }

        public void Seek(int position)
        {
            _stream.Seek(position, System.IO.SeekOrigin.Begin);
        }

        public byte[] ToArray()
        {
            byte[] outputByteArray = new byte[this.Length];
            while (this.Length > 0)
            {
                // GetBuffer returns the backing array, which can be larger than Length, so only
                // Length bytes are copied; five appended bytes give a five-byte result, and zero
                // give an empty array.
                Array.Copy(_stream.GetBuffer(), outputByteArray, this.Length);
                break;
            }
            return outputByteArray;
        }
        public override string ToString() { return Convert.ToBase64String(this.ToArray()); }

        void PutBytes(byte[] data) { _stream.Write(data, 0, data.Length); }
        byte[] GetBytes(int length)
        {
            System.Byte[] data = new System.Byte[length];
            while (length > 0)
            {
                if (_stream.Read(data, 0, length) != length)
                    throw new ApplicationException("failed to read next " + length.ToString() + " bytes");
                break;
            }
            return data;
        }

        public void Dispose()
        {
            _stream.Close();
            _stream.Dispose();
        }
    }
}
