namespace VELTELIX.Web
{
  using System;
  using System.ComponentModel;
  using App.Internal ;
  using System.ComponentModel.Design.Serialization ;

  /// <summary>
  /// Contains properties that represent the paddings for a web control.
  /// </summary>
  [TypeConverter( typeof( BorderImagesConverter ) )]
  public class ElementPaddings : IPartProvider
  {
    #region Constructors
    private IIndexedStore m_Impl ;

    internal ElementPaddings(IIndexedStore impl)
    {
      m_Impl = impl ;
    }
    #endregion

    /// <summary>
    /// Returns a string that represents the element properties such as "5, 5, 5, 5".
    /// </summary>
    public override string ToString()
    {
      string f = String.Format("{0}, {1}, {2}, {3}",
                              FormatValue(ResultKind.Kind0),
                              FormatValue(ResultKind.Kind1),
                              FormatValue(ResultKind.Kind2),
                              FormatValue(ResultKind.Kind3));
      if (f == ", , , ")
        f = String.Empty;
        
      return f;
    }

    private string FormatValue(ResultKind part)
    {
      int i = m_Impl.FindIndex(part);
      return (i == Int32.MinValue) ? string.Empty : i.ToString();
    }
      
    /// <summary>
    /// Copy all properties from another instance.
    /// </summary>
    internal void CopyFrom( ElementPaddings rhs )
    {
      Left = rhs.Left;
      Right = rhs.Right;
      Top = rhs.Top;
      Bottom = rhs.Bottom;
    }

    internal void FillMissingFrom(ElementPaddings rhs)
    {
      if (Left == Int32.MinValue)   Left = rhs.Left;
      if (Right == Int32.MinValue) Right = rhs.Right;
      if (Top == Int32.MinValue)     Top = rhs.Top;
      if (Bottom == Int32.MinValue)   Bottom = rhs.Bottom;
    }

    internal IIndexedStore PropertyStore
    {
      get
      {
        return m_Impl ;
      }
    }

    /// <summary>
    /// True if none of the 4 paddings is set.
    /// </summary>
    [Browsable( false )]    
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
    public bool IsEmpty
    {
      get
      {
        return ( Left == Int32.MinValue && Top == Int32.MinValue &&
          Right == Int32.MinValue && Bottom == Int32.MinValue ) ;
      }
    }

    /// <summary>
    /// Gets or sets all four padding values.
    /// </summary>
    [RefreshProperties( RefreshProperties.Repaint )]
    [NotifyParentProperty( true )]
    [DefaultValue( Int32.MinValue )]
    [Description( "Gets or sets all four padding values.")]
    [TypeConverter(typeof(PixelValueConverter))]
    public int All
    {
      get
      {
        if ( Left == Right && Left == Top && Left == Bottom ) return Left ;
        return Int32.MinValue ;
      }
      set
      {
        if ( value != Int32.MinValue ) Left = Top = Right = Bottom = value ;
      }
    }

    /// <summary>
    /// Gets or sets the padding (in pixels) to the bottom.
    /// </summary>
    [Description( "Gets or sets the padding (in pixels) to the bottom.")]
    [RefreshProperties( RefreshProperties.Repaint )]
    [NotifyParentProperty( true )]
    [DefaultValue( Int32.MinValue )]
    [TypeConverter(typeof(PixelValueConverter))]
    public int Bottom
    {
      get
      {
        return m_Impl.FindIndex(ResultKind.Kind3);
      }
      set
      {
        m_Impl.SetIndex(ResultKind.Kind3, value);
      }
    }

    /// <summary>
    /// Gets or sets the padding (in pixels) to the left.
    /// </summary>
    [Description( "Gets or sets the padding (in pixels) to the left.")]
    [RefreshProperties( RefreshProperties.Repaint )]
    [NotifyParentProperty( true )]
    [DefaultValue( Int32.MinValue )]
    [TypeConverter(typeof(PixelValueConverter))]
    public int Left
    {
      get
      {
        return m_Impl.FindIndex(ResultKind.Kind0);
      }
      set
      {
        m_Impl.SetIndex(ResultKind.Kind0, value);
      }
    }

    /// <summary>
    /// Gets or sets the padding (in pixels) to the right.
    /// </summary>
    [Description( "Gets or sets the padding (in pixels) to the right.")]
    [RefreshProperties( RefreshProperties.Repaint )]
    [NotifyParentProperty( true )]
    [DefaultValue( Int32.MinValue )]
    [TypeConverter(typeof(PixelValueConverter))]
    public int Right
    {
      get
      {
        return m_Impl.FindIndex(ResultKind.Kind2);
      }
      set
      {
        m_Impl.SetIndex(ResultKind.Kind2, value);
      }
    }

    /// <summary>
    /// Gets or sets the padding (in pixels) to the top.
    /// </summary>
    [Description( "Gets or sets the padding (in pixels) to the top.")]
    [RefreshProperties( RefreshProperties.Repaint )]
    [NotifyParentProperty( true )]
    [DefaultValue( Int32.MinValue )]
    [TypeConverter(typeof(PixelValueConverter))]
    public int Top
    {
      get
      {
        return m_Impl.FindIndex(ResultKind.Kind1);
      }
      set
      {
        m_Impl.SetIndex(ResultKind.Kind1, value);
      }
    }

    StateNode IPartProvider.GetPart()
    {
      if(m_Impl != null)
        return m_Impl.GetPart();
      else
        return null;
    }
  }
}
