/*
 * Models grid cells and named style sets for a grid control. A GridCellCollection builds one
 * GridCell view per data slot of a GridItem, and each cell reads and writes its value, style-set
 * id and modified flag straight in the item's arrays. A GridItemStyleSet keeps an id and nine
 * element styles in a state bag, created on first read and copied kind by kind through the shared
 * styleKinds table. A GridItemStyleSetCollection owns the sets for one Grid, links each set to
 * that grid on insert and unlinks it on removal. It creates the "_Default" set on demand and keeps
 * ids unique by replacing a set that has the same id.
 */
using System.Web.UI;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
 
using System.Web.UI.Design;
 
using App.Internal;
using System.Runtime.CompilerServices;


namespace VELTELIX.Web
{
	public class GridCellCollection : IEnumerable
	{
		/// <summary>
		/// Owning item; its values array supplies both the cell count and each cell's storage.
		/// </summary>
		GridItem item;

		ArrayList cells;

		internal GridCellCollection (GridItem item)
		{

			this.item = item;
			cells = new ArrayList ();

			// The first three slots of values are not cells, so the cell index is shifted by 3; a
			// values array of length 7 gives cells 0 to 3, and one of length 3 or less gives an
			// empty collection.
			for (int i = 3; i < item.values.Length; i++)
				cells.Add (new GridCell (item, i - 3));
		}

		public IEnumerator GetEnumerator ()
		 {
			return cells.GetEnumerator ();
		}

        [Description ("Get the GridCell object at a given index.")]
        public GridCell this [int columnIndex] { get { return (GridCell)cells [columnIndex]; }}

        [Description ("Get the GridCell object that belongs the GridColumn with the given column name.")]
        public GridCell this [string columnName] { get { int i = item.Grid.Columns.GetColumnIndex (columnName, true); return this [i]; } }
	}
	 
	/// <summary>
	/// A lightweight view of one column slot in a GridItem; it stores no value of its own, so every
	/// read goes to the owner's arrays and sees changes made there.
	/// </summary>
	public class GridCell
	{
		internal GridItem OwnerItem;
		internal int columnIndex;

		internal GridCell (GridItem item, int columnIndex)
		{

			OwnerItem = item;
			this.columnIndex = columnIndex;
		}

        [Description ("Gets the GridColumn to which this cell belongs.")]
        public GridColumn Column { get { return OwnerItem.Grid.Columns [columnIndex]; }}

        [Description ("Gets or sets the current value of the cell.")]
        public object Value { get { return OwnerItem.values [3 + columnIndex]; } set { OwnerItem.values [3 + columnIndex] = value; } }

        [Description ("Gets or sets the style of the cell.")]
        public string Style
        {
            get
            {
                // styleSetIds is indexed by the column index without the offset, unlike values.
                string t = OwnerItem.styleSetIds [columnIndex];
                // A missing entry is reported as the empty string, so callers never see null from
                // this getter.
                if (t == null)
                    t = string.Empty;
                return t;
            }
            set
            {
                OwnerItem.styleSetIds [columnIndex] = value;
            }
        }

        [Description("Gets or sets the number of columns occupied by the cell.")	]
		public int ColSpan{get{return OwnerItem.grid.GetCellColSpan (this);}set{OwnerItem.grid.SetCellColSpan (this,value);}}

        [Description("Gets a value indicating whether the cell has been modified.")]
		public bool Modified
		 
		{
			get
			{
				// With no flags array on the item, every cell reads as unmodified.
				if(OwnerItem.flags == null)
					return false;
				return OwnerItem.flags [columnIndex];
			}
		}
	}


    [TypeConverter (typeof (GridItemStyleSet.StyleSetConverter))]		[RefreshProperties (RefreshProperties.Repaint)]
	public class GridItemStyleSet : IPartProvider,IComponentProvider,ITypeResolver
	{
		/// <summary>
		/// Set by the owning collection when the set is attached and cleared when it is removed;
		/// null while the set stands alone.
		/// </summary>
		internal Grid grid;

		/// <summary>
		/// Backing store: slot 0 holds StyleSetID, and the element styles are kept in the ensured
		/// state under their kind numbers.
		/// </summary>
		PairedStateNode stateNode;



		SerializableStateBag GetState () {return stateNode.State;}

		SerializableStateBag GetEnsuredState () {return stateNode.EnsuredState;}


		StateNode IPartProvider.GetPart()
		{
			return this.GetPart();
		}

		protected virtual PairedStateNode GetPart(){return this.stateNode;}

		public GridItemStyleSet()
		{
			stateNode = new PairedStateNode(null, 0, 11);
			
		}

        [Description ("Gets or sets the ID of the style set.")]
        [DefaultValue("_Default")]
        public string StyleSetID
		{
			get
			{
				// Returns "_Default" when no id has been stored.
				return SerializableStateBag.GetString(this.GetState(), 0, "_Default");
			}
			set
			{
				// Checks run in order: non-empty, not already used in the attached grid, then no
				// line breaks; the first failing check throws and nothing is stored.
				if(!StringHelpers.IsNonEmpty(value))
					throw new ArgumentException("StyleSetID can not be empty.");
				// The uniqueness check runs only when the set is attached to a grid, so a detached
				// set, such as a fresh clone, can take any non-empty id.
				if(grid != null && grid.ItemStyles.GetItemByID(value) != null)
					throw new ArgumentException(
						string.Format("StyleSetID '{0}' already exitst.", value));
				if(value != null && (value.IndexOf('\r') >=0 || value.IndexOf('\n') >= 0))
					throw new ArgumentException(
						"StyleSetID can not contain line breaks.");
				this.GetEnsuredState().SetString(
					0, value, "_Default");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public void CopyFrom(GridItemStyleSet source)
		{
			// The id is copied first, then each of the nine styles in styleKinds is assigned from
			// the source's matching style, which is created on read if it does not exist yet.
			this.StyleSetID = source.StyleSetID;
			
			for(int i = 0; i < GridItemStyleSet.styleKinds.Length; i++)
			{
				int newValue = styleKinds[i];
				this.GetStyle(newValue).Assign(source.GetStyle(newValue));

			}
		}

		internal GridItemStyleSet Clone()
		{
			// The new set has no grid, so the id copy in CopyFrom skips the uniqueness check and
			// the clone can share the source's id.
			GridItemStyleSet set1 = new GridItemStyleSet();
			set1.CopyFrom(this);
			return set1;
		}

		internal bool IsTransient
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Uses the ensured state, so reading any style property creates and stores that style if
		/// it was absent.
		/// </summary>
		ElementStyle GetStyle (int kind) { return StateNode.GetOrCreateElementStyle(this, this.GetEnsuredState(), kind); }

		ElementStyle GetStyle (ElementStyleKind kind) { return this.GetStyle((int)kind); }

		[Description ("Specifies the appearance setting to be applied on each item.")]		[PersistenceMode (PersistenceMode.InnerProperty)]		[NotifyParentProperty(true)]		[RefreshProperties(RefreshProperties.Repaint)]		[Editor(typeof (StyleEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public ElementStyle ItemStyle
		{
			get
			{
				return this.GetStyle(ElementStyleKind.ItemStyle2);
			}
			set
			{
				// Assigns into the existing style object instead of swapping the reference, so the
				// object already held in state stays in place.
				this.ItemStyle.Assign(value);
			}
		}

		[Description ("Specifies the appearance setting to be applied on each alternating item.")]		[PersistenceMode (PersistenceMode.InnerProperty)]		[NotifyParentProperty(true)]		[RefreshProperties(RefreshProperties.Repaint)]		[Editor(typeof (StyleEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public ElementStyle AlternatingItemStyle
		{
			get
			{
				return this.GetStyle(ElementStyleKind.AlternatingItemStyle2);
			}
			set
			{
				this.AlternatingItemStyle.Assign(value);
			}
		}

		[Description ("Specifies the appearance setting to be applied on each item when mouse is over the item.")]		[PersistenceMode (PersistenceMode.InnerProperty)]		[NotifyParentProperty(true)]		[RefreshProperties(RefreshProperties.Repaint)]		[Editor(typeof (StyleEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public ElementStyle ItemHoverStyle
		{
			get
			{
				return this.GetStyle(ElementStyleKind.ItemHoverStyle2);
			}
			set
			{
				this.ItemHoverStyle.Assign(value);
			}
		}

		[Description ("Specifies the appearance setting to be applied on each alternating item when mouse is over the item.")]		[PersistenceMode (PersistenceMode.InnerProperty)]		[NotifyParentProperty(true)]		[RefreshProperties(RefreshProperties.Repaint)]		[Editor(typeof (StyleEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public ElementStyle AlternatingItemHoverStyle
		{
			get
			{
				return this.GetStyle(ElementStyleKind.AlternatingItemHoverStyle2);
			}
			set
			{
				this.AlternatingItemHoverStyle.Assign(value);
			}
		}

		[Description ("Specifies the style to be applied when an item or cell is selected.")]		[PersistenceMode (PersistenceMode.InnerProperty)]		[NotifyParentProperty(true)]		[RefreshProperties(RefreshProperties.Repaint)]		[Editor(typeof (StyleEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public ElementStyle SelectedStyle
		{
			get { return this.GetStyle(ElementStyleKind.SelectedStyle2); }
			set
			{
				this.SelectedStyle.Assign(value);
			}
		}


		[Description ("Specifies the style to be applied when an item or cell is selected and in edit mode.")]		[PersistenceMode (PersistenceMode.InnerProperty)]		[NotifyParentProperty(true)]		[RefreshProperties(RefreshProperties.Repaint)]		[Editor(typeof (StyleEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public ElementStyle EditSelectedStyle
		{
			get
			{
				return this.GetStyle(ElementStyleKind.EditSelectedStyle2);
			}
			set
			{
				this.EditSelectedStyle.Assign(value);
			}
		}

		[Description ("Specifies the style to be applied when an item or cell is selected and the mouse is over the item or cell.")]		[PersistenceMode (PersistenceMode.InnerProperty)]		[NotifyParentProperty(true)]		[RefreshProperties(RefreshProperties.Repaint)]		[Editor(typeof (StyleEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public ElementStyle SelectedHoverStyle
		{
			get
			{
				return this.GetStyle(ElementStyleKind.SelectedHoverStyle2);
			}
			set
			{
				this.SelectedHoverStyle.Assign(value);
			}
		}

		[Description ("Specifies the style to be applied to cells of fixed columns.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor(typeof (StyleEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public ElementStyle FixedColumnCellStyle
		{
			get
			{
				return this.GetStyle(ElementStyleKind.FixedColumnCellStyle2);
			}
			set
			{
                this.FixedColumnCellStyle.Assign(value);
			}
		}

		[Description ("Specifies styles to be applied to grid cells.")]		[PersistenceMode (PersistenceMode.InnerProperty)]		[NotifyParentProperty(true)]		[RefreshProperties(RefreshProperties.Repaint)]		[Editor(typeof (StyleEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public ElementStyle CellStyle
		{
			get
			{
				return this.GetStyle(ElementStyleKind.CellStyle3);
			}
			set
			{
				this.CellStyle.Assign(value);
			}
		}



		/// <summary>
		/// Dereferences grid, so the set must be attached first; each of the nine kinds is applied
		/// from this set's state.
		/// </summary>
		internal void ApplyToGrid()
		{
			for(int i  = 0; i < GridItemStyleSet.styleKinds.Length; i++)
			{
				this.grid.ApplyElementStyle(
					this.GetEnsuredState(), GridItemStyleSet.styleKinds[i], null);
			}
		}

		internal void ClearElementStyles()
		{
			for(int i  = 0; i < GridItemStyleSet.styleKinds.Length; i++)
			{
				// Walks the same nine kinds as ApplyToGrid, one call per kind against this set's
				// ensured state.
				StateNode.ResolveEntry(this.GetEnsuredState(), GridItemStyleSet.styleKinds[i]);
			}
		}

		internal void RefreshGridStyles()
		{
			for(int i  = 0; i < GridItemStyleSet.styleKinds.Length; i++)
			{
				this.grid.RefreshElementStyle(
					this.GetEnsuredState(), GridItemStyleSet.styleKinds[i]);
			}
		}

        /// <summary>
        /// Only a request for IComponent is answered, and it returns the owning grid, which is null
        /// while detached.
        /// </summary>
        object ITypeResolver.Resolve(Type serviceType) { if (serviceType == typeof (IComponent)) return grid; else return null; }

        IComponent IComponentProvider.CreateComponent() { return grid; }

		/// <summary>
		/// The nine style kinds this set exposes, in the same order as the property list given to
		/// StyleSetConverter; None/Standard and the two reserved values are left out.
		/// </summary>
		static int[] styleKinds = new int[]
			{ (int)ElementStyleKind.ItemStyle2, (int)ElementStyleKind.AlternatingItemStyle2, (int)ElementStyleKind.ItemHoverStyle2, (int)ElementStyleKind.AlternatingItemHoverStyle2, (int)ElementStyleKind.SelectedStyle2, (int)ElementStyleKind.SelectedHoverStyle2, (int)ElementStyleKind.EditSelectedStyle2, (int)ElementStyleKind.CellStyle3, (int)ElementStyleKind.FixedColumnCellStyle2 };


        internal class StyleSetConverter : BorderImagesConverter
		{
			/// <summary>
			/// The pipe-separated names are the properties the converter handles, with StyleSetID
			/// first and then the nine style properties.
			/// </summary>
			public StyleSetConverter() : base(null, "StyleSetID|ItemStyle|AlternatingItemStyle|ItemHoverStyle|AlternatingItemHoverStyle|SelectedStyle|SelectedHoverStyle|EditSelectedStyle|CellStyle|FixedColumnCellStyle")
			{
			}
		}

		enum ElementStyleKind
		{
			/// <summary>
			/// None and Standard share the value 0, so the two names are the same enum value.
			/// </summary>
			None = 0,
			Standard = 0,
			ItemStyle2 = 1,
			AlternatingItemStyle2 = 2,
			ItemHoverStyle2 = 3,
			AlternatingItemHoverStyle2 = 4,
			SelectedStyle2 = 5,
			SelectedHoverStyle2 = 6,
			EditSelectedStyle2 = 7,
			CellStyle3 = 8,
			Reserved9 = 9,
			FixedColumnCellStyle2 = 10,
			Reserved11 = 11
		}
	}



	/// <summary>
	/// A collectoin of GridItemStyleSet objects.
	/// </summary>
	public class GridItemStyleSetCollection : ICollection, IEnumerable, IPartProvider
	{
		/// <summary>
		/// The grid that every set added here is attached to.
		/// </summary>
		internal Grid grid;

		ManagedStateList list;

		StateNode IPartProvider.GetPart()
		{
			return this.list.GetPart();
		}

		protected GridItemStyleSetCollection() 
		{
			// Direct construction is rejected; instances come from the internal constructors.
			Control.ThrowConstructorNotSupported();
		}

		internal GridItemStyleSetCollection(Grid grid)
		{
			this.grid = grid;
			// The adapter creates new sets when the list needs one and attaches each added item
			// back to this collection's grid.
			this.list = new StyleSetListAdapter(this);
		}

		internal GridItemStyleSetCollection(GridItemStyleSetCollection source)
		{
			this.grid = source.grid;
			// Shares the source's list instead of copying it, so both objects see the same sets.
			this.list = source.list;
		}


		[EditorBrowsable (EditorBrowsableState.Never)]
		public bool AreAllPersistent()
		{
			for(int i = 0; i < this.list.Count2; i++)
			{
				GridItemStyleSet set1 = (GridItemStyleSet)this.list[i];
				// IsTransient returns false on GridItemStyleSet, so the answer depends only on
				// that property.
				if(set1.IsTransient)
					return false;
			}
			return true;
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public void RemoveTransient()
		{
			for(int i = 0; i < this.list.Count2; i++)
			{
				GridItemStyleSet set1 = (GridItemStyleSet)this.list[i];
				if(set1.IsTransient)
				{
					this.list.RemoveItemAt(i);
					// Stepping back after a removal re-checks the element that moved into index i.
					i --;
				}
			}
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public void EnsureDefault(string id)
		{
			// A null id is handled as "_Default"; any other id is ignored, so only the default set
			// is ever created here.
			if(id == null)
			{
				this.EnsureDefault("_Default");
			}
			else
			{
				if(id == "_Default" && this.IndexOfId("_Default") < 0)
				{
					GridItemStyleSet set1 = new GridItemStyleSet();
					set1.StyleSetID = "_Default";
					this.SetItemAt(set1, -1);
				}
			}
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public void CopyItemsTo(GridItemStyleSetCollection target)
		{
			target.Clear();
			foreach(GridItemStyleSet set1 in this)
			{
				GridItemStyleSet set2 = set1.Clone();
				target.Add(set2);
			}
		}

        public GridItemStyleSet GetItemByID(string id)
		{
			// A null or empty id returns Default, which creates "_Default" if needed; an unknown
			// id returns null.
			if(id == null || id == string.Empty)
				return Default;
			int i = this.IndexOfId(id);
			if(i >= 0)
				return (GridItemStyleSet)this.list[i];
			return null;
		}

		void Attach(GridItemStyleSet styleSet)
		{
			styleSet.grid = this.grid;
		}


		/// <summary>
		/// Inserts or replaces a set: a negative index appends, otherwise the set replaces the
		/// entry at index. Returns the position, or -1 when the set is not stored.
		/// </summary>
		int SetItemAt(GridItemStyleSet styleSet, int index)
		{
			if(styleSet == null)
				throw new ArgumentException("Value can not be null.", "item");
			// A set may be attached to only one grid; a set already attached to this grid is
			// accepted again.
			if(styleSet.grid != null && styleSet.grid != this.grid)
				throw new ArgumentException(
					"The GridItemStyleSet object already belongs to another control.", "item");
			string text1 = styleSet.StyleSetID;
			// Empty ids and "None" and "Auto" are not stored and give -1.
			if(
				text1 == null 
				|| text1 == string.Empty 
				|| text1 == "None" 
				|| text1 == "Auto")
				return -1;
			GridItemStyleSet set1 = index < 0 ? null : (GridItemStyleSet)this.list[index];
			// Putting the same object at its own position changes nothing; otherwise the replaced
			// set is detached before the new one is stored and attached.
			if(set1 != styleSet)
			{
				if(set1 != null)
					set1.grid = null;
				if(index < 0)
					index = this.list.Add3(styleSet);
				else
					this.list.SetItem(index, styleSet);
				this.Attach(styleSet);
			}
			return index;
		}
	


		int IndexOfId(string id)
		{
			// Linear scan with exact, case-sensitive comparison; the first match wins and -1 means
			// not found.
			for(int i = 0; i < this.list.Count2; i++)
			{
				GridItemStyleSet set1 = (GridItemStyleSet)this.list[i];
				if(set1.StyleSetID == id)
					return i;
			}
			return -1;
		}

		public GridItemStyleSet GetOrCreate(string id)
		{
			// Ensures "_Default" exists first, so asking for the default never returns null.
			this.EnsureDefault(id);
			int i = this.IndexOfId(id);
			if(i < 0)
				return this.Add(id);
			return (GridItemStyleSet)this.list[i];
		}

		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }

		bool ICollection.IsSynchronized{get{return false;}}

		public int Count{get{return list.Count2;}}

		protected GridItemStyleSet[] GetItems()
		{
			GridItemStyleSet[] items = new GridItemStyleSet[list.Count2];
			this.list.CopyItemsTo(items, 0);
			return items;
		}

		public void CopyTo(Array array,int index){GetItems().CopyTo (array,index);}

		public object SyncRoot{get{return this;}}

		public void Clear()
		{
			// Each set is detached before the list is cleared, so the removed sets can be added to
			// another grid.
			foreach(GridItemStyleSet item in list)
				item.grid = null;
			list.ClearItems();
		}
	
		public void Remove(string id)
		{
			// The default set cannot be removed this way; an unknown id is ignored.
			if(id == "_Default")
				return;
			int i = IndexOfId(id);

			if(i >= 0)
			{
				GridItemStyleSet set1 = (GridItemStyleSet)this.list [i];
				set1.grid = null;
				this.list.RemoveItemAt(i);
			}
		}

		/// <summary>
		/// The new set is still detached when its id is set, so no uniqueness check runs; SetItemAt
		/// then appends it.
		/// </summary>
		protected GridItemStyleSet Add(string styleSetId){GridItemStyleSet item = new GridItemStyleSet();item.StyleSetID = styleSetId;this.SetItemAt(item, -1);return item;}

		/// <summary>
		/// An existing set with the same id is replaced in place; otherwise the set is appended.
		/// With "A" at index 2, adding a new "A" returns 2.
		/// </summary>
		public int Add(GridItemStyleSet styleSet){return this.SetItemAt(styleSet, this.IndexOfId(styleSet.StyleSetID));}

        [EditorBrowsable (EditorBrowsableState.Never)]
        public GridItemStyleSet[] StyleSets
		{
			get
			{
				GridItemStyleSet[] items = new GridItemStyleSet[this.list.Count2];
				this.list.CopyItemsTo(items, 0);
				return items;
			}
			set
			{
                // Replaces the whole content: current sets are detached and cleared, then each
                // array entry goes through Add, so a later duplicate id replaces an earlier one.
                this.Clear();
				GridItemStyleSet[] vs1 = value;
				for(int i = 0; i < vs1.Length; i++)
				{
					GridItemStyleSet item = vs1[i];
					this.Add(item);
				}
				
			}
		}

		[Description ("Gets the default style set.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GridItemStyleSet Default{get{return this.GetOrCreate("_Default");}}

        [EditorBrowsable (EditorBrowsableState.Never)]
        public GridItemStyleSet this [int index] { get { return (GridItemStyleSet)list [index]; } set { SetItemAt (value, index); }}

		internal void CopyFrom(GridItemStyleSetCollection source)
		{
			// Fills this collection with clones of the source's sets, so later edits to either
			// side do not affect the other.
			this.Clear();
			foreach(GridItemStyleSet item in source)
			{
				this.Add(item.Clone());
			}
		}

        class StyleSetListAdapter : ManagedStateList, IFilter, IComparer
        {
            GridItemStyleSetCollection owner;

            public StyleSetListAdapter(GridItemStyleSetCollection owner) { this.owner = owner; }

            /// <summary>
            /// The key is ignored; every item created here is a fresh set that gets its id later.
            /// </summary>
            protected override IPartProvider CreateItem(string key) { return new GridItemStyleSet(); }

            protected override void OnItemAdded(int index, IPartProvider item)
            {
                GridItemStyleSet value = (GridItemStyleSet)item;
                // Attaching here links items that the list itself adds to this collection's grid.
                owner.Attach(value);
            }


            public bool Matches(object item)
            {
                return ((GridItemStyleSet)item).IsTransient;
            }


            public int Compare(object x, object y)
            {
                GridItemStyleSet is0 = (GridItemStyleSet)x;
                GridItemStyleSet is1 = (GridItemStyleSet)y;
                // Ranks ids by their position in the fixed list of special names; an id not in it
                // gives -1.
                int i = "_TopGroup|_TopLevelItem|_Separator|_Default|".IndexOf(is0.StyleSetID);
                int j = "_TopGroup|_TopLevelItem|_Separator|_Default|".IndexOf(is1.StyleSetID);
                // Two ordinary ids sort by string.Compare, two special ids by their list position.
                if(i < 0 && j < 0)
                    return string.Compare(is0.StyleSetID, is1.StyleSetID);
                if(i >= 0 && j >= 0)
                    return i - j;
                // Special ids come first: with "_TopGroup" (0) against an ordinary id (-1), j - i
                // = -1 puts the special id first; with an ordinary id against "_Default" (35), j -
                // i = 36 puts it after.
                return j - i;
            }
        }
	}

}
