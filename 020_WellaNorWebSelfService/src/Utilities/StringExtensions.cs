namespace WellaNor.Web.SelfService.Utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// The value cut to at most maxLength characters; when cut, the suffix (if any) ends it
        /// within that length.
        /// </summary>
        public static string Truncate(this string value, int maxLength, string suffix = null)
        {
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }

            suffix = suffix ?? string.Empty;
            var keep = maxLength - suffix.Length;
            return keep > 0 ? value.Substring(0, keep) + suffix : value.Substring(0, maxLength);
        }
    }
}
