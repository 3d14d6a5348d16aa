/*
 * Accumulates bytes in a growable MemoryStream and returns exact copies of them. Append writes at
 * the current stream position, so after Rewind or Seek new data overwrites existing bytes instead
 * of adding to the end. Length stays the stream's total size.
 */
using System;
using System.IO;

namespace Qualatra.Infrastructure
{
    /// <summary>  Construction de tableaux d'octets de manière simple. </summary>
    public class ByteArrayBuilder : IDisposable
    {
        private const byte OneValue = 1;
        private const byte ZeroValue = 0;

        private MemoryStream buffer = new MemoryStream();

        public int Length
        {
            get
            {
                return (int)buffer.Length;
            }
        }

        public ByteArrayBuilder()
        {
        }

        public ByteArrayBuilder Append(byte[] b)
        {
            WriteBytes(b);
            return this;
        }

        public void Clear()
        {
            // The old stream is disposed and replaced, so Length and the position both go back to
            // 0.
            buffer.Close();
            buffer.Dispose();
            buffer = new MemoryStream();
        }

        public void Rewind()
        {
            buffer.Seek(0, SeekOrigin.Begin);
        }

        public void Seek(int position)
        {
            buffer.Seek(position, SeekOrigin.Begin);
        }

        public byte[] ToArray()
        {
            // GetBuffer can expose spare capacity beyond the written data, so only Length bytes
            // are copied, whatever the current position is.
            byte[] array = new byte[Length];
            Array.Copy(buffer.GetBuffer(), array, Length);
            return array;
        }

        private void WriteBytes(byte[] a)
        {
            buffer.Write(a, 0, a.Length);
        }

        private byte[] ReadBytes(int a)
        {
            byte[] array = new byte[a];
            if (a > 0)
            {
                if (buffer.Read(array, 0, a) != a)
                    throw new ApplicationException("No pude leer (" + a.ToString() + ") elementos del stream.");
            }
            return array;
        }

        public void Dispose()
        {
            buffer.Close();
            buffer.Dispose();
        }

        public override string ToString()
        {
            return Convert.ToBase64String(ToArray());
        }
    }
}
