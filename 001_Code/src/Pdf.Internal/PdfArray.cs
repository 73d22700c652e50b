/*
 * Represents an ordered, mutable list of PDF objects that behaves as a standard IList, wraps a
 * private List, and writes itself as a bracketed, space-separated PDF array. The numeric
 * constructors wrap each int or float in a PdfNumber, and ToIntArray and ToFloatArray convert
 * back. DeepCopy clones every element recursively, and CollectReferences hands each element to a
 * dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pdf.Internal
{
	public class PdfArray : PdfObject2, IEnumerable<PdfObject2>, IEnumerable, IList<PdfObject2>, ICollection<PdfObject2>
	{
		public IEnumerator<PdfObject2> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}

		/// <summary>
		/// Copies each element through its own DeepCopy, so nested arrays and dictionaries are
		/// cloned rather than shared, then passes the new array through CopyOwnerTo before
		/// returning it.
		/// </summary>
		public override PdfObject2 DeepCopy()
		{
			List<PdfObject2> list = new List<PdfObject2>();
			using (List<PdfObject2>.Enumerator enumerator = this.items.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PdfObject2 item = enumerator.Current;
					list.Add(item.DeepCopy());
				}
			}
			return this.CopyOwnerTo(new PdfArray(list));
		}

		public void AddRange(params PdfObject2[] values)
		{
			this.items.AddRange(values);
		}

		public void AddRange(IEnumerable<PdfObject2> values)
		{
			this.items.AddRange(values);
		}

		public int IndexOf(PdfObject2 item)
		{
			return this.items.IndexOf(item);
		}

		public void Insert(int index, PdfObject2 item)
		{
			this.items.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			this.items.RemoveAt(index);
		}

		/// <summary>
		/// Reading a null slot returns this object's Metadata value rather than null; the setter
		/// skips the write when the same reference is already stored.
		/// </summary>
		public PdfObject2 this[int index]
		{
			get
			{
				PdfObject2 item = this.items[index];
				if (item == null)
				{
					return this.Metadata;
				}
				return item;
			}
			set
			{
				PdfObject2 item = this.items[index];
				if (item != value)
				{
					this.items[index] = value;
				}
			}
		}

		public override string ToString()
		{
			return string.Format("[Count={0}]", this.Count);
		}

		public PdfArray()
		{
		}

		public PdfArray(IEnumerable<PdfObject2> values)
		{
			this.AddRange(values);
		}

		public PdfArray(params PdfObject2[] values)
		{
			this.AddRange(values);
		}

		public PdfArray(params int[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				this.Add(new PdfNumber(values[i]));
			}
		}

		public PdfArray(params float[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				this.Add(new PdfNumber(values[i]));
			}
		}

		public void Add(PdfObject2 item)
		{
			this.items.Add(item);
		}

		public void Clear()
		{
			this.items.Clear();
		}

		public bool Contains(PdfObject2 item)
		{
			return this.items.Contains(item);
		}

		public void CopyTo(PdfObject2[] array, int arrayIndex)
		{
			this.items.CopyTo(array, arrayIndex);
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool Remove(PdfObject2 item)
		{
			return this.items.Remove(item);
		}

		/// <summary>
		/// Writes elements with one space between them and none after the last, so elements a, b, c
		/// produce [a b c] and an empty array produces [].
		/// </summary>
		internal override void WriteBody(ContentWriter writer)
		{
			writer.Write("[");
			for (int i = 0; i < this.items.Count; i++)
			{
				this.items[i].WriteObject(writer);
				if (i < this.items.Count - 1)
				{
					writer.Write(' ');
				}
			}
			writer.Write("]");
		}

		/// <summary>
		/// Slots that are not a PdfNumber stay 0, so the result always has Count entries. Reads go
		/// through the indexer, so a null slot is first replaced by Metadata and then tested.
		/// </summary>
		public int[] ToIntArray()
		{
			int[] array = new int[this.Count];
			for (int i = 0; i < array.Length; i++)
			{
				PdfNumber number = this[i] as PdfNumber;
				if (number != null)
				{
					array[i] = number.IntValue;
				}
			}
			return array;
		}

		public float[] ToFloatArray()
		{
			float[] array = new float[this.Count];
			for (int i = 0; i < array.Length; i++)
			{
				PdfNumber number = this[i] as PdfNumber;
				if (number != null)
				{
					array[i] = number.FloatValue;
				}
			}
			return array;
		}

		public PdfObject2[] ToObjectArray()
		{
			return this.items.ToArray();
		}

		internal override void CollectReferences(IDispatcher dispatcher)
		{
			foreach (PdfObject2 item in this.items)
			{
				dispatcher.Dispatch(item);
			}
		}

		/// <summary>
		/// Backing store for every list operation and for serialization; the order here is the
		/// written order.
		/// </summary>
		private List<PdfObject2> items = new List<PdfObject2>();
	}
}
