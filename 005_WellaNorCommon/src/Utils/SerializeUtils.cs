using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Serialization;

namespace WellaNor.Common.Utils
{
    /// <summary>
    /// Utility methods for serializing workload entities
    /// </summary>
    public static class SerializeUtils
    {
        #region DataContract Serialization

        /// <summary>
        /// Serialize a workload entity in memory
        /// </summary>
        /// <param name="valueToSerialize">Entity to be serialized</param>
        /// <returns>The serialized entity</returns>
        /// <remarks>
        /// This method uses data contract serialization.
        /// </remarks>
        public static string SerializeEntity(object valueToSerialize)
        {
            // The memory stream stays open after writing, because SerializeEntity sets CloseOutput
            // to false; that is why it can be rewound and read.
            using (Stream ms = new MemoryStream())
            {
                SerializeEntity(ms, valueToSerialize);

                // Rewind so the reader starts at the first byte written.
                ms.Seek(0, SeekOrigin.Begin);
                // The XmlWriter writes UTF-8 by default, which matches the StreamReader's default
                // encoding.
                return new StreamReader(ms).ReadToEnd();
            }
        }

        /// <summary>
        /// Serialize a workload entity to a file stream
        /// </summary>
        /// <param name="objectStream">File sream</param>
        /// <param name="valueToSerialize">Entity to be serialized</param>
        /// <remarks>
        /// This method uses data contract serialization.
        /// </remarks>
        public static void SerializeEntity(Stream objectStream, object valueToSerialize)
        {
            // The serializer is built from the runtime type, not the declared type, so a null
            // value throws NullReferenceException.
            DataContractSerializer serializer = new DataContractSerializer(valueToSerialize.GetType());

            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true,
                CloseOutput = false
            };
            // Disposing the writer flushes it; the stream is complete only after this block ends.
            using (XmlWriter writer = XmlWriter.Create(objectStream, settings))
            {
                serializer.WriteObject(writer, valueToSerialize);
            }
        }

        /// <summary>
        /// Deserialize a serialized entity
        /// </summary>
        /// <param name="type">Type of entity to be deserialized</param>
        /// <param name="serializedValue">Serialized entity</param>
        /// <returns>The deserialized entity</returns>
        public static object DeserializeEntity(Type type, string serializedValue)
        {
            DataContractSerializer serializer = new DataContractSerializer(type);

            using (StringReader stringReader = new StringReader(serializedValue))
            {
                // The XmlReader is not disposed, but disposing the StringReader frees the text
                // under it.
                XmlReader xmlReader = XmlReader.Create(stringReader);
                return serializer.ReadObject(xmlReader);
            }
        }

        /// <summary>
        /// Deserialize a serialized entity
        /// </summary>
        /// <typeparam name="T">Type of entity to be deserialized</typeparam>
        /// <param name="serializedValue">Serialized entity</param>
        /// <returns>The deserialized entity</returns>
        public static T DeserializeEntity<T>(string serializedValue)
        {
            // The cast throws InvalidCastException if the XML names a different root contract.
            return (T)DeserializeEntity(typeof(T), serializedValue);
        }

        #endregion

        #region XmlSerializer Serialization

        /// <summary>
        /// Serializes an object to a stream using Xml serialization
        /// </summary>
        /// <param name="objectStream">The stream to serialize the object to</param>
        /// <param name="valueToSerialize">The object to serialize</param>
        /// <remarks>
        /// This method uses XmlSerializer.  Please use the data serialization methods above
        /// in preferents of these methods when possible.
        /// </remarks>
        public static void XmlSerializeObject(Stream objectStream, object valueToSerialize)
        {
            // CloseOutput is left at its default, so disposing this writer closes objectStream as
            // well.
            XmlWriterSettings settings = new XmlWriterSettings
                                         {
                                             OmitXmlDeclaration = true
                                         };

            using (XmlWriter writer = XmlWriter.Create(objectStream, settings))
            {
                XmlSerializeObject(writer, valueToSerialize);
            }
        }

        /// <summary>
        /// Serializes an object to the given XmlWriter using Xml serialization
        /// </summary>
        /// <param name="objectWriter">The XmlWriter to serialize the object to</param>
        /// <param name="valueToSerialize">The object to serialize</param>
        /// <remarks>
        /// This method uses XmlSerializer.  Please use the data serialization methods above
        /// in preferents of these methods when possible.
        /// </remarks>
        public static void XmlSerializeObject(XmlWriter objectWriter, object valueToSerialize)
        {
            // The runtime type drives serialization, so a subclass gets its own element layout.
            XmlSerializer serializer = new XmlSerializer(valueToSerialize.GetType());
            serializer.Serialize(objectWriter, valueToSerialize);
        }

        /// <summary>
        /// Serialize an object and get the serialized xml as a string
        /// </summary>
        /// <param name="valueToSerialize">The object to serialize</param>
        /// <returns>The serialized object</returns>
        /// <remarks>
        /// This method uses XmlSerializer.  Please use the data serialization methods above
        /// in preferents of these methods when possible.
        /// </remarks>
        public static string XmlSerializeObject(object valueToSerialize)
        {
            StringBuilder builder = new StringBuilder();
            // Writing to a StringWriter makes the XML declaration report utf-16, whatever the
            // caller later encodes the text as.
            using (StringWriter stringWriter = new StringWriter(builder, CultureInfo.InvariantCulture))
            {
                XmlSerializer serializer = new XmlSerializer(valueToSerialize.GetType());
                serializer.Serialize(stringWriter, valueToSerialize);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Deserialize a serialized object
        /// </summary>
        /// <param name="type">The type of the object to be deserialized</param>
        /// <param name="xmlSerializedObjectStream">The xml reader representing the serialized object</param>
        /// <returns>The deserialized object</returns>
        /// <remarks>
        /// This method uses XmlSerializer.  Please use the data serialization methods above
        /// in preferents of these methods when possible.
        /// </remarks>
        public static object XmlDeserializeObject(Type type, Stream xmlSerializedObjectStream)
        {
            XmlSerializer deserializer = new XmlSerializer(type);
            return deserializer.Deserialize(xmlSerializedObjectStream);
        }

        /// <summary>
        /// Deserialize a serialized object
        /// </summary>
        /// <param name="type">The type of the deserialized object</param>
        /// <param name="xmlSerializedObjectReader">The xml reader for the serialized component</param>
        /// <returns>The deserialized object</returns>
        /// <remarks>
        /// This method uses XmlSerializer.  Please use the data serialization methods above
        /// in preferents of these methods when possible.
        /// </remarks>
        public static object XmlDeserializeObject(Type type, XmlReader xmlSerializedObjectReader)
        {
            XmlSerializer deserializer = new XmlSerializer(type);
            return deserializer.Deserialize(xmlSerializedObjectReader);
        }

        /// <summary>
        /// Deserialize a serialized object
        /// </summary>
        /// <param name="type">The type of the object to be deserialized</param>
        /// <param name="xmlSerializedObject">The serialized object to be deserialized</param>
        /// <returns>The deserialized object</returns>
        /// <remarks>
        /// This method uses XmlSerializer.  Please use the data serialization methods above
        /// in preferents of these methods when possible.
        /// </remarks>
        public static object XmlDeserializeObject(Type type, string xmlSerializedObject)
        {
            XmlSerializer deserializer = new XmlSerializer(type);
            using (StringReader stringReader = new StringReader(xmlSerializedObject))
            {
                return deserializer.Deserialize(stringReader);
            }
        }

        /// <summary>
        /// Deserialize a serialized object
        /// </summary>
        /// <typeparam name="T">The type of the object to be deserialized</typeparam>
        /// <param name="xmlSerializedObjectStream">The stream containing the serialized object</param>
        /// <returns>The deserialized object</returns>
        /// <remarks>
        /// This method uses XmlSerializer.  Please use the data serialization methods above
        /// in preferents of these methods when possible.
        /// </remarks>
        public static T XmlDeserializeObject<T>(Stream xmlSerializedObjectStream)
        {
            return (T)XmlDeserializeObject(typeof(T), xmlSerializedObjectStream);
        }

        /// <summary>
        /// Deserialize a serialized object
        /// </summary>
        /// <typeparam name="T">The type of the deserialized object</typeparam>
        /// <param name="xmlSerializedObjectReader">The xml reader for the serialized component</param>
        /// <returns>The deserialized object</returns>
        /// <remarks>
        /// This method uses XmlSerializer.  Please use the data serialization methods above
        /// in preferents of these methods when possible.
        /// </remarks>
        public static T XmlDeserializeObject<T>(XmlReader xmlSerializedObjectReader)
        {
            return (T)XmlDeserializeObject(typeof(T), xmlSerializedObjectReader);
        }

        /// <summary>
        /// Deserialize a serialized object
        /// </summary>
        /// <typeparam name="T">The type of the object to be deserialized</typeparam>
        /// <param name="xmlSerializedObject">The serialized object to be deserialized</param>
        /// <returns>The deserialized object</returns>
        /// <remarks>
        /// This method uses XmlSerializer.  Please use the data serialization methods above
        /// in preferents of these methods when possible.
        /// </remarks>
        public static T XmlDeserializeObject<T>(string xmlSerializedObject)
        {
            return (T)XmlDeserializeObject(typeof(T), xmlSerializedObject);
        }

        #endregion

        #region Json Serialization

        /// <summary>
        /// Serializes an entity into a Json string using Json.net
        /// </summary>
        /// <param name="valueToSerialize">Value to be serialized.</param>
        /// <returns>Returns the serialized entity</returns>
        public static string JsonSerializeEntity(object valueToSerialize)
        {
            // Dates are written in ISO 8601 form, for example 2000-01-02T03:04:05Z.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                Formatting = Newtonsoft.Json.Formatting.None
            };

            return JsonSerializeEntity(valueToSerialize, settings);
        }

        /// <summary>
        /// Serializes an entity into a Json string using Json.net with your own settings
        /// </summary>
        /// <param name="valueToSerialize">Value to be serialized.</param>
        /// <param name="settings">Newtonsoft JsonSerializerSettings</param>
        /// <returns>Returns the serialized entity</returns>
        public static string JsonSerializeEntity(object valueToSerialize, JsonSerializerSettings settings)
        {
            return JsonConvert.SerializeObject(valueToSerialize, settings);
        }

        /// <summary>
        /// Deserializes JSON from a stream to an entity of either the type speficied in the JSON or the
        /// designated type, in that order.  This is useful for when the client side framework are being
        /// used with a .Net server side.  Note that <paramref name="readStream"/> is closed by this method.
        /// </summary>
        /// <param name="readStream">The stream to read the json from</param>
        /// <typeparam name="T">The type to deserialize the json value as</typeparam>
        /// <returns>The json value, deserialized as an instance of T</returns>
        public static T JsonDeserializeEntity<T>(Stream readStream)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                Formatting = Newtonsoft.Json.Formatting.None
            };

            // The cast throws if the JSON yields an object of an unrelated type, and it throws on
            // null when T is a value type.
            return (T)JsonDeserializeEntity(readStream, typeof(T), settings);
        }

        /// <summary>
        /// Deserializes JSON from a stream to an entity of a specific type.  This is useful
        /// for when the client side framework are being used with a .Net server side.  Note that
        /// <paramref name="readStream"/> is closed by this method.
        /// </summary>
        /// <param name="readStream">The stream to read the json from</param>
        /// <param name="type">The type to deserialize the json value as</param>
        /// <param name="settings">The Newtonsoft JsonSerializerSettings</param>
        /// <returns>The json value, deserialized as an instance of T</returns>
        public static object JsonDeserializeEntity(Stream readStream, Type type, JsonSerializerSettings settings)
        {
            StreamReader reader = null;

            try
            {
                JsonSerializer serializer = JsonSerializer.Create(settings);
                // Invalid UTF-8 raises an exception instead of being replaced silently, and no
                // byte order mark is expected.
                UTF8Encoding encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);

                // Don't use object initializer for this object because we need to guarantee that
                // we only dispose the stream reader once (since it disposes the underlying stream as well)
                reader = new StreamReader(readStream, encoding);
                using (JsonTextReader jsonReader = new JsonTextReader(reader))
                {
                    // From here the JsonTextReader owns the StreamReader and closes it, and with
                    // it readStream, when it is disposed.
                    reader = null;  // Clear this so we don't attempt to dispose it twice after successful open

                    return serializer.Deserialize(jsonReader, type);
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
            }
        }

        /// <summary>
        /// Deserializes a string of Json onto a provided entity type
        /// </summary>
        /// <param name="serializedValue">Serialized entity to deserialize.</param>
        /// <typeparam name="T">The object type to deserialize.</typeparam>
        /// <returns>Returns the deserialized entity</returns>
        public static T JsonDeserializeEntity<T>(string serializedValue)
        {
            return (T)JsonDeserializeEntity(serializedValue, typeof(T));
        }

        /// <summary>
        /// Deserializes a string of Json onto a provided entity type
        /// </summary>
        /// <param name="serializedValue">Serialized entity to deserialize.</param>
        /// <param name="type">The object type to deserialize.</param>
        /// <returns>Returns the deserialized entity</returns>
        public static object JsonDeserializeEntity(string serializedValue, Type type)
        {
            // Input that fails the schema check, or that is not valid JSON, gives null instead of
            // an exception.
            if (!IsValidJson(serializedValue, type)) return null;
            // When T is a value type, the null result from the schema check makes the generic
            // overload's unboxing cast throw.
            return (JsonConvert.DeserializeObject(serializedValue, type));
        }

        /// <summary>
        /// Validates the structure of a Json object against the schema of the entity passed in
        /// </summary>
        /// <param name="jsonValue">The value to be validated against the type provided.</param>
        /// <param name="type">The object type to use for the schema.</param>
        /// <returns>True - if the provided Json message is valid, otherwise false.</returns>
        public static bool IsValidJson(string jsonValue, Type type)
        {
            bool isValid = false;

            //Compare given JSon object to schema generated from type to ensure it is valid.
            JsonSchemaGenerator gen = new JsonSchemaGenerator();
            // A schema is generated on every call, so each validation pays the cost of reflecting
            // over the type.
            JsonSchema schema = gen.Generate(type);

            try
            {
                // JToken.Parse accepts an object, an array or a bare value. Malformed text
                // throws JsonReaderException and gives false.
                JToken jToken = JToken.Parse(jsonValue);
                // A JSON value that does not match the schema generated from the type gives
                // false.
                isValid = jToken.IsValid(schema);
            }
            catch (JsonReaderException)
            {
                // Ignore this exception, because isValid is already initialized by default to false
            }

            return isValid;
        }

        #endregion
    }
}
