using System.Diagnostics.CodeAnalysis;
using System.Web.Script.Serialization;

namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    /// <summary>
    /// Utility class which help in JSon deserialization/serialization
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Covert JSon to string
        /// </summary>
        /// <param name="jsonObject"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]

        public static string JsonObjectToString(object jsonObject)
        {
            // Uses JavaScriptSerializer, whose date and dictionary formats differ from other JSON
            // libraries.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(jsonObject);
        }

        /// <summary>
        /// Converts string to Json
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public static T StringToJsonObject<T>(string jsonString)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Throws on malformed JSON; a null input throws ArgumentNullException.
            return serializer.Deserialize<T>(jsonString);
        }
    }
}
