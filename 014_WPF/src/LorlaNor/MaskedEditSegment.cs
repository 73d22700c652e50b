using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorlaNor
{
    /// <summary>
    /// One part of a <see cref="MaskedEdit"/> (a number, a choice, a fixed text, a mask ...). The
    /// segment edits its own text in a small text box: typed characters, Backspace, Delete and the
    /// Up/Down keys go to the subclass, which keeps its editor state and turns it into
    /// <see cref="Value"/>.
    /// </summary>
    public abstract class MaskedEditSegment : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(MaskedEditSegment),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((MaskedEditSegment)d).OnValueChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty IsRequiredProperty = DependencyProperty.Register("IsRequired", typeof(bool), typeof(MaskedEditSegment), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty PromptCharProperty = DependencyProperty.Register("PromptChar", typeof(char), typeof(MaskedEditSegment),
            new FrameworkPropertyMetadata('_', (d, e) => ((MaskedEditSegment)d).RefreshEditor()));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(MaskedEditSegment));

        readonly TextBox editor;
        bool updatingValue;

        protected MaskedEditSegment()
        {
            editor = new TextBox { BorderThickness = new Thickness(0), Padding = new Thickness(0), Background = Brushes.Transparent, IsUndoEnabled = false };
            editor.PreviewTextInput += OnEditorTextInput;
            editor.PreviewKeyDown += OnEditorKeyDown;
            AddVisualChild(editor);
            IsEmpty = true;
            Loaded += delegate { RefreshEditor(); };
        }

        /// <summary>Gets the kind of the segment.</summary>
        public abstract MaskedEditSegmentType SegmentType { get; }

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        /// <summary>Gets or sets whether the segment must be filled for the edit to be valid.</summary>
        public bool IsRequired { get { return (bool)GetValue(IsRequiredProperty); } set { SetValue(IsRequiredProperty, value); } }

        /// <summary>Gets or sets the character shown in unfilled places.</summary>
        public char PromptChar { get { return (char)GetValue(PromptCharProperty); } set { SetValue(PromptCharProperty, value); } }

        /// <summary>Gets whether the segment holds no value.</summary>
        public bool IsEmpty { get; protected set; }

        /// <summary>Gets whether the segment's content is valid.</summary>
        public bool IsValid { get { return GetIsValid(); } }

        /// <summary>Gets the segment's text as it appears in <see cref="MaskedEdit.Text"/>.</summary>
        public string Text { get { return ValueToText(Value) ?? string.Empty; } }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        // ---- what the segment kinds implement ----

        protected virtual object TextToValue(string text) { return text; }

        protected virtual string ValueToText(object value) { return value == null ? null : Convert.ToString(value, CultureInfo.CurrentCulture); }

        /// <summary>Takes from the start of <paramref name="text"/> what this segment accepts and returns it (null if nothing fits).</summary>
        protected virtual string TryMatchText(ref string text) { return null; }

        protected virtual int GetMaxEditorLength() { return 0; }

        protected virtual bool OnBack(int caretIndex) { return false; }

        protected virtual void OnInsert(char ch, int caretIndex) { }

        protected virtual void OnUp(int caretIndex) { }

        protected virtual void OnDown(int caretIndex) { }

        protected virtual void OnClear() { }

        /// <summary>Loads a new value into the editor state.</summary>
        protected virtual void OnSetValue(object value) { }

        protected virtual bool GetIsValid() { return !IsRequired || !IsEmpty; }

        protected virtual string GetEditorText(ref int nDefCaretIndex) { nDefCaretIndex = 0; return ValueToText(Value) ?? string.Empty; }

        protected virtual object GetEditorValue() { return Value; }

        protected virtual double GetEditorWidth() { return GetTextWidth("W") * Math.Max(1, GetMaxEditorLength()); }

        // ---- services for the segment kinds ----

        /// <summary>Shows the editor state again, the caret at its default place.</summary>
        protected void RefreshEditor()
        {
            RefreshEditor(-1);
        }

        /// <summary>Shows the editor state again, the caret at the given place (-1: default).</summary>
        protected void RefreshEditor(int caretIndex)
        {
            int defaultCaret = 0;
            string text = GetEditorText(ref defaultCaret) ?? string.Empty;
            editor.Text = text;
            editor.Width = GetEditorWidth();
            editor.MaxLength = GetMaxEditorLength();
            editor.CaretIndex = Math.Max(0, Math.Min(text.Length, caretIndex < 0 ? defaultCaret : caretIndex));
        }

        /// <summary>Takes the value the editor state stands for.</summary>
        protected void UpdateValueFromEditor()
        {
            updatingValue = true;
            try
            {
                Value = GetEditorValue();
            }
            finally
            {
                updatingValue = false;
            }
        }

        /// <summary>Measures a text in the segment's font.</summary>
        protected double GetTextWidth(string text)
        {
            FormattedText formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black);
            return formatted.WidthIncludingTrailingWhitespace;
        }

        /// <summary>Sets the value from text that starts with this segment's part; returns the rest.</summary>
        internal string MatchText(string text)
        {
            string matched = TryMatchText(ref text);
            Value = matched != null ? TextToValue(matched) : null;
            return text;
        }

        void OnValueChanged(object oldValue, object newValue)
        {
            if (!updatingValue)
            {
                OnSetValue(newValue);
                IsEmpty = newValue == null;
                RefreshEditor();
            }
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, ValueChangedEvent));
        }

        void OnEditorTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char ch in e.Text)
                OnInsert(ch, editor.CaretIndex);
            e.Handled = true;
        }

        void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Back:
                    e.Handled = OnBack(editor.CaretIndex);
                    if (!e.Handled && editor.CaretIndex == 0)
                        e.Handled = MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    break;
                case Key.Delete:
                    OnClear();
                    e.Handled = true;
                    break;
                case Key.Up:
                    OnUp(editor.CaretIndex);
                    e.Handled = true;
                    break;
                case Key.Down:
                    OnDown(editor.CaretIndex);
                    e.Handled = true;
                    break;
                case Key.Space:
                    OnInsert(' ', editor.CaretIndex);
                    e.Handled = true;
                    break;
            }
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index) { return editor; }

        protected override Size MeasureOverride(Size constraint)
        {
            editor.Measure(constraint);
            return editor.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            editor.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
