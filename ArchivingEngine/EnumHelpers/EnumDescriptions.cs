using System;
using System.Reflection;
using System.ComponentModel;

namespace EnumHelpers
{
    /// <summary>
    /// Provides helper functionality extended to the Enum type.
    /// </summary>
    class EnumDescriptions
    {
        /// <summary>
        /// Uses reflection to look for any "Description" attributes associated with 
        /// the enum value and returns said description as the actual value of the enum
        /// </summary>
        public static string GetDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
        }
    }
}
