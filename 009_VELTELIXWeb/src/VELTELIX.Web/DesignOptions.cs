namespace VELTELIX.Web
{
  using System;
  using System.ComponentModel;
  using System.Drawing ;
  using App.Internal;

  /// <summary>
  /// Contains options associated with a skin matching rule. 
  /// </summary>
  [TypeConverter( typeof( BorderImagesConverter ) )]
  public class DesignOptions : IValueHolder
  {
    /// <summary>
    /// Copy all properties from another instance. 
    /// </summary>
    internal void CopyFrom( DesignOptions rhs, bool overwrite )
    {
      if ( overwrite ) this.m_ApplicationRoot = rhs.m_ApplicationRoot ;
      if(overwrite || m_BackColor == Color.Empty)
        this.m_BackColor = rhs.m_BackColor;
      if ( overwrite || m_Left == Int32.MinValue ) this.m_Left = rhs.m_Left ;
      if ( overwrite || m_Top == Int32.MinValue ) this.m_Top = rhs.m_Top ;
      if ( overwrite || m_HTML == null ) this.m_HTML = rhs.m_HTML ;
    }
    #region Serializable properties

    private string m_ApplicationRoot ;

    /// <summary>
    /// Specifies the web application root which is the base directory to the resource files used by the menu.
    /// This property is only used by Menu Builder. 
    /// </summary>
    [Description( "Specifies the web application root which is the base directory to the resource files used by the menu. This property is only used by Menu Builder.")]
    [DefaultValue(null)]
    [NotifyParentProperty( true ) ]
    public string ApplicationRoot 
    {
      get{ return m_ApplicationRoot ;}
      set
      {
        m_ApplicationRoot = value ;
        if ( m_ApplicationRoot == string.Empty ) m_ApplicationRoot = null ;
      }
    }

    private Color m_BackColor ;

    /// <summary>
    /// Specifies the background color for the preview window. 
    /// </summary>
    [Description( "Specifies the background color for the preview window. ")]
    [DefaultValue(typeof(Color),"")]
    [NotifyParentProperty( true )]
    public Color BackColor 
    {
      get
      {
        return m_BackColor ;
      }
      set
      {
        m_BackColor = value ;
      }
    }

    private int m_Left = Int32.MinValue ;

    /// <summary>
    /// Gets or sets the x-coordinate of a control's left edge in pixels in the preview panel.
    /// </summary>
    [DefaultValue(Int32.MinValue )]
    [Description( "Gets or sets the x-coordinate of a control's left edge in pixels in the preview panel.")]
    [TypeConverter(typeof(PixelValueConverter))]
    [NotifyParentProperty( true )]
    public int Left 
    {
      get{ return m_Left ; }
      set{ m_Left = value ; }
    }

    private int m_Top = Int32.MinValue ;
    /// <summary>
    /// Gets or sets the y-coordinate of a control's top edge in pixels in the preview panel.
    /// </summary>
    [DefaultValue(Int32.MinValue )]
    [Description( "Gets or sets the y-coordinate of a control's top edge in pixels in the preview panel.")]
    [TypeConverter(typeof(PixelValueConverter))]
    [NotifyParentProperty( true )]
    public int Top
    {
      get{ return m_Top ; }
      set{ m_Top = value ; }
    }

    private string m_HTML ;
    /// <summary>
    /// Gets or sets the HTML code to host the control in the preview panel.
    /// </summary>
    [DefaultValue(null )]
    [Browsable( false ) ]
    [EditorBrowsable( EditorBrowsableState.Never ) ]
    [Description( "Gets or sets the HTML code to host the control in the preview panel.")]
    [Editor(typeof(App.Internal.TextDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]    
    [NotifyParentProperty( true )]
    [RefreshProperties (RefreshProperties.Repaint)]
    public string HTML
    {
      get{ return m_HTML ; }
      set{ m_HTML = value ; }
    }

    private string m_Description ;
    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>The description.</value>
    [Browsable( false ) ]
    [DefaultValue(null)]
    [EditorBrowsable( EditorBrowsableState.Never ) ]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
    [NotifyParentProperty( true )]
    public string Description
    {
      get{ return m_Description ; }
      set{ m_Description = value ; }
    }

    private object m_Clone ;
    object IValueHolder.Value
    {
      get
      {
        return m_Clone ;
      }
      set
      {
        m_Clone = value ;  
      }
    }

  #endregion
  }
}
