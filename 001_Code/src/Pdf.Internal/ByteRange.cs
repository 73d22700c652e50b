/*
 * Decides whether a byte sequence lies between two bound arrays, first by length, then byte by
 * byte as unsigned values.
 */
namespace Pdf.Internal {
	internal class ByteRange {
		byte[] lower, upper;

		public ByteRange( byte[] lowerBound, byte[] upperBound ) { lower = lowerBound; upper = upperBound; }
		public byte[] LowerBound { get { return lower; } }
		public byte[] UpperBound { get { return upper; } }

		public bool IsWithinRange( byte[] data, int offset, int length ) {
			if ( length < lower.Length || length > upper.Length ) return false;
			// Bytes are compared only against a bound of equal length; with lower {0x10} and upper
			// {0x20,0x00}, one-byte {0x05} fails and two-byte {0x30,0x00} fails.
			if ( upper.Length == length ) {
				for ( int i = 0; i < upper.Length; i++ ) {
					int v = upper[i] & 0xff, w = data[offset + i] & 0xff;
					if ( v < w ) return false;
				}
			}
			if ( lower.Length == length ) {
				for ( int i = 0; i < lower.Length; i++ ) {
					int v = lower[i] & 0xff, w = data[offset + i] & 0xff;
					if ( v > w ) return false;
				}
			}
			return true;
		}
	} // class
} // ns
