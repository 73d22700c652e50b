using System;
using System.Collections;
using System.ComponentModel;
using App.Internal;

namespace VELTELIX.Web {
    /// <summary>
    /// Represents a collection of DialogContent objects.
    /// </summary>
    public class EditorDialogContentCollection : IEnumerable , IList , ICollection {
        private Editor _ownerEditor;
        private ArrayList _items = new ArrayList();

        /// <summary>
        /// Initializes a new instance of EditorDialogContentCollection class.
        /// </summary>
        public EditorDialogContentCollection() {
        }

        /// <summary>
        /// Initializes a new instance of EditorDialogContentCollection class.
        /// </summary>
        internal EditorDialogContentCollection( Editor parentEditor ) {
            if( parentEditor == null )
                throw new ArgumentException();
            _ownerEditor = parentEditor;
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        public EditorDialogContent this[ int index ] {
            get {
                return ( EditorDialogContent )( ( IList )this )[ index ];
            }
        }

        /// <summary>
        /// Gets the item with the given command name.
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public EditorDialogContent Find( string commandName ) {
            foreach( EditorDialogContent i in _items )
                if( i.CommandName == commandName )
                    return i;
            return null;
        }

        /// <summary>
        /// Gets the item with the given command name
        /// </summary>
        public EditorDialogContent this[ string commandName ] {
            get {
                return Find( commandName );
            }
        }

        /// <summary>
        /// Gets the Editor control this EditorDialogContentCollection object belongs to.
        /// </summary>
        [
            Browsable( false ) ,
            DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ,
            Description( "Gets the Editor control this collection belongs to." )
        ]
        public Editor Editor {
            get {
                return _ownerEditor;
            }
        }

        /// <summary>
        /// Gets an IEnumerator object that can enumerate all items in the collection.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator() {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Gets whether the collection is read-only.
        /// </summary>
        public bool IsReadOnly {
            get {
                return false;
            }
        }

        int IList.Add( object value ) {
            ( ( EditorDialogContent )value ).ownerCollection = this;
            _items.Add( value );
            return _items.Count - 1;
        }

        /// <summary>
        /// Adds an DialogContent object to this collection.
        /// </summary>
        public int Add( EditorDialogContent content ) {
            return ( ( IList )this ).Add( ( object )content );
        }

        int IList.IndexOf( object value ) {
            return _items.IndexOf( value );
        }

        /// <summary>
        /// Gets the index of the specified DialogContent object in the collection.
        /// </summary>
        public int IndexOf( EditorDialogContent content ) {
            return ( ( IList )this ).IndexOf( content );
        }

        object IList.this[ int index ] {
            get {
                return _items[ index ];
            }
            set {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Removes the DialogContent object at the specified index from the collection.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt( int index ) {
            this[ index ].ownerCollection = null;
            _items.RemoveAt( index );
        }

        void IList.Insert( int index , object value ) {
            ( ( EditorDialogContent )value ).ownerCollection = this;
            _items.Insert( index , value );
        }

        /// <summary>
        /// Inserts an DialogContent object at the specified index.
        /// </summary>
        public void Insert( int index , EditorDialogContent content ) {
            ( ( IList )this ).Insert( index , content );
        }

        void IList.Remove( object value ) {
            ( ( EditorDialogContent )value ).ownerCollection = null;
            _items.Remove( value );
        }

        /// <summary>
        /// Removes a DialogContent object from the collection.
        /// </summary>
        public void Remove( EditorDialogContent content ) {
            ( ( IList )this ).Remove( content );
        }
        bool IList.Contains( object value ) {
            return _items.IndexOf( value ) >= 0;
        }

        /// <summary>
        /// Gets whether this collection contains the given DialogContent object.
        /// </summary>
        public bool Contains( EditorDialogContent content ) {
            return ( ( IList )this ).Contains( content );
        }

        /// <summary>
        /// Removes all items in the collection.
        /// </summary>
        public void Clear() {
            foreach( EditorDialogContent i in _items ) {
                i.ownerCollection = null;
            }
            _items.Clear();
        }

        /// <summary>
        /// Gets whether the collection has a fixed size.
        /// </summary>
        public bool IsFixedSize {
            get {
                return false;
            }
        }

        /// <summary>
        /// Gets whether access to the collection is synchronized.
        /// </summary>
        public bool IsSynchronized {
            get {
                return false;
            }
        }

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        public int Count {
            get {
                return _items.Count;
            }
        }

        /// <summary>
        /// Copies the collection starting at the given index to the specified array.
        /// </summary>
        public void CopyTo( Array array , int index ) {
            _items.CopyTo( array , index );
        }

         /// <summary>
        /// Gets the root object used for synchronized access to this collection.
        /// </summary>
        public object SyncRoot {
            get {
                return this;
            }
        }

        /// <summary>
        /// Adds a collection of DialogContent objects to the end of the collection.
        /// </summary>
        public void AddRange( ICollection c ) {
            foreach( EditorDialogContent i in c ) {
                i.ownerCollection = this;
                _items.Add( i );
            }
        }

        internal void NotifyDialogsChanged() {
            if( _ownerEditor != null )
                _ownerEditor.ResetChildControls();
        }

        internal void RefreshDialogs() {
            if( _ownerEditor != null ) {
                _ownerEditor.EnsureChildControlsCreated();
            }
        }
    }
}
