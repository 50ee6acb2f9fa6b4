/*
 * Lets enum members carry display text through StringValueAttribute; StringEnum.GetStringValue
 * reads that text back by reflection on the enum field whose name matches the value.
 */
using System;
using System.Reflection;

namespace WellaNor.VMPS.Model
{
    public class StringValueAttribute : Attribute
    {
        public string StringValue { get; protected set; }

        public StringValueAttribute(string value)
        {
            this.StringValue = value;
        }
    }

    public static class StringEnum
    {
        public static string GetStringValue(this Enum value)
        {
            Type type = value.GetType();

            // Get fieldinfo for this type
            FieldInfo fieldInfo = type.GetField(value.ToString());

            StringValueAttribute[] attribs = fieldInfo.GetCustomAttributes(
                typeof(StringValueAttribute), false) as StringValueAttribute[];
            // Returns the first attribute's text, or null when the member has no such attribute.
            return attribs.Length > 0 ? attribs[0].StringValue : null;
        }
    } 

}
