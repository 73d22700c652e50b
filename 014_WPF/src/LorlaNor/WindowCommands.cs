/*
 * Declares six routed commands for window actions, as static fields that elements can bind to. No
 * handlers are attached here, so a command does nothing until some element registers a
 * CommandBinding for it.
 */
namespace LorlaNor
{
	[System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
	public static class WindowCommands
	{
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly System.Windows.Input.RoutedCommand Close = new System.Windows.Input.RoutedCommand("Close", typeof(WindowCommands));
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly System.Windows.Input.RoutedCommand Maximize = new System.Windows.Input.RoutedCommand("Maximize", typeof(WindowCommands));
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly System.Windows.Input.RoutedCommand MaximizeRestore = new System.Windows.Input.RoutedCommand("MaximizeRestore", typeof(WindowCommands));
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly System.Windows.Input.RoutedCommand Minimize = new System.Windows.Input.RoutedCommand("Minimize", typeof(WindowCommands));
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly System.Windows.Input.RoutedCommand Restore = new System.Windows.Input.RoutedCommand("Restore", typeof(WindowCommands));
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly System.Windows.Input.RoutedCommand SystemMenu = new System.Windows.Input.RoutedCommand("SystemMenu", typeof(WindowCommands));
	}
}
