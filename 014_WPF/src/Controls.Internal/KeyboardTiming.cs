/*
 * Converts the system keyboard delay and speed settings into timing values, replacing out-of-range
 * settings first.
 */
using System.Windows;

namespace Controls.Internal
{
	internal static class KeyboardTiming
	{
		internal static int GetKeyboardDelay()
		{
			int keyboardDelay = SystemParameters.KeyboardDelay;
			if (keyboardDelay < 0 || keyboardDelay > 3)
			{
				keyboardDelay = 0;
			}
			// Delay values 0 to 3 yield 250 to 1000 in steps of 250.
			return (keyboardDelay + 1) * 250;
		}

		internal static int GetKeyboardRepeatRate()
		{
			int keyboardSpeed = SystemParameters.KeyboardSpeed;
			if (keyboardSpeed < 0 || keyboardSpeed > 31)
			{
				keyboardSpeed = 31;
			}
			// Speed 0 yields 31*367/31+33 = 400, and speed 31 yields 33.
			return (31 - keyboardSpeed) * 367 / 31 + 33;
		}
	}
}
