/*
 * Read-only three-component float vector: X, Y and Z have getters only.
 */
namespace Pdf.Internal
{
	internal interface IVector3
	{
		float X {
			get;
		}

		float Y {
			get;
		}

		float Z {
			get;
		}

	}
}
