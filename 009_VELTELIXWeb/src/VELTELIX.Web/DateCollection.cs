/*
 * Holds a sorted, duplicate-free list of DateTime values and gives it a comma-separated text form.
 * Adds go through InsertDate, which uses the binary search in FindDate to locate either the
 * existing entry or the insertion point; Contains, Remove and IndexOf search the same way instead
 * of scanning. Parse and ToString convert to and from text through Calendar.StringToDate and
 * Calendar.DateToString. The type converter uses them for designer strings, and the nested binding
 * uses them to save and load the collection through IPartProvider.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Collections;
using App.Internal;

#endregion

namespace VELTELIX.Web
{
	/// <summary>
    /// DateCollection specifies a collection of System.DateTime values.
	/// </summary>
	[TypeConverter(typeof(DateCollection.DateCollectionConverter))]
    public class DateCollection : IList, ICollection, IEnumerable
        , IPartProvider
	{
        /// <summary>
        /// InsertDate keeps this list ascending with no repeated value, and FindDate's binary
        /// search depends on that order.
        /// </summary>
        System.Collections.ArrayList dates = new System.Collections.ArrayList();

		/// <summary>
		/// Initializes a new instance of the DateCollection class.
		/// </summary>
        public DateCollection()
		{
		}

        /// <summary>
        /// The time of day is stripped before inserting, so two times on the same day count as one
        /// entry. Returns the entry's index whether it was new or already present, or -1 for
        /// DateTime.MinValue.
        /// </summary>
        public int Add(DateTime date)
        {
            return InsertDate(date, true);
        }

        /// <summary>
        /// dateOnly false keeps the time component, which is how Parse inserts. Example: with [Jan
        /// 1, Jan 5], adding Jan 3 gets index 1 from FindDate and is inserted there; adding Jan 5
        /// again returns 1 and inserts nothing.
        /// </summary>
        internal int InsertDate(DateTime date, bool dateOnly)
        {
            if (dateOnly == true)
            {
                date = date.Date; // trim-off time of day
            }
            // The check runs after trimming, so any time on the first representable day is also
            // rejected.
            if (date == DateTime.MinValue)
            {
                return -1;
            }
            int i;
            if (!FindDate(date, out i))
            {
                dates.Insert(i, date);
            }
            return i;
        }

        public void Clear()
        {
            dates.Clear();
        }

        /// <summary>
        /// Compares the exact value without trimming, so a date carrying a time of day won't match
        /// an entry that Add stored as midnight.
        /// </summary>
        public bool Contains(DateTime date)
        {
            int i;
            return FindDate(date, out i);
        }

        public void CopyTo(Array array, int index)
        {
            dates.CopyTo(array, index);
        }

        /// <summary>
        /// Does nothing when the date is absent; like Contains, it matches the exact value
        /// including time.
        /// </summary>
        public void Remove(DateTime date)
        {
            int i;
            if (FindDate(date, out i))
            {
                dates.RemoveAt(i);
            }
        }

        /// <summary>
        /// Adds every day from fromDate to toDate inclusive, ignoring the time of day. Example: Mar
        /// 30 to Apr 2 adds four dates, and a toDate earlier than fromDate adds none. Days already
        /// present are left as they are.
        /// </summary>
        public void SelectRange(DateTime fromDate, DateTime toDate)
        {
             for (DateTime dt = fromDate.Date; dt <= toDate.Date; dt =  dt.AddDays(1))
             { 
                 this.Add(dt);
             }
        }

        public DateTime this[int index]
        {
            get
            {
                return (DateTime)dates[index];
            }
        }

        object IList.this[int index]
        {
            get
            {
                return dates[index];
            }
            set
            {
                dates[index] = value;
            }
        }

        void IList.RemoveAt(int index)
        {
            dates.RemoveAt(index);
        }

        /// <summary>
        /// The index argument is ignored; the value goes to its sorted position through Add and is
        /// trimmed to a date, so it may not land at index.
        /// </summary>
        void IList.Insert(int index, object value)
        {
            Add((DateTime)value);
        }

        void IList.Remove(object value)
        {
            Remove((DateTime)value);
        }

        bool IList.Contains(object value)
        {
            return Contains((DateTime)value);
        }

        /// <summary>
        /// Unlike FindDate, a miss reports -1 rather than the insertion point.
        /// </summary>
        int IList.IndexOf(object value)
        {
            int i;
            if (!FindDate((DateTime)value, out i))
            {
                i = -1;
            }
            return i;
        }

        int IList.Add(object value)
        {
            return Add((DateTime)value);
        }

        bool IList.IsFixedSize
        {
            get
            {
                return false;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return dates.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return dates.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return dates.IsReadOnly;
            }
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return dates.IsSynchronized;
            }
        }
        
        object ICollection.SyncRoot
        {
            get
            {
                return dates.SyncRoot;
            }
        }

        /// <summary>
        /// Binary search over the half-open range [low, high). On a hit, index is the match; on a
        /// miss, index is the position that keeps the list ordered. Example: for [Jan 1, Jan 5, Jan
        /// 9], searching Jan 6 gives mid 1 (Jan 5 &lt; Jan 6, low = 2), then mid 2 (Jan 9 &gt; Jan
        /// 6, high = 2), and the search ends with index 2.
        /// </summary>
        private bool FindDate(DateTime date, out int index)
        {
            int low = 0, high = this.Count;
            while (low < high)
            {
                index = (low + high) / 2;
                if (date==this[index])
                {
                    return true;
                }
                if (date < this[index])
                {
                    high  = index;
                }
                else
                {
                    low = index+1;
                }
            }
            index = low;
            return false;
        }

        /// <summary>
        /// Splits on commas and skips pieces that StringHelpers.IsNonEmpty rejects, so "a,,b"
        /// yields two dates. Times are kept, and the result is sorted and deduplicated by
        /// InsertDate.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DateCollection Parse(string s)
        {
            string[] arrayOfString = s.Split(new char[] { ',' });
            DateCollection localDateCollection = new DateCollection();
            for (int i = 0; i < arrayOfString.Length; i++)
            {
                if (StringHelpers.IsNonEmpty(arrayOfString[i]))
                {
                    localDateCollection.InsertDate(Calendar.StringToDate(arrayOfString[i]), false);
                }
            }
            return localDateCollection;
        }

        /// <summary>
        /// Joins the dates in stored, ascending order with commas and no spaces; an empty
        /// collection gives an empty string. Parse reads this format back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ToString()
        {
            System.Text.StringBuilder localStringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < dates.Count; i++)
            {
                if (i > 0)
                {
                    localStringBuilder.Append(',');
                }
                localStringBuilder.Append(Calendar.DateToString(this[i]));
            }
            return localStringBuilder.ToString();
        }

        /// <summary>
        /// Replaces all contents with the source's entries in the source's order, without
        /// re-sorting or deduplicating; it relies on the source already being ordered.
        /// </summary>
        internal void CopyFrom(DateCollection source)
        {
            dates.Clear();
            for (int i = 0; i < source.Count; i++)
            {
                DateTime value = (DateTime)source.dates[i];
                dates.Add(value);
            }
        }

        /// <summary>
        /// Compares position by position. Because both lists are sorted and duplicate-free, this is
        /// true exactly when they hold the same set of values.
        /// </summary>
        internal bool HasSameDates(DateCollection other)
        {
            if (dates.Count != other.dates.Count)
            {
                return false;
            }
            for (int i = 0; i < dates.Count; i++)
            {
                if (this[i] != other[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A new binding object is created on every call; each one reads and writes this same
        /// collection.
        /// </summary>
        StateNode IPartProvider.GetPart()
        {
            return new DateCollectionBinding(this);
        }

        private class DateCollectionBinding : StateNode
        {
            private DateCollection collection;

            public DateCollectionBinding(DateCollection owner) : base(0,1)
            {
                collection = owner;
            }

            /// <summary>
            /// A null state leaves the current contents untouched. Otherwise the string is parsed
            /// into a temporary collection, which then replaces everything held here.
            /// </summary>
            public override void LoadState(object state)
            {
                if (state != null)
                {
                    DateCollection parsed = DateCollection.Parse((string)state);
                    collection.CopyFrom(parsed);
                }
            }

            /// <summary>
            /// An empty collection saves null rather than an empty string, and LoadState ignores
            /// null.
            /// </summary>
            public override object SaveState()
            {
                if (collection.Count > 0)
                {
                    return collection.ToString();
                }
                return null;
            }
        }

        internal class DateCollectionConverter : System.ComponentModel.TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                if (value is string)
                {
                    return DateCollection.Parse((string)value);
                }
                return base.ConvertFrom(context, culture, value);
            }

            /// <summary>
            /// A null value, or a target other than string, falls through to the base converter.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture
                    , object value, System.Type destinationType)
            {
                if (value != null && destinationType == typeof(string))
                {
                    return ((DateCollection)value).ToString();
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        internal class DateCollectionEditor : System.ComponentModel.Design.CollectionEditor
        {
            public DateCollectionEditor()
                : base(typeof(DateCollection))
            {
            }

            /// <summary>
            /// The base editor receives a fresh copy rather than the instance passed in, so edits
            /// are made on that copy.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                if (value is DateCollection)
                {
                    DateCollection source = (DateCollection)value;
                    DateCollection copy = new DateCollection();
                    copy.CopyFrom(source);
                    value = copy;
                }
                return base.EditValue(context, provider, value);
            }
        }

    }
}
