/*
 * Extension that reads the StringValueAttribute text attached to an enum member, used to turn
 * reason and feature enums into strings.
 */
using System;
using System.Reflection;

namespace WellaNor.Licensing.Model.Client
{
  public static class EnumExtensions
  {
    public static string GetStringValue(this Enum value)
    {
      if (value == null)
        throw new ArgumentNullException("value");

      Type type = value.GetType();
      FieldInfo fieldInfo = type.GetField(value.ToString());
      StringValueAttribute[] attribs
        = fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];

      // Returns null when the member carries no such attribute.
      if (attribs.Length > 0)
        return attribs[0].Value;

      return null;
    }
  }
}
