using System;
using System.Text;

namespace VELTELIX.Pdf
{
	/// <summary>
	/// The base class for list fields such as list boxes, combo boxes
	/// and radio button groups.
	/// </summary>
	public abstract class PdfListField:PdfField
	{
		/// <summary>
		/// A collection of the list items.
		/// </summary>
		protected PdfListItemCollection itemCollection ;
		/// <summary>
		/// The value of the selected item or the value specified with
		/// the Value property.
		/// </summary>
		protected string fieldValue ;
		/// <summary>
		/// The index of the selected item. If there isn't a selected item,
		/// this will be -1.
		/// </summary>
		protected int selectedIndexValue = -1 ;
		internal PdfListField ( global::Pdf.Internal . FormField formField , global::Pdf . Internal . TokenKind kind , global::Pdf . Internal . PdfDictionary dictionary ) : base ( formField , kind , dictionary  )
		{
			// With a null dictionary nothing is read, and the item collection stays unlocked.
			if ( dictionary != null )
			{
				fieldValue = dictionary . GetString ( "V" ) ;
				// Opt is optional; without it the field has no items but still keeps its V value
				// and a locked collection.
				global::Pdf . Internal . PdfArray options = dictionary . GetDictionary<global::Pdf . Internal . PdfArray> ( "Opt" , false ) ;
				if ( options != null )
				{
					foreach ( global::Pdf.Internal.PdfObject2 option in options )
					{
						if ( option is global::Pdf . Internal . PdfString )
						{
							PdfListItem item ;
							string text = ( ( global::Pdf . Internal . PdfString ) option ) . ToString ( ) ;
							// Radio button group items keep the option string as Value with empty
							// Text, while other fields store it as Text only; in both cases
							// GetDisplayText returns the string.
							bool isGroup = this is PdfRadioButtonGroup ;
							if ( isGroup )
								item = new PdfListItem ( null , text );
							else
								item = new PdfListItem ( text );
							Items . Add ( item );
							// The index is matched against V; with duplicate strings the last
							// match wins, because later matches overwrite it.
							if ( text == fieldValue )
								selectedIndexValue = Items . Count - 1;
						}
						else if ( option is global::Pdf . Internal . PdfArray && ( ( global::Pdf . Internal . PdfArray ) option ) . Count == 2 )
						{
							// [ (value) (text) ], as PrepareForSerialization writes an item with a value
							global::Pdf . Internal . PdfArray pair = ( global::Pdf . Internal . PdfArray ) option ;
							// The first array element becomes the item Value and the second its
							// Text, so a pair [(r) (Red)] gives Text "Red" and Value "r", and the
							// selection is matched on "r".
							PdfListItem item = new PdfListItem ( pair [ 1 ] . ToString ( ) , pair [ 0 ] . ToString ( ) );
							Items . Add ( item );
							if ( item . GetDisplayText ( ) == fieldValue )
								selectedIndexValue = Items . Count - 1;
						}
					}
				}
				// Each Items.Add above marks the field dirty through the collection, so the flag
				// is cleared after loading; the lock makes any later add or remove throw until the
				// lock is lifted internally.
				Items . ReadOnlyLocked = true;
				IsDirty = false;
			}
		}
		protected void SyncItemsWithChildren ( )
		{
			// Only appends: each child beyond the current item count gets an item made from its
			// radio button Value, and existing items are neither removed nor updated. The lock is
			// lifted just for these additions and then restored.
			bool wasLocked = Items . ReadOnlyLocked ;
			if ( wasLocked )
				Items . ReadOnlyLocked = false;
			for ( int i = 0 ; i < Children . Count ; i++ )
			{
				// Every child must be a PdfRadioButtonField, or the cast throws
				// InvalidCastException.
				PdfRadioButtonField button = ( PdfRadioButtonField ) Children [ i ] ;
				if ( Items . Count <= i )
				{
					string value = button . Value;
					if ( string . IsNullOrEmpty ( value ) )
						throw new Exception ( "The value of a radio button can not be empty." ) ;
					Items . Add ( new PdfListItem ( null , value ) )  ;
				}
			}
			if ( wasLocked )
				Items . ReadOnlyLocked = true;
		}
		internal PdfListField ( global::Pdf . Internal . TokenKind kind ) : base ( kind )
		{  }
		/// <summary>
		/// Gets a collection of list items.
		/// </summary>
		public PdfListItemCollection Items
		{
			get {
				// Created on first access, so a field made in code gets an empty, writable
				// collection owned by this field.
				if ( itemCollection == null )
					itemCollection = new PdfListItemCollection ( this ) ;
				return itemCollection;
			}
		}
		/// <summary>
		/// Gets or sets the selected item index.
		/// </summary>
		public int SelectedIndex
		{
			get {
				// A negative cached index counts as unknown and is recomputed on every read; the
				// base ComputeSelectedIndex returns -1, so only an override can supply an index.
				if ( selectedIndexValue < 0 )
					selectedIndexValue = ComputeSelectedIndex ( ) ;
				return selectedIndexValue;
			}
			set
			{
				// An index outside the item range is stored as given but leaves fieldValue
				// unchanged, so Value then falls back to fieldValue.
				if ( selectedIndexValue != value )
				{
					selectedIndexValue = value;
					if ( itemCollection != null )
					{
						if ( selectedIndexValue >= 0 )
						{
							if ( selectedIndexValue < itemCollection . Count )
								fieldValue = itemCollection [ selectedIndexValue ] . GetDisplayText ( ) ;
						}
					}
					IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Returns the selected item index. Returns -1 if there isn't a selected item.
		/// </summary>
		/// <returns>The selected item index.</returns>
		protected virtual int ComputeSelectedIndex ( )
		{
			return -1;
		}
		/// <summary>
		/// Gets or sets the value of the field.
		/// </summary>
		/// <seealso cref="PdfRadioButtonField"/>
		/// <seealso cref="PdfComboBoxField"/>
		/// <seealso cref="PdfListBoxField"/>
		/// <seealso cref="PdfRadioButtonGroup" />
		public override string Value
		{
			get {
				// The selected item wins over fieldValue: with an item of Text "Red" and Value "r"
				// selected, this returns "r". Without a valid selection it returns whatever was
				// loaded or set.
				if ( itemCollection != null )
				{
					if ( selectedIndexValue >= 0 )
					{
						if ( selectedIndexValue < itemCollection . Count )
							return itemCollection [ selectedIndexValue ] . GetDisplayText ( ) ;
					}
				}
				return fieldValue;
			}
			set
			{
				// The selection is cleared first, and then the first item whose display text
				// equals the new value is selected; a value that matches no item stays in
				// fieldValue with index -1.
				selectedIndexValue = -1;
				fieldValue = value;
				IsDirty = true;
				if ( value != null && itemCollection != null )
				{
					for ( int i = 0 ; i < itemCollection . Count ; i++ )
					{
						if ( itemCollection [ i ] . GetDisplayText ( ) == value )
						{
							selectedIndexValue = i;
							break ;
						}
					}
				}
			}
		}
		internal override string GetDisplayValue ( out bool singleLine )
		{
			// List boxes report multi-line display, and combo boxes and radio groups report
			// single-line.
			singleLine = true;
			if ( this is PdfListBoxField )
				singleLine = false;
			// Without a valid selection the first item is shown; for example, index -1 with items
			// "A" and "B" shows "A".
			int index = selectedIndexValue;
			if ( index < 0 || index >= Items . Count )
				index = 0;
			// The Items.Count call above has already created itemCollection, so indexing it here
			// cannot hit null. The item's Text is shown, or its Value when Text is empty.
			if ( Items . Count > 0 )
			{
				PdfListItem item = itemCollection [ index ] ;
				if ( string . IsNullOrEmpty ( item . Text ) == false )
					return item . Text;
				return item . Value;
			}
			return fieldValue;
		}
		internal override void PrepareForSerialization ( )
		{
			base . PrepareForSerialization ( ) ;
			// Options are rewritten only for a dirty field with at least one item; otherwise the
			// dictionary is left as the base serialization wrote it.
			if ( IsDirty && itemCollection != null && itemCollection . Count > 0 )
			{
				global::Pdf . Internal . PdfDictionary dictionary = GetDictionary ( ) ;
				global::Pdf . Internal . PdfArray options = new global::Pdf . Internal . PdfArray ( ) ;
				foreach ( PdfListItem item in itemCollection )
				{
					// An item without a value is written as a plain string of its text, which
					// matches the string branch of the loading constructor; any other item is
					// written as a [value text] pair.
					if ( string . IsNullOrEmpty ( item . Value ) )
						options . Add ( new global::Pdf . Internal . PdfString ( item . Text ) ) ;
					else
						options . Add ( new global::Pdf . Internal . PdfArray ( new global::Pdf . Internal . PdfObject2 [ ] {
							new global::Pdf . Internal . PdfString ( item . Value ) , new global::Pdf . Internal . PdfString ( item . Text ) } ) ) ;
				}
				dictionary [ "Opt" ] = options ;
				// DV, the default value, is the first item's display text.
				if ( Items . Count > 0 )
					dictionary [ "DV" ] = new global::Pdf . Internal . PdfString ( itemCollection [ 0 ] . GetDisplayText ( ) );
				// V comes from the selected item when the index is valid, otherwise from
				// fieldValue if it is set; if neither applies, the existing V is left in place.
				if ( selectedIndexValue >= 0 && selectedIndexValue < itemCollection . Count )
				{
					string selected = itemCollection [ selectedIndexValue ] . GetDisplayText ( ) ;
					dictionary [ "V" ] = new global::Pdf . Internal . PdfString ( selected ) ;
				}
				else if ( fieldValue != null )
					dictionary [ "V" ] = new global::Pdf . Internal . PdfString ( fieldValue ) ;
				bool hasIndices = dictionary . GetDictionary<global::Pdf.Internal.PdfObject2> ( "I" , false ) != null;
				if ( hasIndices == false )
				{
					global::Pdf . Internal . ObjectSet<string> seen = new global::Pdf . Internal . ObjectSet<string> ( ) ;
					bool hasNull = false ;
					bool hasDuplicates = false ;
					for ( int j = 0 ; j < Items.Count ; j++ )
					{
						string itemValue = Items [ j ] . Value;
						if ( itemValue == null )
						{
							if ( hasNull )
							{
								hasDuplicates = true ;
								break ;
							}
							hasNull = true ;
						}
						else
						{
							if ( seen . Contains ( itemValue ) )
							{
								hasDuplicates = true ;
								break ;
							}
							seen . Add ( itemValue ) ;
						}
					}
					if ( hasDuplicates )
						hasIndices = true ;
				}
				if ( hasIndices == false && selectedIndexValue >=0 )
				{
					dictionary [ "I" ] = new global::Pdf . Internal . PdfArray ( new global::Pdf . Internal . PdfObject2 [ ] { new global::Pdf . Internal . PdfNumber ( selectedIndexValue ) } ) ;
				}
			}
		}
	}
}
