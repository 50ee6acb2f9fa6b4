/*
 * A Json.NET converter that stores string values as Base64 of their UTF-8 bytes on write and
 * decodes them back on read; any target type other than string is rejected with an
 * ArgumentException.
 */
using System;
using System.Text;

using Newtonsoft.Json;

namespace EvteTo.Cafe.GenericRestClient
{
    public class JsonBase64Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.Equals(typeof(String));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var valueAsString = value as string;
            if (valueAsString == null)
            {
                throw new ArgumentException("Object must be of string type", "value");
            }

            // For example "hi" becomes the bytes 0x68 0x69 and is written as "aGk=".
            writer.WriteValue(Convert.ToBase64String(Encoding.UTF8.GetBytes(valueAsString)));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (!objectType.Equals(typeof(String)))
            {
                throw new ArgumentException("Object must be of string type", "objectType");
            }

            var base64EncodedString = serializer.Deserialize<string>(reader);
            // Input that is not valid Base64 makes Convert.FromBase64String throw a
            // FormatException.
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64EncodedString));
        }
    }
}
