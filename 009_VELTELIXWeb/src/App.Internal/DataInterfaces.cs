using System;
using System.Drawing;
using System.Web.UI;

namespace App.Internal
{
    /// <summary>A masked edit segment the mask processor marks valid/invalid (MaskSegmentProcessor).</summary>
    public interface IToggleable
    {
        void SetChecked(bool isValid);
        void Toggle();
    }

    /// <summary>Takes the text an EditableLabel posts back (its renderer's ApplyPostback).</summary>
    public interface IMessageSink
    {
        void Send(string text);
    }

    /// <summary>Takes the color a ColorPicker posts back.</summary>
    public interface IColorTarget
    {
        void SetColor(Color color);
        bool IsVisible();
    }

    /// <summary>Takes the selection a ListBox posts back.</summary>
    public interface IValueSink
    {
        void SetFilter(string selection);
    }

    /// <summary>Takes the text a MaskedEdit posts back.</summary>
    public interface ITextSink
    {
        void WriteText(string text);
    }

    /// <summary>Takes the (icon, text) pair a ComboBox's text box posts back.</summary>
    public interface IPairSink
    {
        void WritePair(string icon, string text);
    }

    /// <summary>Takes the value a Rating posts back (value times 10).</summary>
    public interface IIndexSink
    {
        void SetLevel(int newValue);
    }

    /// <summary>A slider raising its value-changed event once posted back.</summary>
    public interface IActivatable
    {
        void Activate();
    }

    /// <summary>The Calendar's side its renderer calls: posted message and day cell rendering (DayRender).</summary>
    public interface ICallbackHandler
    {
        void SetMessage(string message);
        bool Notify(HtmlTextWriter writer, DateTime date, bool isWeekend, bool isToday, bool isSelected, bool isDisabled, bool isOtherMonth, bool isOutOfRange, string dayText);
    }

    /// <summary>The Calendar renderer's side the Calendar calls.</summary>
    public interface IHtmlItem
    {
        void Render(HtmlTextWriter writer);
        string GetClientId();
        /// <summary>The client id of the calendar's scroll callback (created on the first call).</summary>
        string GetCssClass();
    }

    /// <summary>Client-side type of a grid column (the number the grid script switches on).</summary>
    public enum Level2
    {
        Level0 = 0,   // RowNumberColumn
        Level1 = 1,   // StaticColumn
        Level22 = 2,  // ButtonColumn
        Level3 = 3,   // CheckBoxColumn
        Level4 = 4,   // TextBoxColumn
        Level5 = 5,   // EditCommandColumn
        Level6 = 6,   // DeleteCommandColumn
        Level7 = 7,   // DateTimeColumn
        Level8 = 8,   // MaskedEditColumn
        Custom = 9,   // CustomColumn
    }

    /// <summary>Kind of a mask character: as typed, upper case, lower case, literal.</summary>
    public enum ByteState : byte
    {
        None = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
    }
}

namespace App.Internal
{
    /// <summary>How blank rows fill a grid's height: none, fixed width, fixed height, both.</summary>
    public enum Kind
    {
        None = 0,
        Option1 = 1,
        Option2 = 2,
        Option3 = 3,
    }
}
