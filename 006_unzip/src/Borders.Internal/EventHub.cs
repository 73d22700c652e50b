using System;

namespace Borders.Internal
{
    /// <summary>Hooks the open grid column form sets to hear that the options control (a column's calendar
    /// or masked edit) changed outside its property grid.</summary>
    internal static class EventHub
    {
        public static EventHandler OptionsControlChanged;
    }

    /// <summary>Whether the builder pages' Paste command has something to paste.</summary>
    internal static class ClipboardState
    {
        public static bool CanPaste { get; set; }
    }
}
