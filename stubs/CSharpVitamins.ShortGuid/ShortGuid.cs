// Stand-in for CSharpVitamins.ShortGuid: a Guid whose text is its 16 bytes in URL-safe base64
// ('-' and '_' for '+' and '/'), without the "==" padding: 22 characters.
using System;

namespace CSharpVitamins
{
    public readonly struct ShortGuid
    {
        public ShortGuid(Guid guid)
        {
            Guid = guid;
            Value = Convert.ToBase64String(guid.ToByteArray()).Replace('+', '-').Replace('/', '_').Substring(0, 22);
        }

        public Guid Guid { get; }

        public string Value { get; }

        public static ShortGuid NewGuid() => new ShortGuid(Guid.NewGuid());

        public override string ToString() => Value;
    }
}
