/*
 * Scaling choice numbered from 1: Fit or Stretch; 0 has no name.
 */
namespace Pdf.Internal
{
	internal enum ScaleMode
	{
		Fit = 1,
		Stretch = 2
	}
}
