// Key descriptors and helpers of the library that the repository does not hold, written from their
// callers.
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Torsavex.Licensing;

namespace Torsavex.Licensing
{
    public enum ECDsaKeySize
    {
        KeySize112bit,
        KeySize192bit,
        KeySize256bit,
        KeySize384bit,
        KeySize521bit
    }
}

namespace App.Licensing
{
    /// <summary>
    /// The curve, fixed signing seed and signature part R of one key size. Only the 112-bit
    /// descriptor's data is in the repository; the other sizes fail when their data is used.
    /// </summary>
    internal abstract class KeyDescriptorBase
    {
        public abstract ECDsaKeySize KeySize { get; }
        public virtual byte[] Seed => throw new NotSupportedException();
        public virtual KeyHandle Curve => throw new NotSupportedException();
        public virtual EcdsaKeyParameters DomainParameters => throw new NotSupportedException();
        public virtual string SignatureR => throw new NotSupportedException();
    }

    internal sealed class Ecdsa192KeyInfo : KeyDescriptorBase
    {
        public override ECDsaKeySize KeySize => ECDsaKeySize.KeySize192bit;
    }

    internal sealed class Ecdsa256KeyInfo : KeyDescriptorBase
    {
        public override ECDsaKeySize KeySize => ECDsaKeySize.KeySize256bit;
    }

    internal sealed class Ecdsa384KeyInfo : KeyDescriptorBase
    {
        public override ECDsaKeySize KeySize => ECDsaKeySize.KeySize384bit;
    }

    internal sealed class Ecdsa521KeyInfo : KeyDescriptorBase
    {
        public override ECDsaKeySize KeySize => ECDsaKeySize.KeySize521bit;
    }

    internal struct LicenseKeyPair
    {
        public string PublicKey;
        public string PrivateKey;
    }

    internal static class DictionaryFactory
    {
        public static IDictionary Create()
        {
            return new Hashtable();
        }
    }

    internal sealed class PatternMatcher : Regex
    {
        public PatternMatcher(string pattern) : base(pattern) { }

        public PatternMatcher(string pattern, RegexOptions options) : base(pattern, options) { }

        /// <summary>
        /// A text is a pattern when it holds a regular-expression metacharacter.
        /// </summary>
        public static bool aho(string text)
        {
            return Regex.Escape(text) != text;
        }
    }
}
