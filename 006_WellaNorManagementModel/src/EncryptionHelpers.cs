using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WellaNor.ManagementModel
{
    /// <summary>
    /// EncryptionHelpers is a public static class that provides helpers for encrypting and decrypting strings.
    /// </summary>
    public static class EncryptionHelpers
    {
        /// <summary>
        /// The key size for encrypting.
        /// </summary>
        private const int KeySize = 128;

        /// <summary>
        /// The initialization vector used when decrypting/encrypting passwords (placeholder value).
        /// </summary>
        private static readonly byte[] iv = new byte[16];

        /// <summary>
        /// Encrypts the specified string, a plain value, even if it ends in '='.
        /// </summary>
        /// <param name="value">The string to encrypt.</param>
        /// <returns>The encrypted string.</returns>
        [DebuggerHidden]
        public static string Encrypt(string value)
        {
            return Encrypt(value, true);
        }

        /// <summary>
        /// Encrypts the specified string.
        /// </summary>
        /// <param name="value">The string to encrypt.</param>
        /// <param name="alwaysEncrypt">Determines whether to encrypt even if the value already looks encrypted.</param>
        /// <returns>The encrypted string.</returns>
        [DebuggerHidden]
        public static string Encrypt(string value, bool alwaysEncrypt)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            string encryptedString = value;
            if (alwaysEncrypt
                || !encryptedString.EndsWith("=", StringComparison.OrdinalIgnoreCase))
            {
                using (var destination = new MemoryStream(value.Length))
                {
                    using (var algorithm = new RijndaelManaged())
                    {
                        algorithm.KeySize = KeySize;
                        algorithm.IV = iv;
                        algorithm.Padding = PaddingMode.PKCS7;
                        algorithm.Key = FormKey();
                        var cryptoStream = new CryptoStream(destination, algorithm.CreateEncryptor(), CryptoStreamMode.Write);
                        byte[] buffer = Encoding.UTF8.GetBytes(value);
                        cryptoStream.Write(buffer, 0, buffer.Length);
                        cryptoStream.FlushFinalBlock();
                        encryptedString = Convert.ToBase64String(destination.ToArray());
                    }
                }
            }

            if (!encryptedString.EndsWith("==", StringComparison.OrdinalIgnoreCase))
            {
                if (encryptedString.EndsWith("=", StringComparison.OrdinalIgnoreCase))
                {
                    encryptedString += "=";
                }
                else
                {
                    encryptedString += "==";
                }
            }

            return encryptedString;
        }

        /// <summary>
        /// Decrypts the specified string.
        /// </summary>
        /// <param name="value">The string to decrypt.</param>
        /// <returns>The decrypted string.</returns>
        [DebuggerHidden]
        public static string Decrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            string decryptedString = value;

            if (decryptedString.Length >= 4
                && decryptedString.EndsWith("=", StringComparison.OrdinalIgnoreCase))
            {
                int nums = decryptedString.Length % 4;
                decryptedString = decryptedString
                    .Substring(0, decryptedString.Length - nums);
                byte[] bytes = Convert.FromBase64String(decryptedString);

                using (var destination = new MemoryStream(bytes))
                {
                    using (var algorithm = new RijndaelManaged())
                    {
                        algorithm.KeySize = KeySize;
                        algorithm.IV = iv;
                        algorithm.Padding = PaddingMode.PKCS7;
                        algorithm.Key = FormKey();
                        var cryptoStream = new CryptoStream(destination, algorithm.CreateDecryptor(), CryptoStreamMode.Read);
                        byte[] data = new byte[bytes.Length + 1];
                        cryptoStream.Read(data, 0, bytes.Length);
                        decryptedString = Encoding.UTF8.GetString(data)
                            .Replace("\0", string.Empty);
                    }
                }
            }

            return decryptedString;
        }

        /// <summary>
        /// Forms the key.
        /// </summary>
        /// <returns>The key (placeholder value).</returns>
        [DebuggerHidden]
        private static byte[] FormKey()
        {
            var key = new byte[16];
            return key;
        }
    }
}
