using System;
using System.Globalization;
using System.Windows;

namespace LorlaNor
{
    /// <summary>
    /// A whole number between <see cref="Minimum"/> and <see cref="Maximum"/>, shown with at least
    /// <see cref="Digits"/> digits; Up/Down step it, wrapping around.
    /// </summary>
    public class NumericMaskedEditSegment : MaskedEditSegment
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(NumericMaskedEditSegment), new FrameworkPropertyMetadata(0, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(NumericMaskedEditSegment), new FrameworkPropertyMetadata(int.MaxValue, OnRangeChanged));

        public static readonly DependencyProperty DigitsProperty = DependencyProperty.Register("Digits", typeof(int), typeof(NumericMaskedEditSegment), new FrameworkPropertyMetadata(1));

        string editText = string.Empty;

        public override MaskedEditSegmentType SegmentType { get { return MaskedEditSegmentType.Numeric; } }

        public int Minimum { get { return (int)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }

        public int Maximum { get { return (int)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }

        /// <summary>Gets or sets the least number of digits shown (zero padded).</summary>
        public int Digits { get { return (int)GetValue(DigitsProperty); } set { SetValue(DigitsProperty, value); } }

        static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericMaskedEditSegment segment = (NumericMaskedEditSegment)d;
            if (segment.Value != null)
            {
                int value = Convert.ToInt32(segment.Value, CultureInfo.InvariantCulture);
                int clamped = Math.Max(segment.Minimum, Math.Min(segment.Maximum, value));
                if (clamped != value)
                    segment.Value = clamped;
            }
        }

        int MaxDigits { get { return Math.Max(Digits, Maximum.ToString(CultureInfo.InvariantCulture).Length); } }

        protected override object TextToValue(string text)
        {
            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < Minimum || value > Maximum)
                return null;
            return value;
        }

        protected override string ValueToText(object value)
        {
            return value == null ? null : Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(new string('0', Math.Max(1, Digits)), CultureInfo.InvariantCulture);
        }

        protected override string TryMatchText(ref string text)
        {
            int length = 0;
            while (length < text.Length && length < MaxDigits && char.IsDigit(text[length]))
                length++;
            if (length == 0)
                return null;
            string matched = text.Substring(0, length);
            text = text.Substring(length);
            return matched;
        }

        protected override void OnSetValue(object value)
        {
            editText = ValueToText(value) ?? string.Empty;
        }

        protected override object GetEditorValue()
        {
            return TextToValue(editText);
        }

        protected override string GetEditorText(ref int nDefCaretIndex)
        {
            nDefCaretIndex = editText.Length;
            return editText;
        }

        protected override int GetMaxEditorLength() { return MaxDigits; }

        protected override void OnInsert(char ch, int caretIndex)
        {
            if (!char.IsDigit(ch))
                return;
            string text = editText.Length >= MaxDigits ? string.Empty : editText.Substring(0, Math.Min(caretIndex, editText.Length));
            text += ch;
            int parsed;
            if (TextToValue(text) == null && (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) || parsed > Maximum))
                text = ch.ToString();
            editText = text;
            IsEmpty = editText.Length == 0;
            UpdateValueFromEditor();
            RefreshEditor(editText.Length);
        }

        protected override bool OnBack(int caretIndex)
        {
            if (caretIndex == 0 || editText.Length == 0)
                return false;
            editText = editText.Remove(Math.Min(caretIndex, editText.Length) - 1, 1);
            IsEmpty = editText.Length == 0;
            UpdateValueFromEditor();
            RefreshEditor(caretIndex - 1);
            return true;
        }

        protected override void OnClear()
        {
            editText = string.Empty;
            IsEmpty = true;
            UpdateValueFromEditor();
            RefreshEditor();
        }

        void Step(int delta)
        {
            int value = Value == null ? (delta > 0 ? Minimum : Maximum) : Convert.ToInt32(Value, CultureInfo.InvariantCulture) + delta;
            if (value > Maximum) value = Minimum;
            if (value < Minimum) value = Maximum;
            Value = value;
        }

        protected override void OnUp(int caretIndex) { Step(1); }

        protected override void OnDown(int caretIndex) { Step(-1); }
    }

    /// <summary>Fixed text between the editable segments (a date separator, for example).</summary>
    public class StaticMaskedEditSegment : MaskedEditSegment
    {
        public StaticMaskedEditSegment()
        {
            Focusable = false;
            IsTabStop = false;
        }

        public override MaskedEditSegmentType SegmentType { get { return MaskedEditSegmentType.Static; } }

        protected override string TryMatchText(ref string text)
        {
            string fixedText = Value as string ?? string.Empty;
            if (!text.StartsWith(fixedText, StringComparison.Ordinal))
                return null;
            text = text.Substring(fixedText.Length);
            return fixedText;
        }

        protected override int GetMaxEditorLength() { return (Value as string ?? string.Empty).Length; }

        protected override double GetEditorWidth() { return GetTextWidth(Value as string); }

        protected override bool GetIsValid() { return true; }
    }
}
