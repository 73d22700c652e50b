/*
 * Keeps a list of navigator skins keyed by skin ID and ordered by a sort key built from each ID.
 * The string indexer looks up, replaces or adds an entry, then re-sorts the whole list with
 * SkinOrderComparer. That comparer asks the owning collection for the default skin IDs of its
 * navigator type. SortedSkinIds returns the IDs in that same order.
 */
using System;
using System.Collections;
using VELTELIX.Web;

namespace App.Internal
{
	internal class SkinNavigatorCollection
    : ICollection
	{
		private NavigatorType navigatorType;
		private ArrayList items = new ArrayList();

		public SkinNavigatorCollection( NavigatorType navigatorType )
		{
			this.navigatorType = navigatorType;
		}


		#region ICollection 成员

		public bool IsSynchronized
		{
			get
			{
				return this.items.IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}

		public void CopyTo(
            Array array
            , int index )
		{
			this.items.CopyTo( array , index );
		}

		public object SyncRoot
		{
			get
			{
				return this.items.SyncRoot;
			}
		}

		#endregion

		#region IEnumerable 成员

		public IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// The getter scans the list in order under a lock and returns the first navigator whose
		/// ControlSkinID equals the key, or null when none matches.
		/// </summary>
		public BaseNavigator this[ string skinId ]
		{
			get
			{
				lock( this.items )
				{
					for( int j = 0 ; j < this.items.Count ; j ++ )
						if( ((BaseNavigator)this.items[j]).ControlSkinID == skinId )
							return (BaseNavigator)this.items[j];

					return null;
				}
			}
			set
			{
				lock( this.items )
				{
					// The key overwrites the navigator's own ControlSkinID, so an entry stored
					// under a key always reports that key.
					value.ControlSkinID = skinId;

					bool found = false;
					// Every entry with a matching ID is replaced, not just the first; the
					// navigator is appended only when nothing matched.
					for( int j = 0 ; j < this.items.Count ; j ++ )
						if ( ((BaseNavigator)this.items[j]).ControlSkinID == skinId )
						{
							this.items[j] = value;
							found = true;
						}

					if( !found )
						this.items.Add( value );

					// Sorting after each set keeps the list in sort-key order for enumeration and
					// CopyTo.
					this.items.Sort( new SkinOrderComparer( this ) );
				}
			}
		}

        #region 排序

        internal class SkinNameComparer : IComparer
        {
            protected virtual string[] GetSkinIds()
            {
                return new string[0];
            }

            /// <summary>
            /// Two strings are compared by their sort keys; otherwise both arguments are cast to
            /// WebControl and their ControlSkinID values are compared as strings.
            /// </summary>
            public int Compare(object x, object y)
            {
                if (x is String && y is String)
                {
                    string cacheX = this.GetSortKey((string)x);
                    string cacheY = this.GetSortKey((string)y);

                    return cacheX.CompareTo(cacheY);
                }

                return this.Compare(((WebControl)x).ControlSkinID, ((WebControl)y).ControlSkinID);
            }

            /// <summary>
            /// For Menu, "MSDN" becomes "_____MSDN", "Style12" becomes "ZZZZZ12" and "Blue" stays
            /// "Blue". "Style1" becomes "_____Style1" because the default IDs are checked first.
            /// </summary>
            private string GetSortKey(string skinId)
            {
                string[] defaultSkin = this.GetSkinIds();
                for (int i = 0; i < defaultSkin.Length; i++)
                {
                    if (defaultSkin[i] == skinId)
                    {
                        return "_____" + skinId;
                    }
                }

                if (skinId.StartsWith("Style"))
                {
                    if (skinId.Length > 5)
                    {
                        // An ID such as "StyleX" has no digit after "Style", so it keeps its own
                        // name as its key.
                        if (Char.IsDigit(skinId[5]))
                        { 
                            return "ZZZZZ" + skinId.Substring(5);
                        }
                    }
                }

                return skinId;
            }
        }
        
        internal class SkinOrderComparer 
            : SkinNameComparer
		{
            private SkinNavigatorCollection collection;
			public SkinOrderComparer( SkinNavigatorCollection collection )
			{
				this.collection = collection;
			}
			protected override string[] GetSkinIds()
			{
				return this.collection.GetDefaultSkinIds();
			}
		}

		/// <summary>
		/// A navigator type not listed here gets no default IDs, so only the "Style" rule changes
		/// its keys.
		/// </summary>
		internal string[] GetDefaultSkinIds()
		{
			switch( this.navigatorType )
			{
				case( NavigatorType.Menu ):
					return new string[]{"MSDN","Style1"};
				case( NavigatorType.SlideMenu ):
					return new string[]{"Phthalo_Green","Style1"};
				case( NavigatorType.TabStrip ):
					return new string[]{"Simple_Gray"};
				case( NavigatorType.TreeView ):
					return new string[]{"MSDN"};
				default:
					return new string[0];
			}
		}
		/// <summary>
		/// Reads the IDs in their current list order, then sorts that separate array with the same
		/// comparer.
		/// </summary>
		public string[] SortedSkinIds()
		{
			string[] myArray = new string[this.items.Count];
			for( int j = 0 ; j < myArray.Length ; j ++ )
				myArray[j] = ((BaseNavigator) this.items[j]).ControlSkinID;

			Array.Sort( myArray , new SkinOrderComparer( this ) );

			return myArray;
		}

        #endregion

    }
}
