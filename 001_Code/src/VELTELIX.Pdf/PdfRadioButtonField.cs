/*
 * A radio button field whose value is its on-state name and whose checked state maps to IsOn.
 * Buttons loaded from a document keep their MK dictionary and refuse value changes. AttachToGroup
 * gathers named groups from the root field tree, then moves each radio button found outside a
 * group under the group that shares its name. It creates that group in RootFields when needed and
 * gives the button a numeric value if it has none. Serialization adds T to the excluded keys and
 * adds a default MK entry when none was loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace VELTELIX.Pdf
{
	/// <summary>
	/// A radio button and its properties.
	/// </summary>
	public class PdfRadioButtonField:PdfOnOffField
	{
		/// <summary>
		/// Set only by the loading constructor, and it makes the Value setter throw.
		/// </summary>
		private bool loadedFromDocument ;
		private global::Pdf.Internal.PdfDictionary appearanceCharacteristics ;
		internal PdfRadioButtonField ( global::Pdf.Internal.FormField formField , global::Pdf.Internal.PdfDictionary dictionary ) : base ( formField , global::Pdf.Internal.TokenKind.Operator , dictionary )
		{
			loadedFromDocument = true;
			// Kept so that PrepareForSerialization adds a default MK only to buttons that had none
			// when loaded; it stays null for buttons made in code.
			appearanceCharacteristics = GetDictionary ( ) . GetDictionary<global::Pdf.Internal.PdfDictionary> ( "MK" , false ) ;
		}
		public PdfRadioButtonField ( ) : base ( global::Pdf.Internal.TokenKind . Operator  )
		{
		}
		/// <summary>
		/// Gets the group that the radio button belongs to.
		/// </summary>
		public PdfRadioButtonGroup Group
		{
			get {
				return ParentField as PdfRadioButtonGroup; 
			}
		}
		static void CollectGroups ( Dictionary<string , PdfRadioButtonGroup> groups , PdfFieldCollection fields )
		{
			foreach ( PdfField field in fields )
			{
				PdfRadioButtonGroup group = field as PdfRadioButtonGroup ;
				if ( group == null )
				{
					// Recursion reaches the children only of non-group fields whose HasChildItems
					// is false; a later group with the same name replaces an earlier one in the
					// map.
					if ( ! field . HasChildItems )
						CollectGroups ( groups , field . Children ) ;
				}
				else
				{
					if ( ! string . IsNullOrEmpty ( group . Name ) )
					groups [ group . Name ] = group;
				}
			}
		}
		static void MoveButtonsIntoGroups ( global::Pdf.Internal.FormDocument document , Dictionary<string , PdfRadioButtonGroup> groups , PdfFieldCollection fields )
		{
			for ( int i = 0 ; i < fields . Count ; i++ )
			{
				PdfField field = fields [ i ] ;
				PdfRadioButtonGroup group = field as PdfRadioButtonGroup ;
				if ( group != null )
					continue ;
				PdfRadioButtonField button = field as PdfRadioButtonField ;
				if ( button == null )
				{
					if ( ! field . HasChildItems )
						MoveButtonsIntoGroups ( document , groups , field . Children ) ;
					continue ;
				}
				string name = button . Name;
				if ( string . IsNullOrEmpty ( name ) )
					throw new Exception ( "A PdfRadioButtonField must have a name" ) ;
				// The button is removed from its current collection, so the i-- at the end keeps
				// the next field, which shifts into index i, from being skipped. A group added to
				// RootFields while RootFields is being walked is later passed over by the group
				// check above.
				fields . RemoveAt ( i ) ;
				if ( ! groups . TryGetValue ( name , out group ) )
				{
					group = new PdfRadioButtonGroup ( ) ;
					group . Name = name;
					groups [ name ] = group;
					document . RootFields . Add ( group ) ;
				}
				string value = field . Value;
				// An empty value gets the smallest positive integer not already used by a child of
				// the group: with children "1" and "2" it becomes "3".
				if ( string . IsNullOrEmpty ( value ) )
				{
					for ( int j = 1 ; ; j++ )
					{
						value = j . ToString ( CultureInfo . InvariantCulture );
						bool unique = true ;
						foreach ( PdfField child in group . Children )
						{
							if ( child . Value == value )
							{
								unique = false;
								break ;
							}
						}
						if ( unique == false )
							continue ;
						break ;
					}
					field . Value = value;
				}
				group . Items . Add ( new PdfListItem ( null , value ) ) ;
				// Group children stay locked and are opened only for this add; the item added just
				// before keeps Items in step with Children by position.
				group . Children . SetLocked ( false ) ;
				group . Children . Add ( button ) ;
				group . Children . SetLocked ( true ) ;
				i--;
			}
		}
		internal void AttachToGroup ( global::Pdf.Internal.FormDocument document )
		{
			// A button already under a group is left alone; otherwise the whole root tree is
			// regrouped, not only this button.
			if ( Parent is PdfRadioButtonGroup )
				return ;
			PdfFieldCollection fields = document . RootFields ;
			Dictionary<string , PdfRadioButtonGroup> groups = new Dictionary<string , PdfRadioButtonGroup> ( ) ;
			CollectGroups ( groups , fields ) ;
			MoveButtonsIntoGroups ( document , groups , fields ) ;
		}
		internal override void PrepareForSerialization ( )
		{
			base . PrepareForSerialization ( );
			// T is added to the excluded keys on every serialization, and MK is created only when
			// none was read at load time.
			GetDictionary ( ) . AddExcludedKey ( "T" ) ;
			if ( appearanceCharacteristics == null )
			{
				global::Pdf.Internal.PdfDictionary characteristics = new global::Pdf.Internal.PdfDictionary ( ) ;
				characteristics [ "CA" ] = new global::Pdf.Internal.PdfString ( "l" ) ;
				GetDictionary ( ) [ "MK" ] = characteristics;
			}
		}
		/// <summary>
		///  Gets or sets the value of the field.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Setting a radio button to a value directly.</exception>
		/// <seealso cref="PdfComboBoxField"/>
		/// <seealso cref="PdfListBoxField"/>
		/// <seealso cref="PdfRadioButtonGroup" />
		public override string Value
		{
			get {
				return OnStateName;
			}
			// Only a button made in code may set a value, and the value must be non-empty; it
			// becomes the on-state name that the getter returns.
			set {
				if ( loadedFromDocument )
					throw new System . InvalidOperationException ( "The value of a PdfRadioButtonField can not be modified." ) ;
				if ( string . IsNullOrEmpty ( value ) )
					throw new System . ArgumentException ( "The field value can not be null or empty." ) ;
				SetOnStateName ( value ) ;
				IsDirty = true;
			}
		}
		/// <summary>
		/// Indicates whether this is the on state of the radio button.
		/// </summary>
		internal bool IsChecked
		{
			get {
				return IsOn ;
			}
			// Setting this writes IsOn directly and leaves Value untouched.
			set
			{
				IsOn = value;
			}
		}
	}
}
