using System.ComponentModel;

#pragma warning disable 1591

namespace VELTELIX.Web
{
	/// <summary>
	/// MenuLookItemCollection is a collection of MenuItem objects that are used as 'look'es.
	/// </summary>
	public class MenuLookItemCollection:LookItemCollection
	{
		internal MenuLookItemCollection(Menu menu):base(menu)
		{
		}


		protected override NavigationItem CreateItem()
		{
			return new MenuItem();
		}
		/// <summary>
		/// Gets the default look item.
		/// </summary>
		public MenuItem Default
		{
			get { return (MenuItem)DefaultItem; }
		}
		/// <summary>
		/// Gets the look item used for separators.
		/// </summary>
		public MenuItem Separator
		{
			get { return (MenuItem)SeparatorItem; }
		}
		/// <summary>
		/// Gets the look item used for top level items.
		/// </summary>
		public MenuItem TopLevelItem
		{
			get { return (MenuItem)TopLevelItem2; }
		}
		/// <summary>
		/// Gets the look item used for the top group.
		/// </summary>
		public MenuItem TopGroup
		{
			get { return (MenuItem)TopGroupItem; }
		}

		/// <summary>
		/// Gets the item by index.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new MenuItem this[int index] 
		{
			get{	return (MenuItem)_GetAt(index);}
			set{	_SetAt(index,value);}
		}
	}

}
