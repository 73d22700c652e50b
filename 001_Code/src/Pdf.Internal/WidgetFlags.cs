/*
 * Combinable widget states, each a single bit; None sets no bit.
 */
using System;

namespace Pdf.Internal
{
	[Flags]
	internal enum WidgetFlags
	{
		None = 0,
		Required = 1,
		ReadOnly = 2,
		Hidden = 4,
		Disabled = 8,
		Focused = 16
	}
}
