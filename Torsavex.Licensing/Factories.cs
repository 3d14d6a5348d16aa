// Factory, signature and serialization contracts of the library that the repository does not hold,
// written from their callers with the members they call.
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using App.Licensing;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Creates a licence's fields, features, restrictions and signature providers from a name, so a
    /// subclass can return its own derived types.
    /// </summary>
    public interface ILicenseFactory
    {
        Field CreateField(string name);
        Feature CreateFeature(string name);
        Restriction CreateRestriction(string typeName);
        ISignatureProvider CreateSignatureProvider(string name);
    }

    /// <summary>
    /// The one base of the library's licence factories (the managers' and builders' own factories).
    /// </summary>
    public abstract class LicenseFactory : ILicenseFactory
    {
        /// <summary>
        /// By default this builds a plain Field; override it to return a derived type.
        /// </summary>
        public virtual Field CreateField(string name)
        {
            return new Field(name);
        }

        public virtual Feature CreateFeature(string name)
        {
            return new Feature(name);
        }

        /// <summary>
        /// Each concrete factory must map a restriction type name to a new instance.
        /// </summary>
        public abstract Restriction CreateRestriction(string typeName);

        /// <summary>
        /// By default the XML is ignored and the one-argument overload decides, so a factory whose
        /// restrictions need that XML must override this overload.
        /// </summary>
        public virtual Restriction CreateRestriction(string typeName, string restrictionXml)
        {
            return CreateRestriction(typeName);
        }

        /// <summary>
        /// Each concrete factory maps a provider name to its implementation.
        /// </summary>
        public abstract ISignatureProvider CreateSignatureProvider(string name);
    }

    /// <summary>
    /// These interfaces declare no members, so implementing one adds nothing beyond what a type
    /// test can detect.
    /// </summary>
    public interface ILicenseReaderFactory { }
    public interface ILicenseObjectFactory { }
    public interface ISignatureProviderFactory { }
    public interface IRestrictionFactory { }
    public interface ICreateCustomRestriction { }
    public interface ICreateCustomSignatureProvider { }
    public interface ISignatureWriter { }

    /// <summary>
    /// Signs raw bytes, and checks a signature against them, under the algorithm that AlgorithmName
    /// reports.
    /// </summary>
    public interface ISignatureProvider
    {
        string AlgorithmName { get; }
        byte[] SignData(byte[] data);
        bool VerifyData(byte[] data, byte[] signature);
    }

    public interface ISignatureKeyInfo
    {
        bool HasPublicKey { get; }
        int KeySize { get; }
    }

    public interface IRSAKeys
    {
        byte[] KeyPair { get; set; }
    }

    /// <summary>
    /// Reader and writer are typed as object, so each implementation must cast them to the type it
    /// works with.
    /// </summary>
    public interface ILicenseSerializable
    {
        void Read(object reader);
        void Write(object writer);
    }

    /// <summary>
    /// IsValidChar lets input be checked one symbol at a time before Decode.
    /// </summary>
    public interface IEncoding
    {
        string Encode(byte[] data);
        byte[] Decode(string text);
        bool IsValidChar(char value);
    }

    public interface ILicenseBuilder
    {
        ISignatureProvider SignatureProvider { get; set; }
        void AddOrUpdate(ILicense license);
        bool Remove(ILicense license);
        void Sign();
        bool Validate();
        void Load(Stream stream);
        void Save(Stream stream);
    }

    public interface IReadableLicenseString
    {
        string ToReadableString(string format);
    }

    public interface ILicenseBuilderProvider
    {
        ILicenseBuilder GetLicenseBuilder();
    }

    public interface ILicenseBuilderProvider<T> : ILicenseBuilderProvider where T : ILicense { }

    public enum IdFormat
    {
        Hex,
        Decimal,
        Base32
    }

    public enum StringFormat
    {
        Base32,
        Ascii
    }
}

namespace App.Licensing
{
    using Torsavex.Licensing;

    /// <summary>
    /// Exposes the licences a source holds as a sequence with no setter.
    /// </summary>
    internal interface ILicenseSource
    {
        System.Collections.Generic.IEnumerable<ILicense> Licenses { get; }
    }

    internal static class SerializerFactory
    {
        /// <summary>
        /// The library holds no serializer for restrictions that do not read and write themselves.
        /// </summary>
        public static ILicenseSerializable Create(Restriction restriction)
        {
            return restriction as ILicenseSerializable;
        }
    }

    /// <summary>
    /// The bytes a licence document is signed over: the document without its signature element.
    /// </summary>
    internal sealed class XmlLicenseNodeSerializer
    {
        /// <summary>
        /// Works on a copy so the caller's document keeps its signature element, and a document
        /// without one passes through unchanged. DisableFormatting adds no indentation.
        /// XDocument.ToString leaves out the XML declaration, so the declaration is not among the
        /// signed bytes.
        /// </summary>
        public byte[] Serialize(XDocument document)
        {
            XDocument copy = new XDocument(document);
            LicenseFileReader.GetSignatureElement(copy.Root)?.Remove();
            return Encoding.UTF8.GetBytes(copy.ToString(SaveOptions.DisableFormatting));
        }
    }
}
