using System;
using System.Collections.ObjectModel;

namespace VELTELIX.Pdf
{
	/// <summary>
	/// An item of a list box or a combo box. The item consists of two strings: 
	/// the item text and the value. If there's no item text, the value will be
	/// displayed, if there's no value, the item text will be displayed.
	/// </summary>
	public class PdfListItem
	{
		internal PdfListField owner ;
		private string itemText ;
		private string itemValue ;
		/// <summary>
		/// Initializes a new PdfItem instance and sets the Text and Value properties.
		/// </summary>
		/// <param name="text">The text that's displayed in the list.</param>
		/// <param name="value">The value when the item is selected.</param>
		public PdfListItem ( string text , string value )
		{
			itemText = text;
			if ( text == null )
				itemText = string . Empty ;
			itemValue = value;
		}
		/// <summary>
		/// Initializes a new PdfItem instance and sets the Text property.
		/// </summary>
		/// <param name="text">The text that's displayed in the list.</param>
		public PdfListItem ( string text )
		{
			itemText = text;
		}
		/// <summary>
		/// Initializes a new PdfItem instance.
		/// </summary>
		public PdfListItem ( )
		{
		}
		/// <summary>
		/// Gets or sets the text that will be displayed in the list. 
		/// The text must not be null, but could be an empty string. Giving the
		/// item an empty text (and giving it a non-empty value) can be useful to
		/// create a blank (though selectable) item in a combo box.
		/// </summary>
		public string Text
		{
			get {
				return itemText;
			}
			set
			{
				if ( value == null )
					value = string . Empty ;
				if ( itemText != value )
				{
					itemText = value;
					if ( owner != null )
						owner . IsDirty = true ;
				}
			}
		}
		/// <summary>
		/// Gets or sets a value that is used when a form is submitted.
		/// </summary>
		public string Value
		{
			get {
				return itemValue;
			}
			set
			{
				if ( itemValue != value )
				{
					itemValue = value;
					if ( owner != null )
						owner . IsDirty = true ;
				}
			}
		}
		internal string GetDisplayText ( )
		{
			if ( itemValue == null )
				return itemText ;
			if ( itemValue == string . Empty )
				return itemText ;
			return itemValue;
		}
	}
	/// <summary>
	/// A collection of the PdfListItem objects.
	/// </summary>
	public class PdfListItemCollection:Collection<PdfListItem>
	{
		private PdfListField owner ;
		private bool readOnlyLocked ;
		internal PdfListItemCollection ( PdfListField field )
		{
			owner = field;
		}
		internal bool ReadOnlyLocked
		{
			get {
				return readOnlyLocked;
			}
			set
			{
				readOnlyLocked = value;
			}
		}
		void EnsureWritable ( )
		{
			if ( readOnlyLocked )
				throw new Exception ( "This collection is readonly." ) ;
		}
		/// <summary>
		/// Clears the items.
		/// </summary>
		protected override void ClearItems ( )
		{
			foreach ( PdfListItem item in this )
				item . owner = null ;
			base . ClearItems ( ) ;
			owner . IsDirty = true ;
		}
		/// <summary>
		/// Inserts an item.
		/// </summary>
		/// <param name="index">The index at which to insert the item.</param>
		/// <param name="item">The item to insert.</param>
		protected override void InsertItem ( int index , PdfListItem item )
		{
			EnsureWritable ( ) ;
			if ( item . owner != null )
				throw new Exception ( "This PdfListItem already belongs to another collection." ) ;
			item . owner = owner;
			base . InsertItem ( index , item ) ;
			owner . IsDirty = true ;
		}
		/// <summary>
		/// Removes an item.
		/// </summary>
		/// <param name="index">The index of the item to remove.</param>
		protected override void RemoveItem ( int index )
		{
			EnsureWritable ( ) ;
			this [ index ] . owner = null;
			base . RemoveItem ( index ) ;
			owner . IsDirty = true ;
		}
		/// <summary>
		/// Sets an item. This method isn't available as it won't have the desired
		/// effect.
		/// </summary>
		/// <param name="index">The index of the item to set.</param>
		/// <param name="item">The item to set.</param>
		protected override void SetItem ( int index , PdfListItem item )
		{
			throw new NotSupportedException ( ) ;
		}
	}
}
