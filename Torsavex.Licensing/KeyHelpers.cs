using System;
using System.Runtime.CompilerServices;
using System.Text;
using App.Licensing;

namespace Torsavex.Licensing {
  /// <summary>
  ///   Provides helpers for keys
  /// </summary>
  public static class KeyHelpers {
    /// <summary>
    ///   Converts a key into a more readable format
    /// </summary>
    /// <param name="key">key to convert</param>
    /// <param name="tokenSize">Size of each tokne to form the key</param>
    /// <returns>a more readable form of the provided key</returns>
    public static string ToReadableKey(string key, int tokenSize) {
      if (key == null) {
        throw new ArgumentNullException(key);
      }
      if (tokenSize < 0) {
        throw new ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(27884), 57838));
      }

      // Existing dashes are removed first, so an already grouped key can be regrouped with another
      // size.
      string[] array = key.Split('-', StringSplitOptions.None);
      key = string.Join(string.Empty, array);
      // A size of 0 returns the key with its dashes removed and no grouping.
      if (tokenSize == 0) {
        return key;
      }

      StringBuilder stringBuilder = new StringBuilder();
      int length = key.Length;
      for (int i = 0; i < key.Length; i += tokenSize) {
        bool flag = i != 0;
        if (flag) {
          stringBuilder.Append('-');
        }
        // The last chunk may be shorter, e.g. "ABCDEFG" with size 3 gives "ABC-DEF-G". An empty
        // key gives an empty string.
        if (i + tokenSize < length) {
          stringBuilder.Append(key.Substring(i, tokenSize));
        } else {
          stringBuilder.Append(key.Substring(i, length - i));
        }
      }

      return stringBuilder.ToString();
    }
  }
}
