/*
 * Sets a query-collection entry to the given value, or removes the key entirely when the value is
 * null, replacing any earlier values.
 */
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Web;

namespace EvteTo.Cafe
{
    internal static class UriExtensions
    {
        public static void AddIfNotNull(
            this NameValueCollection nv, string key, string value
        )
        {
            if ( value == null ) {
                nv.Remove(key);
            } else {
                nv.Set(key, value);
            }
        }
    }
}
