using System;
using System.Data.Services.Client;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using WellaNor.Common.Utils;
using WellaNor.Repository.CoreModel;

namespace WellaNor.Repository.Core
{
    /// <summary>
    /// Static helpers for named global properties. Each public call builds its own context, so no
    /// read is cached between calls.
    /// </summary>
    public static class GlobalPropertyHelper
    {
        private const string TrueString = "True";
        private const string FalseString = "False";

        /// <summary>
        ///     Checks if a property exists
        /// </summary>
        /// <param name="propertyName">Property name to check for existence</param>
        /// <returns>Boolean indicating if property exists</returns>
        public static bool Exists(string propertyName)
        {
            // A fresh context per call means the lookup always goes to the store, never to
            // entities tracked elsewhere.
            CoreModelEntities coreModelEntities = ModelContextFactory.CreateModelContext<CoreModelEntities>();

            // Get the property object that matches the search talk
            GlobalPropertyItem propertyItem =
                coreModelEntities.GlobalPropertyItems.Where(p => p.Name == propertyName)
                                  .FirstOrDefault();

            // Existence is by name only; the item's flags and value are not examined, so a
            // property with a null value still counts.
            return propertyItem != null;
        }

        /// <summary>
        ///     Sets the value of a global property
        /// </summary>
        /// <param name="propertyName">Property name to set the value for</param>
        /// <param name="propertyValue">Property value to set</param>
        public static void SetValue(string propertyName, string propertyValue)
        {
            // Build a new entities context because the VIM context
            // may not have all of our necessary mappings
            CoreModelEntities coreContext = ModelContextFactory.CreateModelContext<CoreModelEntities>();

            // Uses the locally configured context; the private overload throws when the name is
            // not found.
            SetValue(coreContext, propertyName, propertyValue);
        }

        /// <summary>
        ///     Sets a global property with consideration to the current configuration.
        ///     This method is used when context is not available, such as within an activity.
        /// </summary>
        /// <param name="propertyName">Property to set</param>
        /// <param name="propertyValue">Property value</param>
        /// <param name="httpRootRepository">Current repository server</param>
        public static void SetValue(string propertyName, string propertyValue, string httpRootRepository)
        {
            // An empty or null server address falls back to the locally configured store.
            if (!string.IsNullOrEmpty(httpRootRepository))
            {
                CoreModelEntities coreContext = CreateCoreModelContext(httpRootRepository);
                SetValue(coreContext, propertyName, propertyValue);
            }
            else
            {
                SetValue(propertyName, propertyValue);
            }
        }

        /// <summary>
        ///     Sets the value of a global property.
        ///     Boolean data type overload.
        /// </summary>
        /// <param name="propertyName">Property name to set the value for</param>
        /// <param name="propertyValue">Property value to set</param>
        public static void SetValue(string propertyName, bool propertyValue)
        {
            // Stored as "True" or "False", the same text the Boolean read path compares against.
            SetValue(propertyName, SerializeValue(propertyValue));
        }

        /// <summary>
        ///     Sets the value of a global property.
        ///     DateTime data type overload.
        /// </summary>
        /// <param name="propertyName">Property name to set the value for</param>
        /// <param name="propertyValue">Property value to set</param>
        public static void SetValue(string propertyName, DateTime propertyValue)
        {
            // Stored in the sortable "s" form, e.g. 2020-01-31T14:05:00, which the DateTime read
            // path parses exactly.
            SetValue(propertyName, SerializeValue(propertyValue));
        }

        /// <summary>
        ///     Sets the value of a global property.
        ///     Integer data type overload.
        /// </summary>
        /// <param name="propertyName">Property name to set the value for</param>
        /// <param name="propertyValue">Property value to set</param>
        public static void SetValue(string propertyName, int propertyValue)
        {
            SetValue(propertyName, SerializeValue(propertyValue));
        }

        /// <summary>
        ///     Sets the value of a global property using serialization to handle the object type
        /// </summary>
        /// <param name="propertyName">Property name to set the value for</param>
        /// <param name="propertyValue">Property value to set</param>
        public static void SetValue<TValue>(string propertyName, TValue propertyValue)
        {
            // Types not listed in SerializeValue are stored as XML, so the type must be
            // XmlSerializer-compatible to be read back.
            SetValue(propertyName, SerializeValue(propertyValue));
        }

        /// <summary>
        /// Returns the stored text as is; an encrypted property comes back still scrambled. Returns
        /// null when the name is not found.
        /// </summary>
        public static string GetValue(string propertyName)
        {
            CoreModelEntities coreModelEntities = ModelContextFactory.CreateModelContext<CoreModelEntities>();

            // Get the property object that matches the search talk
            GlobalPropertyItem propertyItem =
                coreModelEntities.GlobalPropertyItems.Where(p => p.Name == propertyName)
                                  .FirstOrDefault();

            if (propertyItem != null)
            {
                return propertyItem.Value;
            }

            return null;
        }

        /// <summary>
        /// A null root address is turned into an empty string, which selects the local store.
        /// </summary>
        public static string GetValue(string propertyName, Uri rootRepository)
        {
            string repositoryAddress =
                (rootRepository != null)
                    ? rootRepository.AbsoluteUri
                    : string.Empty;

            CoreModelEntities coreModelEntities = CreateCoreModelContext(repositoryAddress);

            // Get the property object that matches the search talk
            GlobalPropertyItem propertyItem =
                coreModelEntities.GlobalPropertyItems.Where(p => p.Name == propertyName)
                                  .FirstOrDefault();

            if (propertyItem != null)
            {
                return propertyItem.Value;
            }

            return null;
        }

        /// <summary>
        /// Like the overload above, but returns defaultValue when the name is missing. The stored
        /// value is never unscrambled.
        /// </summary>
        public static string GetValue(string propertyName, Uri rootRepository, string defaultValue)
        {
            string repositoryAddress =
                (rootRepository != null)
                    ? rootRepository.AbsoluteUri
                    : string.Empty;

            CoreModelEntities coreModelEntities = CreateCoreModelContext(repositoryAddress);

            // Get the property object that matches the search talk
            GlobalPropertyItem propertyItem =
                coreModelEntities.GlobalPropertyItems.Where(p => p.Name == propertyName)
                                  .FirstOrDefault();

            if (propertyItem != null)
            {
                return propertyItem.Value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns the raw stored text even for encrypted properties, unlike GetValue(string,
        /// string), which unscrambles them.
        /// </summary>
        public static string GetValueNoDecryption(string propertyName, string defaultValue)
        {
            CoreModelEntities coreModelEntities = ModelContextFactory.CreateModelContext<CoreModelEntities>();

            // Get the property object that matches the search talk
            GlobalPropertyItem propertyItem =
                coreModelEntities.GlobalPropertyItems.Where(p => p.Name == propertyName)
                                  .FirstOrDefault();

            if (propertyItem != null)
            {
                return propertyItem.Value;
            }

            return defaultValue;
        }

        public static string GetValue(string propertyName, string defaultValue)
        {
            CoreModelEntities coreModelEntities = ModelContextFactory.CreateModelContext<CoreModelEntities>();

            // Get the property object that matches the search talk
            GlobalPropertyItem propertyItem =
                coreModelEntities.GlobalPropertyItems.Where(p => p.Name == propertyName)
                                  .FirstOrDefault();
            // Unscrambles encrypted values; defaultValue is only used when no item matches.
            return GetInnerValue(propertyItem, defaultValue);
        }

        /// <summary>
        /// Returns false either when the query throws InvalidOperationException or when nothing is
        /// found. A found property with a null value also gives false.
        /// </summary>
        public static bool TryGetValue(string propertyName, out string value)
        {
            value = null;
            CoreModelEntities coreModelEntities = ModelContextFactory.CreateModelContext<CoreModelEntities>();

            // Get the property object that matches the search talk
            GlobalPropertyItem propertyItem = null;
            try
            {
                propertyItem =
                    coreModelEntities.GlobalPropertyItems.Where(p => p.Name == propertyName)
                        .FirstOrDefault();
            }
            catch (InvalidOperationException)
            {
                // Only InvalidOperationException is turned into false; other failures still
                // propagate.
                return false;
            }

            value = GetInnerValue(propertyItem, null);
            return value != null;
        }

        public static TValue GetValue<TValue>(string propertyName)
        {
            return GetValue(propertyName, default(TValue));
        }

        public static TValue GetValue<TValue>(string propertyName, TValue defaultValue)
        {
            // An empty string is the default here, so a missing property and an empty stored value
            // both fall through to defaultValue below.
            string strValue = GetValue(propertyName, string.Empty);

            // If not found, return default value
            if (string.IsNullOrEmpty(strValue))
            {
                return defaultValue;
            }

            // Dispatch is by the CLR short type name, upper-cased. "SHORT", "LONG" and "INT8"
            // never match a CLR name, so only the Int16, Int64 and Byte forms are reached.
            switch ((Nullable.GetUnderlyingType(typeof (TValue)) ?? typeof (TValue)).Name.ToUpper(CultureInfo.InvariantCulture))
            {
                case "STRING":
                    return (TValue) (object) strValue;

                case "INT8":
                case "BYTE":
                    // Parsing throws FormatException or OverflowException on bad text, e.g. "300"
                    // for a byte.
                    return (TValue) (object) byte.Parse(strValue, CultureInfo.InvariantCulture);

                case "INT16":
                case "SHORT":
                    return (TValue) (object) short.Parse(strValue, CultureInfo.InvariantCulture);

                case "INT32":
                    // Any other type not listed here, such as decimal, falls to
                    // the XML deserializer.
                    return (TValue) (object) int.Parse(strValue, CultureInfo.InvariantCulture);

                case "INT64":
                case "LONG":
                    return (TValue) (object) long.Parse(strValue, CultureInfo.InvariantCulture);

                case "BOOLEAN":
                    // Any text other than "true" in any case, including "1" or "yes", reads as
                    // false.
                    return (TValue) (object) strValue.Equals(TrueString, StringComparison.OrdinalIgnoreCase);

                case "DATETIME":
                    // The text must be exactly in the "s" form that SerializeValue writes; other
                    // date formats throw FormatException.
                    return (TValue) (object) DateTime.ParseExact(strValue, "s", CultureInfo.InvariantCulture);

                case "GUID":
                    return (TValue) (object) Guid.Parse(strValue);

                default:
                    // The stored text must be the XML that SerializeValue wrote for the same type.
                    return DeserializeValue<TValue>(strValue);
            }
        }

        /// <summary>
        /// Builds an unsaved item. The value is serialized but not scrambled even when isEncrypted
        /// is true.
        /// </summary>
        public static GlobalPropertyItem BuildPropertyObject(string propertyName,
                                                             string displayName,
                                                             string description,
                                                             bool isEncrypted,
                                                             bool isHidden,
                                                             bool isReadOnly,
                                                             object propertyValue)
        {
            // Create the property object that we are going to save
            return new GlobalPropertyItem
                                                    {
                                                        DisplayName = displayName,
                                                        Name = propertyName,
                                                        Description = description,
                                                        Value = SerializeValue(propertyValue),
                                                        IsEncrypted = isEncrypted,
                                                        IsHidden = isHidden,
                                                        IsReadOnly = isReadOnly
                                                    };
        }

        /// <summary>
        /// Converts a value to the text form read back by GetValue&lt;TValue&gt;. A null input
        /// returns null.
        /// </summary>
        public static string SerializeValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            switch (value.GetType().Name.ToUpper(CultureInfo.InvariantCulture))
            {
                case "STRING":
                    var strValue = value.ToString();
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        // An empty string is stored as null, so it reads back as the caller's
                        // default.
                        return strValue;
                    }
                    return null;

                case "INT8":
                case "INT16":
                case "INT32":
                case "INT64":
                case "BYTE":
                case "SHORT":
                case "LONG":
                    // Integer ToString uses the current culture. For plain integers this matches
                    // the invariant parse on read.
                    return value.ToString();

                case "BOOLEAN":
                    return ((bool) value) ? TrueString : FalseString;

                case "DATETIME":
                    // The "s" format drops the Kind and fractional seconds, so e.g. 14:05:00.750
                    // reads back as 14:05:00.
                    return ((DateTime) value).ToString("s", CultureInfo.InvariantCulture);

                case "GUID":
                    return value.ToString();

                default:
                    // Needs a public type with a parameterless constructor; otherwise
                    // XmlSerializer throws.
                    XmlSerializer serializer = new XmlSerializer(value.GetType());
                    StringBuilder sb = new StringBuilder();
                    using (TextWriter textWriter = new StringWriter(sb, CultureInfo.InvariantCulture))
                    {
                        serializer.Serialize(textWriter, value);
                    }
                    return sb.ToString();
            }
        }

        /// <summary>
        /// Only updates an existing property; it never creates one. Encryption follows the stored
        /// item's flag, not the caller.
        /// </summary>
        private static void SetValue(CoreModelEntities coreContext, string propertyName, string propertyValue)
        {
            // Get the property object that matches the search talk
            GlobalPropertyItem propertyItem =
                coreContext.GlobalPropertyItems.Where(p => p.Name == propertyName)
                                               .FirstOrDefault();

            if (propertyItem != null)
            {
                // Update our temp property value
                if (!propertyItem.IsEncrypted)
                {
                    propertyItem.Value = propertyValue;
                }
                else
                {
                    // Only SetValue scrambles. Code that writes Value directly must scramble it
                    // itself for encrypted items.
                    propertyItem.Value = ScramblerHelpers.Scramble(propertyValue);
                }

                // Commit the change to DB
                coreContext.UpdateObject(propertyItem);
                // SaveChanges sends the update to the service, so a failed write surfaces here as
                // an exception.
                coreContext.SaveChanges();
            }
            else
            {
                // Property was not found, we will throw an exception
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, "Failed to set Global Property value, property not found: {0}", propertyName));
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the text is not valid XML for TValue.
        /// </summary>
        private static TValue DeserializeValue<TValue>(string value)
        {
            TValue val;

            // We are setting an object by serialization
            XmlSerializer serializer = new XmlSerializer(typeof (TValue));

            using (StringReader reader = new StringReader(value))
            {
                val = (TValue) serializer.Deserialize(reader);
            }

            return val;
        }

        private static CoreModelEntities CreateCoreModelContext(string repositoryAddress)
        {
            // If address is empty or null, create an entities context with locally configured connection string
            if (string.IsNullOrEmpty(repositoryAddress))
            {
                return ModelContextFactory.CreateModelContext<CoreModelEntities>();
            }

            // "CoreModel" names the model whose service address is built on the given root.
            Uri candidateUri = ModelContextFactory.GetModelDataUri("CoreModel", repositoryAddress);
            return ModelContextFactory.CreateModelContext<CoreModelEntities>(candidateUri);
        }

        private static string GetInnerValue(GlobalPropertyItem item, string defaultValue)
        {
            if (item != null)
            {
                if (item.IsEncrypted)
                {
                    // Only this path unscrambles; the other GetValue overloads return the stored
                    // text unchanged.
                    return ScramblerHelpers.Unscramble(item.Value);
                }

                return item.Value;
            }

            return defaultValue;
        }
    }
}
