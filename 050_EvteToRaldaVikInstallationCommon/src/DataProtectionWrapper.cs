namespace EvteTo.RaldaVik.Installation.Common
{

    using System.Security.Cryptography;
    // ReSharper disable once RedundantUsingDirective
    using System;
    using System.Text;

    /// <summary>
    /// All overloads pass straight through to ProtectedData, so the output can only be decrypted by
    /// a matching Unprotect call with the same entropy and scope.
    /// </summary>
    public static class DataProtectionWrapper
    {
        /// <summary>
        ///     This method wraps the Protect method of the Microsoft.Win32.ProtectedData class. It provides a convenient
        ///     way to encrypt small chunks of data. The Protect method does not require any arguments
        ///     to be specified besides the data to be encrypted, therefore the other overload methods are created
        /// </summary>
        /// <param name="data">Data that needs to be encrypted</param>
        /// <returns>Encrypted data</returns>
        public static byte[] Protect(byte[] data)
        {
            // CurrentUser scope binds the ciphertext to the Windows account running the installer,
            // so a value protected under one account cannot be read back under another.
            return ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
        }

        /// <summary>
        ///     This method wraps the Protect method of the Microsoft.Win32.ProtectedData class. It provides a convenient
        ///     way to encrypt small chunks of data. To avoid misuse and the required extra variable initialization, an
        ///     overload is provided for the same method that does not need the additionalEntropy parameter
        /// </summary>
        /// <param name="data">Data that needs to be encrypted</param>
        /// <param name="additionalEntropy">An optional parameter to apply unique entropy</param>
        /// <returns>Encrypted data</returns>
        public static byte[] Protect(byte[] data, byte[] additionalEntropy)
        {
            // The entropy passed here must be supplied again, byte for byte, to Unprotect; this
            // class has no Unprotect overload that takes entropy with the default scope, so the
            // three-argument overload is needed for that.
            return ProtectedData.Protect(data, additionalEntropy, DataProtectionScope.CurrentUser);
        }

        /// <summary>
        ///     Protect data using the Windows Data Protection API with user supplied additional data that is required
        ///     in the process of unencrypting the data
        /// </summary>
        /// <param name="data">The encrypted data. Must not be null</param>
        /// <param name="additionalEntropy">Optional additional entropy. Can be null</param>
        /// <param name="scope">The scope of the data protection</param>
        /// <returns>The encrypted data</returns>
        public static byte[] Protect(byte[] data, byte[] additionalEntropy, DataProtectionScope scope)
        {
            // The caller chooses the scope; LocalMachine output can be read back by any account on
            // the same machine, CurrentUser output only by the same user.
            return ProtectedData.Protect(data, additionalEntropy, scope);
        }

        /// <summary>
        ///     This method wraps the Unprotect method of the Microsoft.Win32.ProtectedData class. It provides a convenient
        ///     way to decrypt small chunks of data. The Protect method does not require any arguments
        ///     to be specified besides the data to be decrypted, therefore the other overload methods are created
        /// </summary>
        /// <param name="data">Data that needs to be decrypted</param>
        /// <returns>Decrypted data</returns>
        public static byte[] Unprotect(byte[] data)
        {
            // Only reverses data protected with no entropy and CurrentUser scope, such as the
            // output of Protect(byte[]); anything else fails inside ProtectedData.
            return ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
        }


        /// <summary>
        ///     This method wraps the Unprotect method of the Microsoft.Win32.ProtectedData class. It provides a convenient
        ///     way to decrypt small chunks of data. The to avoid misuse and the required extra variable initialization,
        ///     overloads are provided for the same method
        /// </summary>
        /// <param name="data">Data that needs to be decrypted</param>
        /// <param name="additionalEntropy">An optional parameter to apply unique entropy</param>
        /// <param name="scope">The scope of the unprotected data</param>
        /// <returns>The decrypted data</returns>
        public static byte[] Unprotect(byte[] data, byte[] additionalEntropy, DataProtectionScope scope)
        {
            // The entropy and scope must equal those used at protection time, or decryption fails.
            return ProtectedData.Unprotect(data, additionalEntropy, scope);
        }

        /// <summary>
        ///     This method protects string data using the Protect and base 64 encoding.
        ///     The encoding will return the string input back to its default value if
        ///     the input string is null or empty.
        /// </summary>
        /// <param name="data">string to be encrypted and encoded.</param>
        /// <returns>The protected, base64 encoded string.</returns>
        public static string Protect(string data)
        {
            // If string is null or empty, it should not be protected or encoded.
            if (string.IsNullOrEmpty(data))
            {
                // Null and empty input come back unchanged, so a caller can round-trip an unset
                // setting without special cases; Unprotect(string) mirrors this.
                return data;
            }

            // UTF-8 here must match the decoding in Unprotect(string); changing one without the
            // other corrupts every stored value.
            byte[] stringAsBytes = Encoding.UTF8.GetBytes(data);
            byte[] bytesAsProtected = Protect(stringAsBytes);
            // Base64 makes the binary ciphertext storable as text, for example in a configuration
            // or registry string.
            string returnValue = Convert.ToBase64String(bytesAsProtected);

            return returnValue;
        }

        /// <summary>
        ///     This method unprotects data using the Unprotect and base 64 encoding.
        ///     The encoding will return the string input back to its default value if
        ///     the input string is null or empty.
        /// </summary>
        /// <param name="data64">string to be unprotected and encoded.</param>
        /// <returns>The unprotected, base64 encoded string.</returns>
        public static string Unprotect(string data64)
        {
            // If string is null or empty, it should not be unprotected or encoded.
            if (string.IsNullOrEmpty(data64))
            {
                // Mirrors Protect(string): null or empty means nothing was protected, so there is
                // nothing to decode.
                return data64;
            }

            // Throws FormatException when the text is not valid Base64, for example a value stored
            // in plain text.
            byte[] base64encodedData = Convert.FromBase64String(data64);
            // Uses the no-entropy CurrentUser overload, so this only reverses values made by
            // Protect(string) under the same Windows account.
            byte[] base64encodedDataAsUnprotected = Unprotect(base64encodedData);
            // Encoding.Unicode causes issues when processing the string.
            return Encoding.UTF8.GetString(base64encodedDataAsUnprotected);
        }
    }
}
