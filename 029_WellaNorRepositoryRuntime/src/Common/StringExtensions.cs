namespace WellaNor.Common.Base
{
    /// <summary>
    /// String helpers of the repository's service operations.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// Cuts a string to at most maxLength characters; null stays null.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength);
        }
    }
}
