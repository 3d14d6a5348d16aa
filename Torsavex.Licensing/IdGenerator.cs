using System;
using System.Security.Cryptography;
using System.Text;
using App.Licensing;

namespace Torsavex.Licensing {
  /// <summary>
  ///   Used to generate ids that can be used to uniquely identify a user or license
  /// </summary>
  public sealed class IdGenerator {
    private int length;
    private IdFormat format;
    private string prefix;
    private RandomSource randomSource;

    /// <summary>
    ///   prefix with which to start all generated ids
    /// </summary>
    public string Prefix {
      get {
        return this.prefix;
      }
      set {
        if (value == null) {
          throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(28202), 63230));
        }

        this.prefix = value;
      }
    }

    /// <summary>
    ///   Length of buffer that is the base to the generated id
    /// </summary>
    public int Length {
      get {
        return this.length;
      }
      set {
        if (value <= 0) {
          throw new ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(28218), 62689), StringDecryptor.Decrypt(ResourceStrings.GetString(28170), 58954));
        }

        this.length = value;
      }
    }

    /// <summary>
    ///   Format for generated ids
    /// </summary>
    public IdFormat Format {
      get {
        return this.format;
      }
      set {
        this.format = value;
      }
    }

    /// <summary>
    ///   Creates a new instance of IdGenerator
    /// </summary>
    /// <param name="prefix">prefix with which to start all generated ids</param>
    /// <param name="length">Length of buffer that is the base to the generated id</param>
    public IdGenerator(string prefix, int length) {
      if (prefix == null) {
        throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(28070), 59287));
      }
      if (length <= 0) {
        throw new ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(28085), 61418));
      }

      // Going through the setters repeats their null and range checks, and new instances default
      // to Hex.
      this.Prefix = prefix;
      this.Length = length;
      this.format = IdFormat.Hex;
      this.randomSource = new RandomSource();
    }

    /// <summary>
    ///   Creates a new instance of IdGenerator
    /// </summary>
    /// <param name="prefix">prefix with which to start all generated ids</param>
    public IdGenerator(string prefix) : this(prefix, 8) {
    }

    /// <summary>
    ///   Creates a new instance of IdGenerator
    /// </summary>
    public IdGenerator() : this(StringDecryptor.Decrypt(ResourceStrings.GetString(28032), 58593)) {
    }

    /// <summary>
    ///   Creates an id with the provided prefix and length
    /// </summary>
    /// <param name="prefix">prefix with which to start all generated ids</param>
    /// <param name="length">Length of buffer that is the base to the generated id</param>
    /// <returns>a randomly generated id</returns>
    public static string Create(string prefix, int length) {
      // Uses a fresh instance, so the id is always Hex.
      return new IdGenerator(prefix, length).CreateId();
    }

    /// <summary>
    ///   Creates a newly generated Id
    /// </summary>
    public string CreateId() {
      StringBuilder stringBuilder = new StringBuilder();
      // Only Length/2+1 random bytes are drawn, e.g. 5 bytes for Length 8, and the encoded text is
      // then cut to size.
      byte[] array = new byte[this.length / 2 + 1];
      this.randomSource.NextBytes(array);
      stringBuilder.Append(this.prefix);
      switch (this.format) {
        case IdFormat.Hex:
          stringBuilder.Append(IdGenerator.ToHexString(array));
          break;
        case IdFormat.Decimal:
          stringBuilder.Append(IdGenerator.ToDecimalString(array));
          break;
        case IdFormat.Base32:
          stringBuilder.Append(new Base32Encoding().Encode(array));
          break;
        default:
          // The Format setter accepts any value, so an undefined format only fails here, when an
          // id is created.
          throw new NotSupportedException(StringDecryptor.Decrypt(ResourceStrings.GetString(28059), 60163));
      }

      // The whole id, prefix included, is cut to Length characters, so a longer prefix leaves
      // fewer random characters. ToString throws ArgumentOutOfRangeException if the built text is
      // shorter than Length.
      return stringBuilder.ToString(0, this.length);
    }

    private static string ToHexString(byte[] array) {
      StringBuilder stringBuilder = new StringBuilder(array.Length * 2);
      for (int i = 0; i < array.Length; i++) {
        stringBuilder.AppendFormat(StringDecryptor.Decrypt(ResourceStrings.GetString(27915), 59739), array[i]);
      }

      return stringBuilder.ToString();
    }

    private static string ToDecimalString(byte[] array) {
      // The capacity is only a starting size and the builder grows as digits are appended.
      StringBuilder stringBuilder = new StringBuilder(array.Length * 2);
      for (int i = 0; i < array.Length; i++) {
        stringBuilder.AppendFormat(StringDecryptor.Decrypt(ResourceStrings.GetString(27926), 63100), array[i]);
      }

      return stringBuilder.ToString();
    }
  }
}
