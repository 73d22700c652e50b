/*
 * Keeps a list of integer code ranges, each carrying a float value. It reads and writes them in a
 * PDF array form that mixes first-last-value triples with start [v1 v2 ...] runs. Add and AddAll
 * append ranges and clear the normalized flag. Normalize sorts the ranges and splits overlaps so
 * each code falls in one range, which the binary search in TryFind and the Values listing rely on.
 * TryFind also inserts placeholder ranges whose value SetValue fills in later.
 */
using System;
using System.Collections.Generic;

namespace Pdf.Internal
{
	internal class ValueRangeSet
	{
		public ValueRangeSet()
		{
		}

		public ValueRangeSet(PdfArray array) : this()
		{
			if (array != null)
			{
				// Collects pending numbers; three in a row form a range, so [10 12 500] yields
				// codes 10 to 12 with value 500.
				List<PdfNumber> list = null;
				for (int i = 0; i < array.Count; i++)
				{
					PdfObject2 pdfObject = array[i];
					if (pdfObject is PdfNumber)
					{
						if (list == null)
						{
							list = new List<PdfNumber>();
						}
						list.Add((PdfNumber)pdfObject);
						if (list.Count == 3)
						{
							int first = list[0].IntValue;
							int last = list[1].IntValue;
							float floatValue = list[2].FloatValue;
							if (!PdfNumber.IsZero(floatValue))
							{
								this.ranges.Add(new ValueRangeSet.ValueRange(first, last, floatValue));
							}
							list = null;
						}
					}
					else if (pdfObject is PdfArray)
					{
						PdfArray pdfArray = (PdfArray)pdfObject;
						// A nested array starts at the last pending number and gives one code per
						// element, so [5 [300 0 400]] yields 5=300 and 7=400, with the zero
						// dropped.
						int code = list[list.Count - 1].IntValue;
						for (int j = 0; j < pdfArray.Count; j++)
						{
							float floatValue2 = ((PdfNumber)pdfArray[j]).FloatValue;
							if (!PdfNumber.IsZero(floatValue2))
							{
								this.ranges.Add(new ValueRangeSet.ValueRange(code, floatValue2));
							}
							code++;
						}
						list = null;
					}
				}
			}
			this.Normalize();
		}

		public void Normalize()
		{
			if (this.normalized)
			{
				return;
			}
			// Sorting by start, then end, then value puts overlapping ranges next to each other,
			// so each step only has to compare neighbours.
			this.ranges.Sort();
			for (int i = 0; i < this.ranges.Count - 1; i++)
			{
				ValueRangeSet.ValueRange valueRange = this.ranges[i];
				ValueRangeSet.ValueRange valueRange2 = this.ranges[i + 1];
				if (valueRange.Start == valueRange2.Start)
				{
					if (valueRange.End == valueRange2.End)
					{
						// For identical spans the later one is kept, which after sorting has the
						// larger or equal value.
						this.ranges.RemoveAt(i);
						i--;
					}
					else
					{
						// The longer range loses its overlapping head to the shorter one and is
						// moved forward to keep the sort order. i steps back so this position is
						// checked again.
						valueRange2.SplitAt(valueRange.End);
						int position = i + 1;
						for (int j = position + 1; j < this.ranges.Count; j++)
						{
							if (valueRange2.CompareTo(this.ranges[j]) <= 0)
							{
								position = j;
								break;
							}
						}
						if (position != i + 2)
						{
							this.ranges.Insert(position, valueRange2);
							this.ranges.RemoveAt(i + 1);
							i--;
						}
					}
				}
				else if (valueRange.End >= valueRange2.Start)
				{
					// For overlapping ranges with different starts, the part of the first range
					// before the second is split off in front. The rest moves behind the second if
					// it now sorts after it. [1-5]=a and [3-4]=b give [1-2]=a, [3-4]=b, [3-5]=a,
					// and the next step leaves [5-5]=a.
					ValueRangeSet.ValueRange valueRange3 = valueRange.SplitAt(valueRange2.Start - 1);
					this.ranges.Insert(i, valueRange3);
					if (valueRange.CompareTo(valueRange2) > 0)
					{
						this.ranges.RemoveAt(i + 1);
						this.ranges.Insert(i + 2, valueRange);
					}
				}
			}
			this.normalized = true;
		}

		public ICollection<int> Values
		{
			get
			{
				if (!this.normalized)
				{
					throw new InvalidOperationException();
				}
				// Built lazily with one entry per covered code, and cached until TryFind inserts a
				// range.
				if (this.values == null)
				{
					this.values = new List<int>();
					for (int i = 0; i < this.ranges.Count; i++)
					{
						ValueRangeSet.ValueRange valueRange = this.ranges[i];
						for (int j = valueRange.Start; j <= valueRange.End; j++)
						{
							this.values.Add(j);
						}
					}
				}
				return this.values;
			}
		}

		internal bool TryFind(int index, out ValueRangeSet.ValueRange item)
		{
			int low = 0;
			int high = this.ranges.Count - 1;
			item = null;
			while (low <= high)
			{
				int middle = (low + high) / 2;
				ValueRangeSet.ValueRange valueRange = this.ranges[middle];
				if (index < valueRange.Start)
				{
					high = middle - 1;
				}
				else if (index > valueRange.End)
				{
					low = middle + 1;
				}
				else
				{
					item = valueRange;
					return true;
				}
			}
			// On a miss, a placeholder for the single code with value -1 is inserted at low, which
			// keeps the list sorted, and the cached values are dropped.
			item = new ValueRangeSet.ValueRange(index);
			this.ranges.Insert(low, item);
			this.values = null;
			return false;
		}

		public void Add(int index, float width)
		{
			if (!PdfNumber.IsZero(width))
			{
				this.ranges.Add(new ValueRangeSet.ValueRange(index, width));
				this.normalized = false;
			}
		}

		public void AddAll(ValueRangeSet widths)
		{
			this.ranges.AddRange(widths.ranges);
			this.normalized = false;
			this.Normalize();
		}

		public PdfArray ToPdfArray()
		{
			this.Normalize();
			List<PdfObject2> list = new List<PdfObject2>();
			foreach (ValueRangeSet.ValueRange valueRange in this.ranges)
			{
				list.Add(new PdfNumber(valueRange.Start));
				// Single-code ranges are written as start [value], and longer ones as start end
				// value.
				if (valueRange.Start == valueRange.End)
				{
					list.Add(new PdfArray(new PdfObject2[]
					{
						new PdfNumber(valueRange.Value)
					}));
				}
				else
				{
					list.Add(new PdfNumber(valueRange.End));
					list.Add(new PdfNumber(valueRange.Value));
				}
			}
			return new PdfArray(list);
		}

		private List<ValueRangeSet.ValueRange> ranges = new List<ValueRangeSet.ValueRange>();

		private List<int> values;

		private bool normalized;

		internal class ValueRange : IComparable<ValueRangeSet.ValueRange>
		{
			public ValueRange(int begin, int end, float width)
			{
				this.start = begin;
				this.end = end;
				this.value = width;
			}

			public ValueRange(int start, float width) : this(start, start, width)
			{
			}

			/// <summary>
			/// A value of -1 marks a placeholder; SetValue accepts a new value only while the
			/// current one is negative.
			/// </summary>
			public ValueRange(int start) : this(start, -1f)
			{
			}

			public int Start
			{
				get
				{
					return this.start;
				}
			}

			public int End
			{
				get
				{
					return this.end;
				}
			}

			public float Value
			{
				get
				{
					return this.value;
				}
			}

			public int CompareTo(ValueRangeSet.ValueRange other)
			{
				if (other == null)
				{
					return 1;
				}
				int difference = this.start - other.start;
				int result;
				if (difference != 0)
				{
					result = difference;
				}
				else
				{
					difference = this.end - other.end;
					if (difference != 0)
					{
						result = difference;
					}
					else if (this.value == other.value)
					{
						result = 0;
					}
					else if (this.value < other.value)
					{
						result = -1;
					}
					else
					{
						result = 1;
					}
				}
				return result;
			}

			/// <summary>
			/// Cuts off start..end as a new range with the same value, and moves this range to
			/// begin at end + 1.
			/// </summary>
			public ValueRangeSet.ValueRange SplitAt(int end)
			{
				ValueRangeSet.ValueRange result = new ValueRangeSet.ValueRange(this.start, end, this.value);
				this.start = end + 1;
				return result;
			}

			public void SetValue(float width)
			{
				if (this.value >= 0f)
				{
					throw new InvalidOperationException();
				}
				this.value = width;
			}

			public override string ToString()
			{
				if (this.start == this.end)
				{
					return string.Format("{0}={1}", this.start, this.value);
				}
				return string.Format("[{0}-{1}]={2}", this.start, this.end, this.value);
			}

			private int start;

			private int end;

			private float value;
		}
	}
}
