/*
 * Combinable load flags; None (0) sets neither Cache nor Strict.
 */
using System;

namespace Pdf.Internal
{
	[Flags]
	internal enum LoadOptions
	{
		None = 0,
		Cache = 1,
		Strict = 2
	}
}
