using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Controls.Internal
{
    /// <summary>
    /// Registers class-level command handlers and their input gestures.
    /// </summary>
    internal static class CommandHelper
    {
        internal static bool IsInDesignMode(DependencyObject element)
        {
            return DesignerProperties.GetIsInDesignMode(element);
        }

        internal static void AddCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null, InputGesture gesture = null)
        {
            CommandManager.RegisterClassCommandBinding(controlType, canExecute != null ? new CommandBinding(command, executed, canExecute) : new CommandBinding(command, executed));
            if (gesture != null)
                CommandManager.RegisterClassInputBinding(controlType, new InputBinding(command, gesture));
        }

        internal static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executed, params InputGesture[] gestures)
        {
            CommandManager.RegisterClassCommandBinding(controlType, new CommandBinding(command, executed));
            foreach (InputGesture gesture in gestures)
                CommandManager.RegisterClassInputBinding(controlType, new InputBinding(command, gesture));
        }

        internal static void AddInputBinding(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executed, Key key)
        {
            RegisterCommandHandler(controlType, command, executed, new KeyGesture(key));
        }
    }
}
