using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using WellaNor.Repository;

namespace WellaNor.ManagementModel.Common
{
    /// <summary>
    /// Generic custom property support for entity models. This class provides custom property
    /// support for entity models as well as serialization of properties to the underlying backing store.
    /// </summary>
    /// <typeparam name="TProperty">The OR/M mapping entity type for the custom property</typeparam>
    [Serializable]
    [DataContract(IsReference = true)]
    public abstract class CustomPropertyBase<TProperty> where TProperty : ICustomProperty, new()
    {
        #region Constants

        /// <summary>
        /// These exact strings are the stored form of bool values. GetPropertyValue treats anything
        /// other than "True" as false.
        /// </summary>
        private const string TrueString = "True";
        private const string FalseString = "False";

        #endregion

        #region Methods (protected)

        /// <summary>
        /// Retrieves a custom property by name or null of the property does not exist
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns>The matching custom property or null</returns>
        protected abstract TProperty GetProperty(string propertyName);

        /// <summary>
        /// Adds the supplied property to the propert store for the current element's owner
        /// </summary>
        /// <param name="dataContext">The current model data context</param>
        /// <param name="property">The property to add</param>
        protected abstract void AddPropertyToOwner(RepositoryServiceContext dataContext, TProperty property);

        #endregion

        #region Methods (public)

        /// <summary>
        /// Throws if the name already exists, so a property is never added twice. Use
        /// SetPropertyValue to change an existing one. The value goes through the same
        /// serialization as in SetPropertyValue.
        /// </summary>
        public TProperty AddProperty(RepositoryServiceContext dataContext, string propertyName, object propertyValue, bool isRuntime = false, bool isHidden = false, bool isEncrypted = false)
        {
            var property = this.GetProperty(propertyName);
            if (property != null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Property '{0}' already exists", propertyName));
            }

            property = BuildPropertyObject(propertyName, propertyValue, isRuntime, isHidden, isEncrypted);

            this.AddPropertyToOwner(dataContext, property);

            return property;
        }

        /// <summary>
        /// Checks if the supplied property exists for an element
        /// </summary>
        /// <param name="propertyName">The name of the property to check for</param>
        /// <returns>True/False for the check</returns>
        public bool PropertyExists(string propertyName)
        {
            return this.GetProperty(propertyName) != null;
        }

        /// <summary>
        /// Sets the value of an existing property
        /// </summary>
        /// <param name="dataContext">The data context to work within</param>
        /// <param name="propertyName">The name of the property to be set</param>
        /// <param name="propertyValue">The new property value</param>
        public void SetPropertyValue(RepositoryServiceContext dataContext, string propertyName, bool propertyValue)
        {
            // Bools are stored as "True" or "False", matching what the bool read path expects.
            this.SetPropertyValue(dataContext, propertyName, SerializeValue(propertyValue));
        }

        /// <summary>
        /// Sets the value of an existing property
        /// </summary>
        /// <param name="dataContext">The data context to work within</param>
        /// <param name="propertyName">The name of the property to be set</param>
        /// <param name="propertyValue">The new property value</param>
        public void SetPropertyValue(RepositoryServiceContext dataContext, string propertyName, DateTime propertyValue)
        {
            // Dates are stored in the fixed format "dd/MM/yyyy HH:mm:ss.fff", the same format
            // GetPropertyValue parses.
            this.SetPropertyValue(dataContext, propertyName, SerializeValue(propertyValue));
        }

        /// <summary>
        /// Sets the value of an existing property
        /// </summary>
        /// <param name="dataContext">The data context to work within</param>
        /// <param name="propertyName">The name of the property to be set</param>
        /// <param name="propertyValue">The new property value</param>
        public void SetPropertyValue(RepositoryServiceContext dataContext, string propertyName, int propertyValue)
        {
            this.SetPropertyValue(dataContext, propertyName, SerializeValue(propertyValue));
        }

        /// <summary>
        /// Sets the value of an existing property
        /// </summary>
        /// <param name="dataContext">The data context to work within</param>
        /// <param name="propertyName">The name of the property to be set</param>
        /// <param name="propertyValue">The new property value</param>
        public void SetPropertyValue(RepositoryServiceContext dataContext, string propertyName, object propertyValue)
        {
            // Value types without their own case, and any other class, are stored as XML text.
            this.SetPropertyValue(dataContext, propertyName, SerializeValue(propertyValue));
        }

        /// <summary>
        /// Sets the value of an existing property
        /// </summary>
        /// <param name="dataContext">The data context to work within</param>
        /// <param name="propertyName">The name of the property to be set</param>
        /// <param name="propertyValue">The new property value</param>
        public void SetPropertyValue(RepositoryServiceContext dataContext, string propertyName, string propertyValue)
        {
            // Only existing properties can be set. Missing names throw instead of creating the
            // property.
            var property = this.GetProperty(propertyName);
            if (property == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Property '{0}' does not exist", propertyName));
            }

            // Empty strings are stored as null, so reading an empty or null value gives back the
            // default.
            if(!string.IsNullOrEmpty(propertyValue))
            {
                property.PropertyValue = propertyValue;
            }
            else
            {
                property.PropertyValue = null;
            }

            // Only marks the property as changed in the context. Nothing is written until the
            // caller saves the changes.
            dataContext.UpdateObject(property);
        }

        /// <summary>
        /// Gets the value of a custom property or string.Empty if it does not exist
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve</param>
        /// <returns>The value of the property as a string or string.Empty</returns>
        public string GetPropertyValue(string propertyName)
        {
            return this.GetPropertyValue(propertyName, string.Empty);
        }

        /// <summary>
        /// Gets the value of a custom property or the default value if it does not exist
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve</param>
        /// <param name="defaultValue">Assign a default value to the search for the property</param>
        /// <returns>The value of the property as a string or the default value</returns>
        public string GetPropertyValue(string propertyName, string defaultValue)
        {
            var property = this.GetProperty(propertyName);
            if (property != null)
            {
                // Encrypted values are unscrambled on read. SetPropertyValue does not scramble on
                // write, so the caller must pass an already scrambled value.
                return property.IsEncrypted ? Repository.ScramblerHelpersClient.Unscramble(property.PropertyValue) : property.PropertyValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets the value of a custom property or the type's default if it does not exist.
        /// </summary>
        /// <typeparam name="TValue">The type of the value to retrieve</typeparam>
        /// <param name="propertyName">The name of the property to retrieve</param>
        /// <returns>The property value or the type's default</returns>
        public TValue GetPropertyValue<TValue>(string propertyName)
        {
            return this.GetPropertyValue<TValue>(propertyName, default(TValue));
        }

        /// <summary>
        /// Gets the value of a custom property or the default value if it does not exist.
        /// </summary>
        /// <typeparam name="TValue">The type of the value to retrieve</typeparam>
        /// <param name="propertyName">The name of the property to retrieve</param>
        /// <param name="defaultValue">Assign a default value to the search for the property</param>
        /// <returns>The property value or the default value</returns>
        public TValue GetPropertyValue<TValue>(string propertyName, TValue defaultValue)
        {
            // An empty value is handled the same as a missing property, so a property saved with
            // an empty value also returns the default.
            var propVal = GetPropertyValue(propertyName, string.Empty);

            if(string.IsNullOrEmpty(propVal))
            {
                return defaultValue;
            }

            // Matches on the CLR type name, of the underlying type for a nullable one. Names like
            // "SHORT", "LONG" and "INT8" are never CLR type names, so only Byte, Int16, Int32 and
            // Int64 reach those cases. Types without a case fall back to XML.
            switch ((Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue)).Name.ToUpper(CultureInfo.InvariantCulture))
            {
                case "STRING":
                    return (TValue)(object)propVal;
                case "BYTE":
                case "INT8":
                    // Parse throws on text that is out of range or not a number. There is no
                    // fallback to the default.
                    return (TValue)(object)byte.Parse(propVal, CultureInfo.InvariantCulture);
                case "INT16":
                case "SHORT":
                    return (TValue)(object)short.Parse(propVal, CultureInfo.InvariantCulture);
                case "INT32":
                    return (TValue)(object)int.Parse(propVal, CultureInfo.InvariantCulture);
                case "INT64":
                case "LONG":
                    return (TValue)(object)long.Parse(propVal, CultureInfo.InvariantCulture);
                case "BOOLEAN":
                    // The check is case-sensitive against "True", so "true" reads as false.
                    return (TValue)(object)(propVal == TrueString);
                case "DATETIME":
                    // Must match the format and culture used in SerializeValue.
                    return (TValue)(object)DateTime.ParseExact(propVal, "dd/MM/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
                default:
                    return DeserializeValue<TValue>(propVal);
            }
        }

        #endregion
 
        #region Methods (internal)

        private static TValue DeserializeValue<TValue>(string value)
        {
            // deserialize
            TValue deserializedValue;
            XmlSerializer serializer = new XmlSerializer(typeof(TValue));
            // Blocks DTD processing and external resolution while reading stored XML.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = new StringReader(value))
            using (var xmlReader = XmlReader.Create(reader, settings))
            {
                deserializedValue = (TValue)serializer.Deserialize(xmlReader);
            }
            return deserializedValue;
        }

        private static string SerializeValue(object value)
        {
            // Null stays null, so a null value clears the stored value.
            if(value == null)
            {
                return null;
            }
            switch (value.GetType().Name.ToUpper(CultureInfo.InvariantCulture))
            {
                case "STRING":
                {
                    var stringVal = value.ToString();
                    if (!string.IsNullOrEmpty(stringVal))
                    {
                        return stringVal;
                    }
                    return null;
                }
                case "BYTE":
                case "SHORT":
                case "LONG":
                case "INT16":
                case "INT32":
                case "INT64":
                    // Uses ToString with the current culture. For plain integers this gives no
                    // grouping, so the invariant parse on read can accept it.
                    return value.ToString();
                case "BOOLEAN":
                    return (bool)value ? TrueString : FalseString;
                case "DATETIME":
                    return ((DateTime)value).ToString("dd/MM/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
                default:
                    // Any other type must be serializable by XmlSerializer. Reading it back uses
                    // DeserializeValue with the same type.
                    var serializer = new XmlSerializer(value.GetType());
                    var sb = new System.Text.StringBuilder();
                    using (TextWriter writer = new StringWriter(sb, CultureInfo.InvariantCulture))
                    {
                        serializer.Serialize(writer, value);
                    }
                    return sb.ToString();
            }
        }

        /// <summary>
        /// The value is serialized here exactly as in SetPropertyValue, so values written either
        /// way read back the same.
        /// </summary>
        private static TProperty BuildPropertyObject(string propertyName, object propertyValue, bool isRuntime = false, bool isHidden = false, bool isEncrypted = false)
        {
            var property = new TProperty();

            property.PropertyName = propertyName;
            property.PropertyValue = SerializeValue(propertyValue);
            property.IsHidden = isHidden;
            property.IsRuntime = isRuntime;
            property.IsEncrypted = isEncrypted;

            return property;
        }
        #endregion
 
    }
}
