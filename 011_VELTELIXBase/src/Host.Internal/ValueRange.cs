using System.Security.Principal;

namespace Host.Internal {
	/// <summary>
	/// A range of values split into a lower and an upper part.
	/// </summary>
	internal class ValueRange {
		private const int DefaultMax = 100000000;
		private int lowerStart, lowerEnd, upperEnd;
		private bool inverted;
		private static ValueRange defaultRange = new ValueRange();
		public static ValueRange Default {
			get { return defaultRange; }
		}
		private static ValueRange strictRange = defaultRange;
		public static ValueRange Strict {
			get { return strictRange; }
		}
		private static ValueRange looseRange = defaultRange;
		public static ValueRange Loose {
			get { return looseRange; }
		}
		private static ValueRange wideRange = defaultRange;
		public static ValueRange Wide {
			get { return wideRange; }
		}
		private static ValueRange narrowRange = defaultRange;
		public static ValueRange Narrow {
			get { return narrowRange; }
		}
		private static ValueRange snapshotRange = defaultRange.CreateInverted();
		public static ValueRange Snapshot {
			get { return snapshotRange; }
		}
		#region Methods
		private ValueRange(int lowerStart, int lowerEnd, int upperEnd) {
			this.lowerStart = lowerStart; this.lowerEnd = lowerEnd; this.upperEnd = upperEnd;
		}
		//lower part [1, max], upper part [max + 1, max * 2].
		private ValueRange(int max)
			: this(1, max, max * 2) {
		}
		private ValueRange()
			: this(DefaultMax) {
		}
		public void GetBounds(bool isServer, out int start, out int end) {
			if (isServer != inverted) {
				start = lowerStart;
				end = lowerEnd;
			} else {
				start = lowerEnd + 1;
				end = upperEnd;
			}
		}
		public bool Contains(bool isServer, int value) {
			int start, end;
			GetBounds(isServer, out start, out end);
			return value >= start && value <= end;
		}
		private ValueRange CreateInverted() {
			ValueRange result = new ValueRange(lowerStart, lowerEnd, upperEnd);
			result.inverted = true;
			return result;
		}
		#endregion
	}
}
