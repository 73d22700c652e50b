/*
 * Exposes EditorStyle items as an IList backed by a ManagedStateList subclass, which creates the
 * items and sets or clears their Owner. The typed public methods cast to IList and call the
 * explicit implementations, which forward to the store. Items cannot be replaced through the
 * indexer; callers use RemoveAt followed by Insert. The collection's state part is the store's
 * part, obtained through IPartProvider.
 */
#region Using Directive

using System.Web.UI;
using System.Collections;
using System.ComponentModel;

#endregion

namespace VELTELIX.Web
{

  /// <summary>
  /// Represents a list of Editor styles.
  /// </summary>
  public class EditorStyleCollection : System.Collections.IEnumerable, System.Collections.IList,ICollection, App.Internal.IPartProvider

  {

   #region Members

	Editor editor;
    /// <summary>
    /// Gets the Editor control this collection belongs to.
    /// </summary>
    [
    Browsable( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Description( "Gets the Editor control this collection belongs to." )
    ]
    public Editor Editor
    {
      get
      {
        return editor;
      }
    }

	public EditorStyle this[ int index ]
	{
	  get
	  {
		// Reads through the IList indexer and casts the result, so an item that is not an
		// EditorStyle throws InvalidCastException.
		return (EditorStyle)( (IList)this )[ index ];
	  }
	}

	public System.Collections.IEnumerator GetEnumerator()
    {
      return store.GetEnumerator();
    }

    #region Abstract list implmentation

    public bool IsReadOnly {
      get { return false; }
    }

    int IList.Add( object value ) {
      // A value that is not an IPartProvider throws InvalidCastException. The returned index
      // assumes the item was appended: with 2 items before the call, Count2 is 3 afterwards and 2
      // is returned.
      store.Add3( (App.Internal.IPartProvider)value );
      return store.Count2 - 1;
    }
    public int Add(EditorStyle style) {
      return ((IList)this).Add( style );
    }
   int IList.IndexOf( object value ) {
      return store.IndexOfItem( value );
    }
    public int IndexOf(EditorStyle style) {
      return ((IList)this).IndexOf( style );
    }

    object IList.this[int index] {
      get { return store[ index ]; }
      // Replacing an item through the indexer is not supported.
      set { throw new System.NotSupportedException(); }
    }

    public void RemoveAt( int index ) {
      store.RemoveItemAt( index );
    }

    void IList.Insert( int index, object value ) {
      store.InsertItem( index, (App.Internal.IPartProvider)value );
    }
	public void Insert(int index, EditorStyle style) {
	  ((IList)this).Insert( index, style );
	}

	void IList.Remove( object value ) {
      store.RemoveItem( value );
    }
	public void Remove( EditorStyle style ) {
	  ((IList)this).Remove( style );
	}

    bool IList.Contains( object value ) {
      return store.IndexOfItem( value ) >= 0;
    }
    public bool Contains(EditorStyle style) {
      return ((IList)this).Contains( style );
    }
    public void Clear() {
      store.ClearItems();
    }

    public bool IsFixedSize {
      get { return false; }
    }

    public bool IsSynchronized {
      get { return false; }
    }

    public int Count {
      get { return store.Count2; }
    }

    public void CopyTo( System.Array array, int index ) {
      store.CopyItemsTo( array, index );
    }

    public object SyncRoot {
      get { return this; }
    }

    public void AddRange( ICollection c )
    {
	  // Each element is cast to EditorStyle, so any other type throws, and the items added before
	  // the failure stay in the store.
	  foreach( EditorStyle style in c )
      {
        store.Add3( style );
      }
    }

    class StyleCollectionStore : App.Internal.ManagedStateList
    {
      EditorStyleCollection owner;
      public StyleCollectionStore( EditorStyleCollection obj )
      {
        owner = obj;
      }
      /// <summary>
      /// The id argument is ignored; every call returns a new, unowned EditorStyle.
      /// </summary>
      protected override App.Internal.IPartProvider CreateItem( string id )
      {
        EditorStyle obj = new EditorStyle();
        return obj;
      }
      protected override void OnItemAdded( int index, App.Internal.IPartProvider value )
      {
        // The item's Owner is set after base processing. It is null when the collection was built
        // with the parameterless constructor.
        base.OnItemAdded( index, value );
        ((EditorStyle)value).Owner = owner.editor;
      }
      protected override void OnItemReplacing( int index, App.Internal.IPartProvider value )
      {
        ((EditorStyle)value).Owner = null;
        base.OnItemReplacing( index, value );
      }
    }

    #region Property holder

    App.Internal.ManagedStateList store;
    App.Internal.StateNode App.Internal.IPartProvider.GetPart()
    {
      return ((App.Internal.IPartProvider)store).GetPart();
    }

    #endregion

    #endregion

    #endregion

    #region Constructor

    /// <summary>
    /// Constructs an EditorStyleCollection object.
    /// </summary>
    public EditorStyleCollection()
    {
      store = new StyleCollectionStore( this );
    }

    internal EditorStyleCollection( Editor obj )
    {
      store = new StyleCollectionStore( this );
      // The store is created first, but a null editor still throws ArgumentException before it is
      // assigned.
      if( obj == null ) throw new System.ArgumentException();
      editor = obj;
    }

    #endregion

    #region Method
    #endregion
  }
}
