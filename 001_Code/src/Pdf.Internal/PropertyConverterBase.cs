/*
 * Converts loosely typed property values into the type a property needs. The base constructor
 * formats one error message from the property name and expected type. Each subclass's Convert
 * either returns an accepted or converted value or calls ThrowError to raise that message.
 * AcmPadding.SetNamedValue, for example, casts FloatConverter2's result straight to float.
 */
using System;

namespace Pdf.Internal
{
    abstract class PropertyConverterBase
    {
        private string _m_Msg;

        public abstract object Convert(object value);

        public PropertyConverterBase(string propName, string type)
        {
            _m_Msg = string.Format("Property '{0}' must be '{1}'.", propName, type);
        }

        protected void ThrowError()
        {
            throw new Exception(_m_Msg);
        }
    }

    class StringConverter : PropertyConverterBase
    {
        /// <summary>
        /// Passes null name and type because Convert here never calls ThrowError, so the message is
        /// never shown.
        /// </summary>
        public StringConverter()
            : base(null, null)
        {
        }

        public override object Convert(object value)
        {
            if (value == null || (value is string))
                return value;
            return value.ToString();
        }
    }

    class FloatConverter2 : PropertyConverterBase
    {
        public FloatConverter2(string propName)
            : base(propName, "integer, decimal, single or double.")
        {
        }

        /// <summary>
        /// Each accepted branch returns a boxed float. For example, decimal 2.5m becomes 2.5f,
        /// while a long or a string matches no branch and throws.
        /// </summary>
        public override object Convert(object value)
        {
            if (value is float)
                return (float)value;
            if (value is int)
            {
                int num = (int)value;
                return (float)num;
            }
            if (value is decimal)
            {
                decimal num3 = (decimal)value;
                return (float)num3;
            }
            if (value is double)
            {
                double num2 = (double)value;
                return (float)num2;
            }
            this.ThrowError();
            return null;
        }
    }

    class TypeCheckConverter : PropertyConverterBase
    {
        private Type _m_enumType;
        public TypeCheckConverter(string propName, Type enumType)
            : base(propName, enumType.Name)
        {
            _m_enumType = enumType;
        }

        public override object Convert(object value)
        {
            if (value == null)
                return null;
            // Requires the exact runtime type, so an int holding an enum member's value fails,
            // while null is returned before the check.
            if (value.GetType() != _m_enumType)
                this.ThrowError();
            return value;
        }
    }
}
