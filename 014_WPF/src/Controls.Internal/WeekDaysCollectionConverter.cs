using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using LorlaNor;

namespace Controls.Internal
{
    /// <summary>Converts "Saturday, Sunday" to a <see cref="WeekDaysCollection"/> and back.</summary>
    internal class WeekDaysCollectionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            return text != null ? WeekDaysCollection.Parse(text) : base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            WeekDaysCollection days = value as WeekDaysCollection;
            if (days != null && destinationType == typeof(string))
                return string.Join(",", days.Select(d => d.ToString()));
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
