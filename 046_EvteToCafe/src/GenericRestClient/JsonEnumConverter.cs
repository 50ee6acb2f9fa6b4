/*
 * A Json.NET converter that writes enum values, nullable or not, as the text of their
 * DescriptionAttribute or else their member name, and reads them back from text or an integer.
 * CanConvert accepts every enum type and its Nullable form. WriteJson and ReadJson resolve members
 * by reflection on the enum's public static fields.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

using Newtonsoft.Json;

namespace EvteTo.Cafe.GenericRestClient
{
    /// <summary>
    /// Enums travel by the text of their [Description] (e.g. CommandStatus.Queued as "QUEUED"), or by
    /// their name where a member has none. Reading accepts either, without regard to case.
    /// </summary>
    public class JsonEnumConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var name = Enum.GetName(value.GetType(), value);
            // A value matching no named member, such as a number cast to the enum, is written as
            // that number, which ReadJson accepts back.
            if (name == null)
            {
                writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                return;
            }

            var description = value.GetType().GetField(name).GetCustomAttribute<DescriptionAttribute>();
            writer.WriteValue(description != null ? description.Description : name);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null read into a non-nullable enum yields the default zero value instead
                // of failing; read into a nullable one, it yields null.
                return enumType == objectType ? Activator.CreateInstance(enumType) : null;
            }

            if (reader.TokenType == JsonToken.Integer)
            {
                // Integers go through Enum.ToObject, which also accepts numbers that name no
                // member.
                return Enum.ToObject(enumType, Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture));
            }

            var text = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
            // Fields are tried in declaration order and the first whose description or name
            // matches wins, e.g. "queued" finds Queued through its "QUEUED" description.
            foreach (var field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var description = field.GetCustomAttribute<DescriptionAttribute>();
                if ((description != null && string.Equals(description.Description, text, StringComparison.OrdinalIgnoreCase)) ||
                    string.Equals(field.Name, text, StringComparison.OrdinalIgnoreCase))
                {
                    return field.GetValue(null);
                }
            }

            throw new JsonSerializationException(string.Format(CultureInfo.InvariantCulture, "Unknown value '{0}' for {1}", text, enumType.Name));
        }
    }
}
