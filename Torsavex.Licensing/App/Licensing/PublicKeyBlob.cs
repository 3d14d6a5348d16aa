/*
 * Parses and rebuilds a binary public-key record holding a signature algorithm, a hash algorithm,
 * an exponent and a modulus. The byte-array constructor reads the record through Read, which
 * checks fixed header values and wraps stream errors in InvalidOperationException. ToBlob and
 * ToString run the stored fields back through Encode, which writes the same layout.
 */
using System;
using System.IO;

namespace App.Licensing {
internal
sealed
class PublicKeyBlob
{
    private
    uint
    signatureAlgorithm;
    private
    uint
    hashAlgorithm;
    private
    byte[] modulus;
    private
    byte[] exponent;
    public byte[] Modulus { get { return modulus; } }
    public byte[] Exponent { get { return exponent; } }
    public PublicKeyBlob()
    {
    }
    public PublicKeyBlob(byte[] data)
    {
        var
        reader = new
            System.IO.BinaryReader(new
            MemoryStream(data));
        Read(reader);
    }
    private
    void
    Read(BinaryReader
    reader)
    {
        try
        {
            signatureAlgorithm = reader.ReadUInt32();
            hashAlgorithm = reader.ReadUInt32();
            // This length field is read and discarded; Encode writes 20 plus the modulus length
            // here.
            reader.ReadInt32();
            if (reader.ReadByte() !=  6)
            {
                throw new
                    InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(4171), 58485));
            }
            if (reader.ReadByte() !=  2)
            {
                throw new
                    InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(4152), 63150));
            }
            reader.ReadUInt16();
            // This is the same value Encode requires of signatureAlgorithm. Encode writes that
            // field twice, once at the start and once here, so a record it produces passes this
            // check.
            if (reader.ReadUInt32() !=  9216)
            {
                throw new
                    InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(12266), 59459));
            }
            if (reader.ReadUInt32() !=  826364754)
            {
                throw new
                    InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(12231), 63361));
            }
            var
            bitLength = reader.ReadUInt32();
            exponent = UtilityHelpers.ReadReversedBytes(reader, 4);
            // The modulus size comes from the stored bit count, so 1024 bits gives 128 bytes. The
            // exponent is always 4 bytes.
            modulus = UtilityHelpers.ReadReversedBytes(reader, (int) (bitLength / 8));
        }
        catch (IOException
        ex)
        {
            // A record cut short raises EndOfStreamException, which is an IOException, so
            // truncated input surfaces here as InvalidOperationException with the original as the
            // inner exception.
            throw new
                InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(12174), 60493), ex);
        }
    }
    public
    byte[] ToBlob()
    {
        // An instance from the parameterless constructor has signatureAlgorithm 0, so this call
        // throws ArgumentException from Encode.
        return Encode(signatureAlgorithm, hashAlgorithm, modulus, exponent);
    }
    internal
    static
    byte[] Encode(uint
    signatureAlgorithm, uint
    hashAlgorithm, byte[] modulus, byte[] exponent)
    {
        if (signatureAlgorithm != 9216)
        {
            throw new
                ArgumentException(StringDecryptor.Decrypt(ResourceStrings.GetString(12153), 63720));
        }
        var
        stream = new
            MemoryStream();
        var
        writer = new
            BinaryWriter(stream);
        writer.Write(signatureAlgorithm);
        writer.Write(hashAlgorithm);
        writer.Write(20 + modulus.Length);
        writer.Write((byte) 6);
        writer.Write((byte) 2);
        writer.Write((ushort) 0);
        writer.Write(signatureAlgorithm);
        writer.Write(826364754u);
        writer.Write(modulus.Length * 8);
        UtilityHelpers.WriteBytes(writer, exponent);
        UtilityHelpers.WriteBytes(writer, modulus);
        return stream.ToArray();
    }
    public
    override
    string
    ToString()
    {
        return UtilityHelpers.ToHexString(ToBlob(), false);
    }
}
}
