namespace VELTELIX.Web
{
	/// <summary>
	/// Defines a collection of look items for the TabStrip control.
	/// </summary>
	public class TabLookItemCollection : LookItemCollection
	{
		#region Constructor

		internal TabLookItemCollection(TabStrip tabStrip)
			: base(tabStrip)
		{

		}

		#endregion

		#region Override Virtual Methods

		/// <summary>
		/// Creates a new look item.
		/// </summary>
		protected override NavigationItem CreateItem()
		{
			return new TabItem();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the default look item for the TabStrip control.
		/// </summary>
		public TabItem Default
		{
			get
			{
				return (TabItem)DefaultItem;
			}
		}

		/// <summary>
		/// Gets the look item for all items directly under the TabStrip control.
		/// </summary>
		public TabItem TopLevelItem
		{
			get
			{
				return (TabItem)TopLevelItem2;
			}
		}

		/// <summary>
		/// Gets the look item for the TopGroup of the TabStrip control.
		/// </summary>
		public TabItem TopGroup
		{
			get
			{
				return (TabItem)TopGroupItem;
			}
		}

		#endregion

		#region Indexers
		/// <summary>
		/// Gets or sets the look item for the TabStrip control.
		/// by a specified index.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TabItem this[int index]
		{
			get
			{
				return (TabItem)this._GetAt(index);
			}
			set
			{
				this._SetAt(index, value);
			}
		}
		#endregion

	}
}
