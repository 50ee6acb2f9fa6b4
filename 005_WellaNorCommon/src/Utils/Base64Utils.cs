namespace WellaNor.Common.Utils
{
    using System;
    using System.Text;

    /// <summary>
    /// Base64 of UTF-8 text, as the repository's "Identity" and "Tenant" request headers carry it.
    /// </summary>
    public static class Base64Utils
    {
        /// <summary>
        /// Encodes the UTF-8 bytes of a string; null stays null.
        /// </summary>
        public static string EncodeStringToBase64(string value)
        {
            if (value == null)
            {
                return null;
            }

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Decodes base64 back to the UTF-8 string; null or empty input is returned as it is.
        /// </summary>
        public static string DecodeStringFromBase64(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
