using System;

namespace WellaNor.VMPS.Model
{
    public static class EnumUtils
    {
        /// <summary>
        /// Conver the number to Enum
        /// </summary>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <param name="number">The numeric value of the enum member.</param>
        /// <returns>The enum value for the number.</returns>
        public static T NumToEnum<T>(int number)
        {
            // Values that are not defined are not rejected; a number outside the enum still comes
            // back as a T.
            return (T)Enum.ToObject(typeof(T), number);
        }
    }
}
