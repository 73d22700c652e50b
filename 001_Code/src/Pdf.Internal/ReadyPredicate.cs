/*
 * Takes no arguments and returns a bool; the caller supplies the test.
 */
namespace Pdf.Internal
{
	internal delegate bool ReadyPredicate();
}
