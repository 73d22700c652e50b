/*
 * Stores a three-state boolean as one int: 0 for unset, 1 for true and 2 for false, so a
 * default-initialized struct equals Null. The same encoding is used by Intersect and WriteBits,
 * which read and write the state as a pair of bits inside a larger flag word chosen by a mask.
 * Parse and ToString convert between the states and the names "Null", "True" and "False". A
 * TypeConverter and a drop-down editor offer those three names when the property is edited.
 */
namespace VELTELIX.Web
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using App.Internal ;

  /// <summary>
  /// Represents a boolean value that can also be left unset.
  /// </summary>
  [TypeConverter( typeof( NullableBool.NullableBoolConverter ) )]
  public struct NullableBool
  {
    private int m_Value ;

    private const int NullValue = 0 ;
    private const int TrueValue = 1 ;
    private const int FalseValue = 2 ;

    private NullableBool( int value )
    {
      m_Value = value ;
    }

    internal int StateBits
    {
      get
      {
        return m_Value ;
      }
    }

    /// <summary>
    /// Returns the hash code of this value.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override int GetHashCode()
    {
      // The hash is the raw state (0, 1 or 2), which stays consistent with Equals comparing that
      // same field.
      return m_Value ;
    }

    /// <summary>
    /// Returns whether the given object holds the same value.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override bool Equals( object obj )
    {
      // Only a boxed NullableBool with the same state is equal; a boxed bool is a different type
      // and returns false.
      if ( obj == null ) return false ;
      if ( !( obj is NullableBool ) ) return false ;
      return m_Value == ( (NullableBool)obj ).m_Value ;
    }

    /// <summary>
    /// Returns "True", "False" or "Null".
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override string ToString()
    {
      // Any state other than 1 or 2 is printed as "Null".
      switch ( m_Value )
      {
        case TrueValue:
          return "True" ;
        case FalseValue:
          return "False" ;
        default:
          return "Null" ;
      }
    }

    /// <summary>
    /// Converts the string "Null", "True" or "False" (in any case) to a NullableBool.
    /// </summary>
    public static NullableBool Parse( string value )
    {
      // A null string throws from ToLower, and any text other than the three names throws
      // ArgumentException.
      string s = value.ToLower() ;
      if ( s == "null" ) return Null ;
      if ( s == "true" ) return True ;
      if ( s == "false" ) return False ;
      throw new ArgumentException() ;
    }

    public static bool operator true( NullableBool value )
    {
      // Null makes neither operator return true, so "if (x)" takes the else branch for both False
      // and Null.
      return value.m_Value == TrueValue ;
    }

    public static bool operator false( NullableBool value )
    {
      return value.m_Value == FalseValue ;
    }

    public static bool operator ==( NullableBool left, NullableBool right )
    {
      return left.m_Value == right.m_Value ;
    }

    public static bool operator !=( NullableBool left, NullableBool right )
    {
      return left.m_Value != right.m_Value ;
    }

    public static explicit operator int( NullableBool v )
    {
      return v.m_Value ;
    }

    public static explicit operator NullableBool( int i )
    {
      // Integers other than 1 and 2 map to Null instead of throwing; for example, 3 (both bits
      // set) becomes Null.
      switch ( i )
      {
        case TrueValue:
          return True ;
        case FalseValue:
          return False ;
        default:
          return Null ;
      }
    }

    public static implicit operator NullableBool( bool b )
    {
      if ( b ) return True ;
      return False ;
    }

    internal static NullableBool Intersect( int bits, int mask )
    {
      bits &= mask ;
      // low is the lower bit of the pair picked by mask, and high is the bit above it. For
      // example, with mask 12, (~12 << 1) & 12 gives 4, so high is 8. Then bits 8 yields 0 + 2,
      // which is False, and bits 12 yields 3, which becomes Null. When mask is odd, low is always
      // 1.
      int low = ( mask % 2 != 0 ) ? 1 : ( ~mask << 1 ) & mask ;
      int high = low << 1 ;
      low = ( bits & low ) != 0 ? 1 : 0 ;
      high = ( bits & high ) != 0 ? 2 : 0 ;
      return (NullableBool)( low + high ) ;
    }

    internal static void WriteBits( ref int bits, int mask, NullableBool value )
    {
      int low = ( mask % 2 != 0 ) ? 1 : ( ~mask << 1 ) & mask ;
      int high = low << 1 ;
      // Clears both bits of the pair, then sets low for True and high for False, while Null leaves
      // both clear. For example, with mask 12, bits 9 and value True, 9 & ~12 gives 1, and 1 | 4
      // gives 5.
      bits = bits & ~( high + low ) ;
      if ( ( value.m_Value & 1 ) == 0 ) low = 0 ;
      if ( ( value.m_Value & 2 ) == 0 ) high = 0 ;
      bits = bits | ( high + low ) ;
    }

    /// <summary>
    /// The value is not set.
    /// </summary>
    public static readonly NullableBool Null = new NullableBool( NullValue ) ;

    /// <summary>
    /// The value is true.
    /// </summary>
    public static readonly NullableBool True = new NullableBool( TrueValue ) ;

    /// <summary>
    /// The value is false.
    /// </summary>
    public static readonly NullableBool False = new NullableBool( FalseValue ) ;

    internal class NullableBoolConverter : TypeConverter
    {
      public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
      {
        if ( sourceType == typeof( string ) ) return true ;
        return base.CanConvertFrom( context, sourceType ) ;
      }

      public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
      {
        // Inputs that are not strings return null instead of being passed to the base converter.
        if ( value is string ) return NullableBool.Parse( (string)value ) ;
        return null ;
      }

      public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
      {
        return true ;
      }

      public override TypeConverter.StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
      {
        // Offers the three values in the order Null, True, False, which matches the drop-down list
        // below.
        return new TypeConverter.StandardValuesCollection( new NullableBool[]{ NullableBool.Null, NullableBool.True, NullableBool.False } ) ;
      }
    }

    internal class NullableBoolItemList : DropDownListEditor
    {
      protected override void PopulateItems( TypeEditContext context, ArrayList items )
      {
        items.Add( new DropDownListEditor.ListItem( "Null", NullableBool.Null ) ) ;
        items.Add( new DropDownListEditor.ListItem( "True", NullableBool.True ) ) ;
        items.Add( new DropDownListEditor.ListItem( "False", NullableBool.False ) ) ;
      }
    }
  }
}
