using System;
using System.ComponentModel;
using System.Globalization;
using Infralution.LicenseTracker.Properties;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Converts the values of an enum to the display texts held in the resources under the
    /// names "EnumType_Value"
    /// </summary>
    public class LocalizedEnumConverter : EnumConverter
    {
        /// <summary>
        /// Create a converter for the given enum type
        /// </summary>
        /// <param name="type">The enum type</param>
        public LocalizedEnumConverter(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Convert an enum value to its display text; values without a text keep their name
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
            {
                string text = Resources.ResourceManager.GetString(EnumType.Name + "_" + value, culture);
                if (text != null)
                {
                    return text;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
