/*
 * Turns strings into a Base64-style text that always ends with "==" by encrypting them through
 * EncryptionHelpers with a fixed key and iv, and turns such text back. Scramble encrypts and then
 * pads the result, while Unscramble strips that padding through FromPseudoBase64String before
 * decrypting. A trailing "=" is the only marker of scrambled text: Scramble leaves input ending in
 * "=" unencrypted unless told otherwise, and Unscramble returns input unchanged unless it ends in
 * "=" and has at least four characters.
 */
using System;
using System.Diagnostics;

namespace WellaNor.Common.Utils
{
    /// <summary>
    /// Provides methods that encrypt and decrypt attributes
    /// </summary>
    public static class ScramblerHelpers
    {
        /// <summary>
        /// Scramble and Unscramble must use the same bytes here, or values scrambled earlier will
        /// not decrypt.
        /// </summary>
        private static readonly byte[] iv = { 0x4C, 0x41, 0xE7, 0x21, 0x6F, 0xCD, 0x05, 0x13, 0x17, 0x50, 0x63, 0x06, 0xEB, 0x1C, 0x0A, 0x35 };

        /// <summary>
        /// The size of the key in bytes
        /// </summary>
        public const int KeySizeInBytes = 16;

        /// <summary>
        /// Encrypts a string and returns the base 64 encoded, encrypted string
        /// </summary>
        /// <param name="value">String to be encrypted</param>
        public static string Scramble(string value)
        {
            // Passing false means a value that already ends in "=" is only padded, so scrambling
            // an already scrambled value does not encrypt it twice.
            return Scramble(value, false);
        }

        /// <summary>
        /// Encrypts a string and returns the base 64 encoded, encrypted string
        /// </summary>
        /// <param name="value">String to be encrypted</param>
        /// <param name="alwaysScramble">A boolean indicating whether we should always scramble the attribute or just the attributes that are not scrambled</param>
        public static string Scramble(string value, bool alwaysScramble)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            
            string pseudoBase64 = value;
            // Any input ending in "=", including plain text that happens to end that way, stays
            // unencrypted unless alwaysScramble is set.
            if (alwaysScramble || !value.EndsWith("=", StringComparison.OrdinalIgnoreCase) )
            {
                pseudoBase64 = EncryptionHelpers.Encrypt(value, GetKey(), iv);
            }

            // Pad out the result so that it always ends with "==".
            if (pseudoBase64.EndsWith("==", StringComparison.OrdinalIgnoreCase))
            {
                return pseudoBase64;
            }
            else if (pseudoBase64.EndsWith("=", StringComparison.OrdinalIgnoreCase))
            {
                // Example: "QUI=" becomes "QUI==", so at most two characters are ever added beyond
                // a real Base64 string.
                return pseudoBase64 + "=";
            }
            
            // Example: "QUJD" becomes "QUJD==", leaving a length remainder of 2 when divided by
            // four.
            return pseudoBase64 + "==";
        }

         /// <summary>
        /// Decrypts a string that was encrypted using the Scramble method above.
        /// </summary>
        /// <param name="value">String that was encrypted</param>
        /// <returns>
        /// Decrypted string. Empty if the value passed in is null or empty.
        /// Returns the value passed in if it is not scrambled.
        /// </returns>
        public static string Unscramble(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }

            // Short values and values without a trailing "=" are taken as never scrambled and
            // returned as they are.
            if (value.Length < 4 || !value.EndsWith("=", StringComparison.OrdinalIgnoreCase))
            {
                return value;
            }

            return EncryptionHelpers.Decrypt(FromPseudoBase64String(value), GetKey(), iv);
        }

        /// <summary>
        /// Converts from our "Pseudo-Base64 encoded string" to a real Base64 string so that it can be used
        /// by Convert.FromBase64String.
        /// </summary>
        /// <param name="pseudoBase64">The string to convert to a real base64 encoded string.</param>
        /// <returns>The string with the extra '=' characters removed, or the string itself if it is not pseudo-base64.</returns>
        public static string FromPseudoBase64String(string pseudoBase64)
        {
            // if the string has an equals at the end, we try to strip off any repeating '=' padding.
            if ( (pseudoBase64.Length >= 4) &&
                 (pseudoBase64.EndsWith("=", StringComparison.OrdinalIgnoreCase)) )
            {
                // Real Base64 length is a multiple of four, so the remainder equals the "="
                // characters Scramble added: "QUJD==" has length 6, 6 % 4 = 2, giving "QUJD";
                // "QUI==" gives "QUI="; "QQ==" has remainder 0 and stays whole.
                var extras = pseudoBase64.Length % 4;
                return pseudoBase64.Substring(0, pseudoBase64.Length - extras);
            }
            // if it doesn't end with a '=', we assume its a securestring that doesn't need any
            // Pseudo-base64 processing (like an attribute grabbed from a Profile.AdditionalInfo string).
            else
            {
                return pseudoBase64;
            }
        }

        [DebuggerHidden]
        private static byte[] GetKey()
        {
            // A new array is built on every call, so a caller that changes the returned bytes does
            // not affect later calls.
            byte[] key = new byte[]
            {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
            };

            return key;
        }
    }
}
