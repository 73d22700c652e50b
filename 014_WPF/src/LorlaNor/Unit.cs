using System;
using System.ComponentModel;
using System.Globalization;
using Controls.Internal;

namespace LorlaNor
{
    /// <summary>
    /// A length that is either fixed (device independent pixels) or a fraction of the available
    /// size (percentage; 0.5 is half). In XAML: "30", "2cm", "50%".
    /// </summary>
    [TypeConverter(typeof(UnitConverter))]
    public struct Unit : IEquatable<Unit>
    {
        readonly double value;
        readonly UnitType unitType;

        public Unit(double value) : this(value, UnitType.Fixed) { }

        public Unit(double value, UnitType unitType)
        {
            this.value = value;
            this.unitType = unitType;
        }

        public double Value { get { return value; } }

        public UnitType UnitType { get { return unitType; } }

        public bool IsFixed { get { return unitType == UnitType.Fixed; } }

        /// <summary>Gets the fraction of the available size this unit stands for (0 for a fixed unit).</summary>
        public double EffectivePercentValue { get { return unitType == UnitType.Percentage ? value : 0; } }

        public bool Equals(Unit other) { return value == other.value && unitType == other.unitType; }

        public override bool Equals(object obj) { return obj is Unit && Equals((Unit)obj); }

        public override int GetHashCode() { return value.GetHashCode() ^ (int)unitType; }

        public override string ToString()
        {
            return unitType == UnitType.Percentage ? (value * 100).ToString(CultureInfo.InvariantCulture) + "%" : value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Converts strings such as "30", "1in" or "50%" to <see cref="Unit"/>.</summary>
    public class UnitConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(double) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is double)
                return new Unit((double)value);
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            double number;
            UnitType type;
            LengthParser.ParseLength(text, culture ?? CultureInfo.InvariantCulture, out number, out type);
            return new Unit(type == UnitType.Percentage ? number / 100 : number, type);
        }
    }
}
