/*
 * Encrypts bytes with a password and decrypts them back to text. Encrypt writes a fresh random
 * 16-byte salt, then the AES IV, then the cipher text. GetDecryptedData reads the same layout and
 * gets the same key by passing the password and the stored salt to CreateAes. The decrypted bytes
 * are read as UTF-8 text.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Intel.SBA.IsvSdk.Common;

namespace Intel.SBA.ServiceManager.Common
{
    public enum CryptoAction
    {
        ActionEncrypt
    }

    /// <summary>
    /// Password encryption of byte data: AES-256 with a key derived from the password (PBKDF2,
    /// random salt); the result is salt, IV and cipher text.
    /// </summary>
    public static class Encryption
    {
        private const int SaltSize = 16;
        /// <summary>
        /// PBKDF2 rounds; changing this or SaltSize leaves data encrypted before the change
        /// unreadable.
        /// </summary>
        private const int Iterations = 10000;

        public static byte[] Encrypt(SecureString password, byte[] data, CryptoAction action)
        {
            byte[] salt = new byte[SaltSize];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(salt);
            }
            using (Aes aes = CreateAes(password, salt))
            using (var output = new MemoryStream())
            {
                output.Write(salt, 0, salt.Length);
                output.Write(aes.IV, 0, aes.IV.Length);
                // Disposing the CryptoStream writes the final padded block, so ToArray has to come
                // after this block; 10 bytes of data give 16 + 16 + 16 = 48 bytes.
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>The decrypted text, or empty when the password is wrong or the data is not ours.</summary>
        public static string GetDecryptedData(byte[] data, SecureString password)
        {
            try
            {
                byte[] salt = new byte[SaltSize];
                // Null data, or data shorter than the 32-byte salt and IV header, throws an
                // ArgumentException here or just below, which becomes the empty result.
                Array.Copy(data, salt, SaltSize);
                using (Aes aes = CreateAes(password, salt))
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(data, SaltSize, iv, 0, iv.Length);
                    aes.IV = iv;
                    int offset = SaltSize + iv.Length;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        // With a wrong password the padding check normally fails with a
                        // CryptographicException, which the catch below turns into the empty
                        // result.
                        byte[] plain = decryptor.TransformFinalBlock(data, offset, data.Length - offset);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }

        private static Aes CreateAes(SecureString password, byte[] salt)
        {
            // The default PBKDF2 hash is HMAC-SHA1, and 32 bytes make an AES-256 key; the caller
            // owns the returned Aes and disposes it.
            using (var key = new Rfc2898DeriveBytes(password.SecureStringToString(), salt, Iterations))
            {
                Aes aes = Aes.Create();
                aes.Key = key.GetBytes(32);
                return aes;
            }
        }
    }

    /// <summary>Conversions of secret data.</summary>
    public static class SecurityUtils
    {
        public static byte[] StrToByteArray(string text)
        {
            return IsvCommomnUtils.StrToByteArray(text);
        }
    }
}
