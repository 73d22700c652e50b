/*
 * Lets a property grid or other component-model consumer expand a collection and show each element
 * as its own read-only property. The ExpandableObjectConverter attribute makes the collection
 * expandable, and the type-level queries pass the instance to TypeDescriptor with noCustomTypeDesc
 * set to true, so they return default metadata without calling back into this implementation.
 * GetProperties builds one SubPathDescriptor per current index on each call, so the list tracks
 * Count at that moment.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Pdf.Internal
{
	[TypeConverter ( typeof ( ExpandableObjectConverter ) )]
	public class ExpandableCollection<T>:System.Collections.ObjectModel.Collection<T> ,System.ComponentModel.ICustomTypeDescriptor
	{
		AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes ( )
		{
			return System.ComponentModel.TypeDescriptor . GetAttributes ( this , true );
		}
		string System.ComponentModel.ICustomTypeDescriptor.GetClassName ( )
		{
			return TypeDescriptor . GetClassName ( this , true );
		}
		string System.ComponentModel.ICustomTypeDescriptor.GetComponentName ()
		{
			return TypeDescriptor . GetComponentName ( this , true );
		}
		TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter ( )
		{
			return TypeDescriptor . GetConverter ( this , true );
		}
		EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent ( )
		{
			return TypeDescriptor . GetDefaultEvent ( this , true );
		}
		PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty ( )
		{
			return TypeDescriptor . GetDefaultProperty ( this , true );
		}
		object System.ComponentModel.ICustomTypeDescriptor.GetEditor ( Type editorBaseType )
		{
			return TypeDescriptor . GetEditor ( this , editorBaseType , true );
		}
		EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor . GetEvents ( Attribute [ ] attributes )
		{
			return TypeDescriptor . GetEvents ( this , attributes , true );
		}
		EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor . GetEvents ( )
		{
			return TypeDescriptor . GetEvents ( this , true );
		}
		PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor . GetProperties ( Attribute [ ] attributes )
		{
			// The attribute filter is ignored; this overload returns the same unfiltered list as
			// the parameterless one.
			return ( ( System . ComponentModel . ICustomTypeDescriptor ) this ) . GetProperties ( );
		}
		PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor . GetProperties ( )
		{
			PropertyDescriptorCollection o = new PropertyDescriptorCollection ( null ) ;
			for ( int i = 0 ; i < this . Count ; i++ )
			{
				// The descriptor stores the index, not the element, so the value is fetched only
				// when it is read.
				SubPathDescriptor<T> p = new SubPathDescriptor<T> ( this , i ) ;
				o . Add (p);
			}
			return o;
		}
		object System.ComponentModel.ICustomTypeDescriptor . GetPropertyOwner ( PropertyDescriptor pd )
		{
			return this;
		}
		public class SubPathDescriptor<TItem>:System.ComponentModel.PropertyDescriptor
		{
			private ExpandableCollection<TItem> collection;
			private int index;
			/// <summary>
			/// The name comes from the position, so position 2 gives "#2"; passing null attributes
			/// leaves the descriptor with no category or browsable attributes.
			/// </summary>
			public SubPathDescriptor ( ExpandableCollection<TItem> owner , int position ) : base ( "#" + position . ToString ( ) , null )
			{
				collection = owner;
				index = position;
			}
			public override AttributeCollection Attributes
			{
				get
				{
					return new AttributeCollection ( null );
				}
			}
			public override bool CanResetValue ( object component )
			{
				return true;
			}
			public override Type ComponentType
			{
				get
				{
					return collection . GetType ( );
				}
			}
			/// <summary>
			/// Every element shows the same display name, so Name is what tells the properties
			/// apart.
			/// </summary>
			public override string DisplayName
			{
				get
				{
					return "Sub Path";
				}
			}
			public override string Description
			{
				get
				{
					return "Sub Path";
				}
			}
			/// <summary>
			/// The component argument is ignored; the item is read from the stored collection at
			/// the stored index, so it reflects the current contents.
			/// </summary>
			public override object GetValue ( object component )
			{
				return collection [ index ];
			}
			public override bool IsReadOnly
			{
				// Editing is off, which matches SetValue and ResetValue doing nothing.
				get
				{
					return true;
				}
			}
			public override string Name
			{
				get
				{
					return "#" + index . ToString ( );
				}
			}
			public override Type PropertyType
			{
				get
				{
					return typeof ( TItem );
				}
			}
			public override void ResetValue ( object component )
			{
			}
			public override bool ShouldSerializeValue( object component )
			{
				return true;
			}
			public override void SetValue ( object component , object value )
			{
			}
		}
	}
}
