/*
 * Keeps an ordered list of RoleTemplate items and links each item back to the collection while it
 * is a member. Because of that link, setting an item's Template calls NotifyOwner, which calls
 * Apply on the IInitializable given to the internal constructor. The typed members Add2, Insert2,
 * Remove2, IndexOf2 and Contains2 forward to the explicit IList implementations, which set the
 * link on add and insert and clear it on remove. A collection built with the public constructor
 * has no owner, so these notifications do nothing.
 */
namespace App.Internal
{
  using System;
  using System.Collections;
  using System.ComponentModel;

  /// <summary>
  /// A collection of role templates.
  /// </summary>
  public class RoleTemplateCollection : IEnumerable, IList, ICollection
  {
    private IInitializable m_Owner ;
    private ArrayList m_Items = new ArrayList() ;

    public RoleTemplateCollection()
    {
    }

    /// <summary>
    /// Only this constructor wires change notifications, and it rejects a null owner with
    /// ArgumentException.
    /// </summary>
    internal RoleTemplateCollection( IInitializable owner )
    {
      if ( owner == null ) throw new ArgumentException() ;
      m_Owner = owner ;
    }

    public RoleTemplate this[int index]
    {
      get
      {
        return (RoleTemplate)( (IList)this )[index] ;
      }
    }

    /// <summary>
    /// Returns the template for the given role, or null if there is none.
    /// </summary>
    public RoleTemplate FindByRole( string role )
    {
      // Compares role names with string equality in list order, so when two items share a role the
      // earlier one is returned.
      foreach ( RoleTemplate template in m_Items )
      {
        if ( template.RoleName == role ) return template ;
      }
      return null ;
    }

    public RoleTemplate this[string forRole]
    {
      get
      {
        return FindByRole( forRole ) ;
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Description( "Gets the RoleBased control this collection belongs to." )]
    internal IInitializable Owner
    {
      get
      {
        return m_Owner ;
      }
    }

    public IEnumerator GetEnumerator()
    {
      return m_Items.GetEnumerator() ;
    }

    public bool IsReadOnly
    {
      get { return false ; }
    }

    /// <summary>
    /// The returned index is Count - 1 after appending. A value that is not a RoleTemplate fails
    /// the cast before anything is stored.
    /// </summary>
    int IList.Add( object value )
    {
      ( (RoleTemplate)value ).owner = this ;
      m_Items.Add( value ) ;
      return m_Items.Count - 1 ;
    }

    public int Add2( RoleTemplate template )
    {
      return ( (IList)this ).Add( template ) ;
    }

    int IList.IndexOf( object value )
    {
      return m_Items.IndexOf( value ) ;
    }

    public int IndexOf2( RoleTemplate template )
    {
      return ( (IList)this ).IndexOf( template ) ;
    }

    object IList.this[int index]
    {
      get
      {
        return m_Items[index] ;
      }
      set
      {
        // Replacing an item by index is refused, so items enter only through Add, Insert or
        // AddRange, and each of these sets the back-link.
        throw new NotSupportedException() ;
      }
    }

    public void RemoveAt( int index )
    {
      // The item is detached before removal, so later Template changes on it no longer reach
      // Apply.
      this[index].owner = null ;
      m_Items.RemoveAt( index ) ;
    }

    void IList.Insert( int index, object value )
    {
      ( (RoleTemplate)value ).owner = this ;
      m_Items.Insert( index, value ) ;
    }

    public void Insert2( int index, RoleTemplate template )
    {
      ( (IList)this ).Insert( index, template ) ;
    }

    void IList.Remove( object value )
    {
      ( (RoleTemplate)value ).owner = null ;
      m_Items.Remove( value ) ;
    }

    public void Remove2( RoleTemplate template )
    {
      ( (IList)this ).Remove( template ) ;
    }

    /// <summary>
    /// RoleTemplate does not override Equals, so membership is decided by reference.
    /// </summary>
    bool IList.Contains( object value )
    {
      return m_Items.IndexOf( value ) >= 0 ;
    }

    public bool Contains2( RoleTemplate template )
    {
      return ( (IList)this ).Contains( template ) ;
    }

    public void Clear()
    {
      // Every item is detached first so that none keeps notifying after the list is emptied.
      foreach ( RoleTemplate template in m_Items )
      {
        template.owner = null ;
      }
      m_Items.Clear() ;
    }

    public bool IsFixedSize
    {
      get { return false ; }
    }

    public bool IsSynchronized
    {
      get { return false ; }
    }

    public int Count
    {
      get { return m_Items.Count ; }
    }

    public void CopyTo( Array array, int index )
    {
      m_Items.CopyTo( array, index ) ;
    }

    public object SyncRoot
    {
      get { return this ; }
    }

    /// <summary>
    /// Adds all templates in the given collection.
    /// </summary>
    public void AddRange( ICollection templates )
    {
      // Applies the same back-linking as IList.Add, one item at a time. An element that is not a
      // RoleTemplate throws partway through, and the items before it stay added.
      foreach ( RoleTemplate template in templates )
      {
        template.owner = this ;
        m_Items.Add( template ) ;
      }
    }

    internal void NotifyOwner()
    {
      if ( m_Owner != null ) m_Owner.Apply() ;
    }
  }
}
