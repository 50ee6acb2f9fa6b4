using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Web.Configuration;
using System.Web.Hosting;

namespace WellaNor.Common.Utils
{
    /// <summary>
    /// Helper methods for encrypting and decrypting data
    /// </summary>
    public static class EncryptionHelpers
    {
        /// <summary>
        /// A constant for the section name of where the encryption key is stored in the configuration file
        /// </summary>
        public const string EncryptedConfigurationSectionName = "encryptionKey";

        /// <summary>
        /// A constant for the key name of where the encryption key is stored in the configuration file
        /// </summary>
        public const string EncryptedConfigurationSectionDataKeyName = "Key";

        /// <summary>
        /// This is the length in bytes of the key we are using
        /// </summary>
        public const Int32 KeySizeInBytes = 32;

        /// <summary>
        /// This is the length in bytes of the initialization vector we are using to randomize our encryption
        /// </summary>
        public const Int32 IVSizeInBytes = 16;

        /// <summary>
        /// Uses the value stored in <see cref="EncryptedConfigurationSectionName"/> and in the current web.config or app.config to encrypt.
        /// </summary>
        /// <param name="value">The value to be encrypted</param>
        /// <returns>A cipher text that is the encrypted version of <paramref name="value"/></returns>
        public static string Encrypt(string value)
        {
            // An empty or null value never touches the configuration, so no key is needed to
            // encrypt it and the result is an empty string.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Each call draws a fresh random IV and stores it in front of the cipher text, so
            // encrypting the same value twice gives different output, and Decrypt(string) can
            // still recover the IV.
            return Encrypt(value, GetKey(), GetIV(), true);
        }

        /// <summary>
        /// Uses the provided key to encrypt the value
        /// </summary>
        /// <param name="value">The value to be encrypted</param>
        /// <param name="key">The byte[] key to use while encrypting</param>
        /// <returns>A cipher text that is the encrypted version of <paramref name="value"/></returns>
        public static string Encrypt(string value, byte[] key)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // The IV is prepended here too, so the output can be read back with Decrypt(value,
            // key).
            return Encrypt(value, key, GetIV(), true);
        }

        /// <summary>
        /// Uses the value stored in <see cref="EncryptedConfigurationSectionName"/> and in the current web.config or app.config to decrypt.
        /// </summary>
        /// <param name="value">The cipher text to be decrpyted</param>
        /// <returns>The plain text that is the decrypted version of <paramref name="value"/></returns>
        public static string Decrypt(string value)
        {
            // Only an empty or null value skips the key lookup; any other value needs the
            // protected key section in configuration, or ReadKeyFromConfiguration throws.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // This overload expects the IV-prefixed layout that Encrypt(string) produces.
            return Decrypt(value, GetKey());
        }

        /// <summary>
        /// Encrypt the given <paramref name="value"/> using the provided <paramref name="key"/> and <paramref name="initVector"/>,
        /// without the initialization vector in the result; <see cref="Decrypt(string, byte[], byte[])"/> reads it back.
        /// </summary>
        /// <param name="value">The value to be encrypted</param>
        /// <param name="key">The byte[] key to use while encrypting</param>
        /// <param name="initVector">The initialization vector to use while encrypting</param>
        /// <returns>A cipher text that is the encrypted version of <paramref name="value"/></returns>
        public static string Encrypt(string value, byte[] key, byte[] initVector)
        {
            return Encrypt(value, key, initVector, false);
        }

        /// <summary>
        /// Encrypt the given <paramref name="value"/> using the provided <paramref name="key"/> and <paramref name="initVector"/>.
        /// </summary>
        /// <param name="value">The value to be encrypted</param>
        /// <param name="key">The byte[] key to use while encrypting</param>
        /// <param name="initVector">The initialization vector to use while encrypting</param>
        /// <param name="prependIVToEncryptedData">True to prepend the initialization vector to the encrypted data, which
        /// can be useful if you don't have access to the initialization vector on decryption.</param>
        /// <returns>A cipher text that is the encrypted version of <paramref name="value"/></returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="initVector"/> is null</exception>
        /// <remarks><paramref name="key"/> must also be the size of {@see KeySizeInBytes}, or an exception will be thrown by the
        /// underlying CryptoServiceProvider.</remarks>
        public static string Encrypt(string value, byte[] key, byte[] initVector, bool prependIVToEncryptedData)
        {
            // An empty input returns before the IV is checked, so a null IV is accepted when the
            // value is empty.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            if (initVector == null)
            {
                throw new ArgumentNullException("initVector");
            }

            string result;
            using (AesCryptoServiceProvider cipher = new AesCryptoServiceProvider())
            {
                // The memory stream is disposed by hand rather than in a using block, because
                // disposing the CryptoStream closes it as well.
                MemoryStream resultStream = new MemoryStream();
                try
                {
                    // The key must be 32 bytes and the IV 16 bytes for AES; other sizes make
                    // CreateEncryptor throw.
                    CryptoStream cipherStream = new CryptoStream(resultStream, cipher.CreateEncryptor(key, initVector), CryptoStreamMode.Write);
                    try
                    {
                        using (StreamWriter writer = new StreamWriter(cipherStream))
                        {
                            // The writer now owns the CryptoStream, so the local reference is
                            // cleared and the finally block disposes it only if the writer was
                            // never created.
                            cipherStream = null;  // Avoid calling dispose twice on the CryptoStream despite FxCop warning

                            writer.Write(value);
                            writer.Flush();
                            ((CryptoStream)writer.BaseStream).FlushFinalBlock();

                            // ToArray still works here, before the writer closes the chain.
                            byte[] encryptedData = resultStream.ToArray();
                            if (prependIVToEncryptedData)
                            {
                                // Layout: 16 IV bytes, then the cipher text. For example, a 5-byte
                                // plain text pads to one 16-byte block, which gives 32 bytes, or
                                // 44 Base64 characters.
                                byte[] resultWithInitVector = new byte[ IVSizeInBytes + encryptedData.Length ];

                                // copy the IV into the byte[] that will be returned
                                Array.Copy(initVector, resultWithInitVector, IVSizeInBytes);

                                // copy the encrypted data to the remaining part of the byte[]
                                Array.Copy(encryptedData, 0, resultWithInitVector, IVSizeInBytes, encryptedData.Length);

                                result = Convert.ToBase64String(resultWithInitVector);
                            }
                            else
                            {
                                result = Convert.ToBase64String(encryptedData);
                            }
                        }
                    }
                    finally
                    {
                        // This is non-null only if the StreamWriter constructor failed, so the
                        // CryptoStream is disposed here exactly once.
                        if (cipherStream != null)
                        {
                            cipherStream.Dispose();
                        }

                        // Once the CryptoStream has been created, it owns the memory stream, so
                        // the outer finally must not dispose it again.
                        resultStream = null;  // Avoid calling dispose twice on the MemoryStream
                    }
                }
                finally
                {
                    if (resultStream != null)
                    {
                        resultStream.Dispose();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Decrypt the cipher text using the provided <paramref name="key"/> and <paramref name="initVector"/>.
        /// </summary>
        /// <param name="value">The cipher text to be decrpyted</param>
        /// <param name="key">The byte[] key to use while decrypting</param>
        /// <param name="initVector">The initialization vector to use while decrypting</param>
        /// <returns>The plain text that is the decrypted version of <paramref name="value"/></returns>
        public static string Decrypt(string value, byte[] key, byte[] initVector)
        {
            // As with Encrypt, an empty value returns before the IV is checked.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            if (initVector == null)
            {
                throw new ArgumentNullException("initVector");
            }

            // A value that is not valid Base64 throws FormatException here.
            return Decrypt(Convert.FromBase64String(value), key, initVector);
        }

        /// <summary>
        /// Decrypt the cipher text using the provided <paramref name="key"/>.
        /// </summary>
        /// <param name="value">The cipher text to be decrypted</param>
        /// <param name="key">The byte[] key to use while decrypting</param>
        /// <returns>The plain text that is the decrypted version of <paramref name="value"/></returns>
        public static string Decrypt(string value, byte[] key)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // The input must be in the layout Encrypt writes when the IV is prepended: the IV
            // first, then the cipher text.
            byte[] encryptedValue = Convert.FromBase64String(value);

            // A value of exactly 16 bytes passes this check but leaves no cipher text to decrypt.
            if (encryptedValue.Length < IVSizeInBytes)
            {
                throw new ArgumentException(CommonStrings.ArgumentValueInvalid, "value");
            }

            // remove the initialization vector from the encrypted data
            byte[] encryptedData = new byte[encryptedValue.Length - IVSizeInBytes];
            // The bytes after the first 16 are the cipher text.
            Array.Copy(encryptedValue, IVSizeInBytes, encryptedData, 0, encryptedData.Length);

            // pull the initialization vector from the encrypted data
            byte[] initVector = new byte[IVSizeInBytes];
            // The first 16 bytes are the IV.
            Array.Copy(encryptedValue, 0, initVector, 0, initVector.Length);

            return Decrypt(encryptedData, key, initVector);
        }

        /// <summary>
        /// Retrieve the encryption key from the current application's configuration file.
        /// </summary>
        /// <param name="config">The application's configuration file</param>
        /// <returns>A <see cref="System.Byte[]"/> with the encryption key in it.</returns>
        [DebuggerHidden]
        public static byte[] ReadKeyFromConfiguration(Configuration config)
        {
            // The section must be declared as an AppSettingsSection; a section of any other type
            // also ends up null here.
            AppSettingsSection keySection = config.GetSection(EncryptedConfigurationSectionName) as AppSettingsSection;
            if (keySection == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Failed to load configuration section {0} in configuration file {1}", EncryptedConfigurationSectionName, config.FilePath));
            }

            // The key is read only from a section that is encrypted by protected configuration. A
            // plain-text section is refused even if it holds a key.
            if (!keySection.SectionInformation.IsProtected)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Configuration section {0} is not protected", EncryptedConfigurationSectionName));
            }

            // it is safe to access the key now that we have verified that the section is encrypted
            string encryptedKey = null;
            // The indexer returns null for a missing entry, so the presence check comes before
            // reading Value.
            if (keySection.Settings[EncryptedConfigurationSectionDataKeyName] != null)
            {
                encryptedKey = keySection.Settings[EncryptedConfigurationSectionDataKeyName].Value;
            }

            if (encryptedKey == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Could not find key {0} in configuration section {1}", EncryptedConfigurationSectionDataKeyName, EncryptedConfigurationSectionName));
            }

            // The stored value is Base64. It must decode to 32 bytes to work with AES as used
            // here.
            return Convert.FromBase64String(encryptedKey);
        }

        /// <summary>
        /// Re-encrypt the provided plaintext value with the current key
        /// </summary>
        /// <param name="previousEncryptedValue">A previously encrypted value</param>
        /// <param name="previousKey">The key used to encrypt the previous value</param>
        /// <returns>The text encrypted with the current key</returns>
        /// <exception cref="System.ArgumentNullException">If previousKey is null or empty</exception>
        public static string Reencrypt(string previousEncryptedValue, byte[] previousKey)
        {
            // Unlike Encrypt and Decrypt, Reencrypt rejects null rather than mapping it to an
            // empty string, but an empty string still passes and returns empty.
            if (previousEncryptedValue == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "previousEncryptedValue"));
            }

            if (previousKey == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "previousKey"));
            }

            // The old value must carry its IV as a prefix. The new cipher text gets a fresh IV and
            // the key from configuration.
            return Encrypt(Decrypt(previousEncryptedValue, previousKey), GetKey(), GetIV(), true);
        }

        /// <summary>
        /// Re-encrypt the provided plaintext value with the provided key
        /// </summary>
        /// <param name="previousEncryptedValue">A previously encrypted value</param>
        /// <param name="previousKey">The key used to encrypt the previous value</param>
        /// <param name="newKey">The key to use for re-encrypting</param>
        /// <returns>The text encrypted with the provided <paramref name="newKey"/></returns>
        /// <exception cref="System.ArgumentNullException">If newKey or previousKey is null or empty</exception>
        public static string Reencrypt(string previousEncryptedValue, byte[] previousKey, byte[] newKey)
        {
            if (previousEncryptedValue == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "previousEncryptedValue"));
            }

            if (previousKey == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "previousKey"));
            }

            if (newKey == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "newKey"));
            }

            // The result is IV-prefixed with a fresh IV, so it can be read back with
            // Decrypt(value, newKey).
            return Encrypt(Decrypt(previousEncryptedValue, previousKey), newKey, GetIV(), true);
        }

        /// <summary>
        /// Re-encrypt the provided plaintext value with the provided key
        /// </summary>
        /// <param name="previousEncryptedValue">A previously encrypted value</param>
        /// <param name="previousKey">The key used to encrypt the previous value</param>
        /// <param name="newKey">The key to use for re-encrypting</param>
        /// <param name="previousIV">The initialization vector that was used on the previous encryption</param>
        /// <returns>The text encrypted with the provided <paramref name="newKey"/></returns>
        /// <exception cref="System.ArgumentNullException">If newKey, previousIV, or previousKey is null or empty</exception>
        public static string Reencrypt(string previousEncryptedValue, byte[] previousKey, byte[] newKey, byte[] previousIV)
        {
            if (previousEncryptedValue == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "previousEncryptedValue"));
            }

            if (previousKey == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "previousKey"));
            }

            if (previousIV == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "previousIV"));
            }

            if (newKey == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "newKey"));
            }

            // The old cipher text is treated as having no IV prefix, because the separate
            // previousIV is used instead.
            return Encrypt(Decrypt(previousEncryptedValue, previousKey, previousIV), newKey, GetIV(), true);
        }

        /// <summary>
        /// Re-encrypt the provided plaintext value with the provided key
        /// </summary>
        /// <param name="previousEncryptedValue">A previously encrypted value</param>
        /// <param name="previousKey">The key used to encrypt the previous value</param>
        /// <param name="newKey">The key to use for re-encrypting</param>
        /// <param name="previousIV">The initialization vector that was used on the previous encryption</param>
        /// <param name="newIV">The new initialization vector to use for re-encrypting.</param>
        /// <returns>The text encrypted with the provided <paramref name="newKey"/></returns>
        /// <exception cref="System.ArgumentNullException">
        /// If newKey, previousKey, or newIV is null or empty
        /// </exception>
        public static string Reencrypt(string previousEncryptedValue, byte[] previousKey, byte[] newKey, byte[] previousIV, byte[] newIV)
        {
            if (previousEncryptedValue == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "previousEncryptedValue"));
            }

            if (previousKey == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "previousKey"));
            }

            if (newKey == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "newKey"));
            }

            if (newIV == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNullError, "newIV"));
            }

            // A null previousIV means the old value carries its IV as a prefix.
            if (previousIV == null)
            {
                return Encrypt(Decrypt(previousEncryptedValue, previousKey), newKey, newIV, true);
            }

            // The caller-supplied newIV is prepended, so reusing it for many values gives equal
            // cipher texts for equal plain texts.
            return Encrypt(Decrypt(previousEncryptedValue, previousKey, previousIV), newKey, newIV, true);
        }

        /// <summary>
        /// Retrieve the current encryption key from the app or web config.
        /// </summary>
        /// <returns>The <see cref="System.Byte[]"/> encryption key</returns>
        [DebuggerHidden]
        private static byte[] GetKey()
        {
            Configuration config = null;
            // Under ASP.NET the key comes from the application's root web.config; otherwise it
            // comes from the executable's app.config.
            if (HostingEnvironment.IsHosted)
            {
                config = WebConfigurationManager.OpenWebConfiguration("~");
            }
            else
            {
                config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }

            return ReadKeyFromConfiguration(config);
        }

        /// <summary>
        /// Retrieves an initialization vector, used with cipher block chaining
        /// </summary>
        /// <returns>A random, non-zero 16-byte buffer</returns>
        private static byte[] GetIV()
        {
            byte[] rgbIV = new Byte[IVSizeInBytes];

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                // GetNonZeroBytes leaves out zero bytes, so each IV byte takes one of 255 values
                // rather than 256.
                rng.GetNonZeroBytes(rgbIV);
            }

            return rgbIV;
        }

        /// <summary>
        /// Decrypt the <paramref name="value"/> using the provided key and initialization vector.
        /// </summary>
        /// <remarks>
        /// This method assumes that <paramref name="value"/> has already had any initialization vector removed from the
        /// beginning of the actual encrypted data.  (I.e. only the real encrypted data will be passed into this method)
        /// </remarks>
        /// <param name="value">The actual encrypted data</param>
        /// <param name="key">The key to use to decrypt the data</param>
        /// <param name="initVector">The initialization vector to use to decrypt the data</param>
        /// <returns>The plain text</returns>
        private static string Decrypt(byte[] value, byte[] key, byte[] initVector)
        {
            string result = null;

            using (AesCryptoServiceProvider cipher = new AesCryptoServiceProvider())
            {
                MemoryStream inputStream = new MemoryStream(value);
                try
                {
                    // The IV must be 16 bytes; the key size rules of Encrypt apply here too.
                    CryptoStream cryptStream = new CryptoStream(inputStream,
                                                                cipher.CreateDecryptor(key, initVector),
                                                                CryptoStreamMode.Read);
                    // The CryptoStream now owns the memory stream and closes it when disposed.
                    inputStream = null;  // Avoid calling dispose twice on the MemoryStream inputStream despite FxCop warning

                    try
                    {
                        using (StreamReader reader = new StreamReader(cryptStream))
                        {
                            // The reader owns the CryptoStream from here on.
                            cryptStream = null;  // Avoid calling dispose twice on the CryptoStream despite FxCop warning
                            // A wrong key or IV usually surfaces here as a CryptographicException
                            // from bad padding.
                            result = reader.ReadToEnd();
                        }
                    }
                    finally
                    {
                        if (cryptStream != null)
                        {
                            cryptStream.Dispose();
                        }
                    }
                }
                finally
                {
                    if (inputStream != null)
                    {
                        inputStream.Dispose();
                    }
                }
            }

            return result;
        }
    }
}
