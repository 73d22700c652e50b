using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections;

namespace VELTELIX.Web {
    /// <summary>
    /// Represents a collection of DialogTemplate objects.
    /// </summary>
     public class EditorDialogTemplateCollection : IEnumerable , IList , ICollection {
        private Editor _ownerEditor;
        private ArrayList _items = new ArrayList();

        /// <summary>
        /// Initializes a new instance of EditorDialogTemplateCollection class.
        /// </summary>
        public EditorDialogTemplateCollection() {
        }

        /// <summary>
        /// Initializes a new instance of EditorDialogTemplateCollection class.
        /// </summary>
        internal EditorDialogTemplateCollection( Editor parentEditor ) {
            if( parentEditor == null )
                throw new ArgumentException();
            _ownerEditor = parentEditor;
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        public EditorDialogTemplate this[ int index ] {
            get {
                return ( EditorDialogTemplate )( ( IList )this )[ index ];
            }
        }

        /// <summary>
        /// Gets the item with the given name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public EditorDialogTemplate Find( string name ) {
            foreach( EditorDialogTemplate i in _items )
                if( i.Name == name )
                    return i;
            return null;
        }

        /// <summary>
        /// Gets the item with the given name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public EditorDialogTemplate this[ string name ] {
            get {
                return Find( name );
            }
        }
 
        /// <summary>
        /// Gets the Editor control this DialogTemplateCollection object belongs to.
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
            ( ( EditorDialogTemplate )value ).Owner = this;
            _items.Add( value );
            return _items.Count - 1;
        }

        /// <summary>
        /// Adds an DialogTemplate object to this collection.
        /// </summary>
        public int Add( EditorDialogTemplate template ) {
            return ( ( IList )this ).Add( ( object )template );
        }

        int IList.IndexOf( object value ) {
            return _items.IndexOf( value );
        }

        /// <summary>
        /// Gets the index of the specified DialogTemplate object in the collection.
        /// </summary>
        public int IndexOf( EditorDialogTemplate template ) {
            return ( ( IList )this ).IndexOf( template );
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
        /// Removes the DialogTemplate object at the specified index from the collection.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt( int index ) {
            this[ index ].Owner = null;
            _items.RemoveAt( index );
        }

        void IList.Insert( int index , object value ) {
            ( ( EditorDialogTemplate )value ).Owner = this;
            _items.Insert( index , value );
        }

        /// <summary>
        /// Inserts an DialogTemplate object at the specified index.
        /// </summary>
        public void Insert( int index , EditorDialogTemplate template ) {
            ( ( IList )this ).Insert( index , template );
        }

        void IList.Remove( object value ) {
            ( ( EditorDialogTemplate )value ).Owner = null;
            _items.Remove( value );
        }

        /// <summary>
        /// Removes a DialogTemplate object from the collection.
        /// </summary>
        public void Remove( EditorDialogTemplate template ) {
            ( ( IList )this ).Remove( template );
        }
        bool IList.Contains( object value ) {
            return _items.IndexOf( value ) >= 0;
        }

        /// <summary>
        /// Gets whether this collection contains the given DialogTemplate object.
        /// </summary>
        public bool Contains( EditorDialogTemplate template ) {
            return ( ( IList )this ).Contains( template );
        }

        /// <summary>
        /// Removes all items in the collection.
        /// </summary>
        public void Clear() {
            foreach( EditorDialogTemplate i in _items ) {
                i.Owner = null;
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
        /// Adds a collection of DialogTemplate objects to the end of the collection.
        /// </summary>
        public void AddRange( ICollection c ) {
            foreach( EditorDialogTemplate i in c ) {
                i.Owner = this;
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
