using System;
using System.Globalization;
using System.Text;
using VELTELIX.Base;

namespace VELTELIX.Pdf.Drawing
{
    /// <summary>
    /// Base of the small numeric values (point, size, matrix ...) kept as a fixed number of floats.
    /// </summary>
    public class PdfFloatArray : BaseObject
    {
        private float[] values;

        protected PdfFloatArray(int count)
        {
            this.values = new float[count];
        }

        protected PdfFloatArray(int count, float[] initial)
            : this(count)
        {
            if (initial != null) Array.Copy(initial, this.values, Math.Min(count, initial.Length));
        }

        // The values.
        internal float[] GetArray()
        {
            return this.values;
        }

        // Called after a value changed.
        internal virtual void OnChanged()
        {
        }

        public float[] GetValues()
        {
            return this.ToFloatArray();
        }

        public void SetValues(float[] newValues)
        {
            if (newValues != null) Array.Copy(newValues, this.values, Math.Min(newValues.Length, this.values.Length));
            this.OnChanged();
        }

        // True if every value is 0.
        public bool IsEmpty
        {
            get
            {
                foreach (float value in this.values)
                    if (value != 0) return false;
                return true;
            }
        }

        // Sets a value field to the given value (not a copy), owned by the given object.
        internal static void Swap<T>(ref T field, T value, BaseObject owner) where T : PdfFloatArray
        {
            BaseObject.SetChild<T>(ref field, value, owner);
        }

        public float[] ToFloatArray()
        {
            return (float[])this.values.Clone();
        }

        // Formats the values as "Name1=v1, Name2=v2".
        internal string Format(string[] names)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < this.values.Length; i++)
            {
                if (i > 0) text.Append(", ");
                if (names != null && i < names.Length) text.Append(names[i]).Append('=');
                text.Append(this.values[i].ToString(CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }

        // Returns a copy of the value.
        internal static T CopyOf<T>(T source) where T : PdfFloatArray, new()
        {
            T copy = new T();
            Array.Copy(source.values, copy.values, Math.Min(source.values.Length, copy.values.Length));
            return copy;
        }

        // Sets a value field to a copy of the value, owned by the given object.
        internal static void SetCopy<T>(ref T field, T value, BaseObject owner) where T : PdfFloatArray, new()
        {
            T copy = value == null ? null : CopyOf<T>(value);
            BaseObject.SetChild<T>(ref field, copy, owner);
        }

        public override bool Equals(object obj)
        {
            PdfFloatArray other = obj as PdfFloatArray;
            if (other == null || other.GetType() != this.GetType() || other.values.Length != this.values.Length) return false;
            for (int i = 0; i < this.values.Length; i++)
                if (other.values[i] != this.values[i]) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            foreach (float value in this.values) hash = hash * 31 + value.GetHashCode();
            return hash;
        }
    }
}
