using System.Collections.Generic;

namespace WellaNor.Common.Utils
{
    /// <summary>
    /// String list helpers.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Joins the items with ", " in their order, e.g. "vm1, vm2".
        /// </summary>
        public static string CreateCommaSeparatedList(IEnumerable<string> items)
        {
            return string.Join(", ", items);
        }
    }
}
