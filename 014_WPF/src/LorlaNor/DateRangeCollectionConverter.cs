/*
 * Converts DateRangeCollection values to and from strings, such as XAML attribute values. Parsing
 * is handed to DateRangeParser, and formatting joins the ToString of each range with commas.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows;
using Controls.Internal;

namespace LorlaNor
{
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = true)]
    public class DateRangeCollectionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string sources are accepted; Type.GetTypeCode maps typeof(string) to
            // TypeCode.String.
            if (Type.GetTypeCode(sourceType) == TypeCode.String)
            {
                return true;
            }

            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(global::System.ComponentModel.Design.Serialization.InstanceDescriptor) ||
                destinationType == typeof(string));
        }

        /// <summary>
        /// A null value throws, a string goes to ParseCollection, and any other type ends in the
        /// base class's conversion exception.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (value is string)
            {
                return ParseCollection((string)value, culture);
            }
            return base.GetConvertFromException(value);
        }


        /// <summary>
        /// Only a DateRangeCollection converted to string is handled; any other value, including
        /// null, or any other target type ends in the base class's conversion exception.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            DateRangeCollection value2 = value as DateRangeCollection;
            if (value2 != null && destinationType == typeof(string))
            {
                return FormatCollection(value2, culture);
            }
            return base.GetConvertToException(value, destinationType);
        }



        /// <summary>
        /// Returns whatever collection DateRangeParser writes to its out parameter.
        /// </summary>
        internal static DateRangeCollection ParseCollection(string source, System.Globalization.CultureInfo provider)
        {
            DateRangeCollection value;
            DateRangeParser.ParseDateRanges(source, provider, out value);
            return value;
        }
        /// <summary>
        /// Adds a comma after every range except the last, so three ranges A, B and C give A,B,C,
        /// and an empty collection produces no text.
        /// </summary>
        internal static string FormatCollection(DateRangeCollection source, System.Globalization.CultureInfo provider)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < source.Count; i++)
            {
                DateRange dr = source[i];


                if (i == source.Count - 1)
                {
                    builder.Append(dr.ToString());
                }
                else
                {
                    builder.AppendFormat("{0},", dr.ToString());
                }
            }
            return builder.ToString();
        }
    }
}
