/*
 * Encrypts and decrypts text with AES, returning and accepting Base64 strings. Both methods take
 * the key from the UTF-8 bytes of the password and use the same 16-byte IV buffer. Text from
 * Encrypt therefore round-trips only through Decrypt with the same password. Any failure surfaces
 * as a plain Exception with a fixed message and no inner exception, for example a password whose
 * UTF-8 length is not 16, 24 or 32 bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Qualatra.Core.Helpers
{
    public class EncryptX
    {
        public static string Encrypt(string Password, string Text)
        {
            try
            {
                byte[] IV = new byte[16];
                byte[] encrypted;
                using (Aes AES = Aes.Create())
                {
                    // The password bytes are used as the key unchanged, so their UTF-8 length sets
                    // the AES key size, and any other length throws here.
                    AES.Key = Encoding.UTF8.GetBytes(Password);
                    AES.IV = IV;
                    ICryptoTransform encryptor = AES.CreateEncryptor(AES.Key, AES.IV);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            // Disposing the writer closes the CryptoStream, which writes the final
                            // padded block. ToArray must come after that, or the last block is
                            // missing from the output.
                            using (StreamWriter sw = new StreamWriter(cs))
                                sw.Write(Text);
                            encrypted = ms.ToArray();
                        }
                    }
                }
                return Convert.ToBase64String(encrypted);
            }
            catch (Exception)
            {
                throw new Exception("Encryption exception");
            }
        }

        public static string Decrypt(string Password, string EncryptedText)
        {
            try
            {
                byte[] IV = new byte[16];
                // Input that is not valid Base64 throws here and is reported through the generic
                // catch below.
                byte[] buffer = Convert.FromBase64String(EncryptedText);
                using (Aes AES = Aes.Create())
                {
                    AES.Key = Encoding.UTF8.GetBytes(Password);
                    AES.IV = IV;
                    ICryptoTransform decryptor = AES.CreateDecryptor(AES.Key, AES.IV);

                    using (MemoryStream ms = new MemoryStream(buffer))
                    {
                        using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader sr = new StreamReader(cs))
                            {
                                return sr.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception("Error while Decrypting");
            }
        }
    }
}
