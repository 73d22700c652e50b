/*
 * Connection states: Closed, Connecting, Open, Closing and Broken, numbered 0 to 4.
 */
namespace Pdf.Internal
{
	internal enum ConnectionState2
	{
		Closed = 0,
		Connecting = 1,
		Open = 2,
		Closing = 3,
		Broken = 4
	}
}
