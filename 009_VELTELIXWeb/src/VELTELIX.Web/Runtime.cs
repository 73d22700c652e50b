using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI ;
using Debug = System.Diagnostics.Debug ;
using App.Internal ;
using System.ComponentModel ;

namespace VELTELIX.Web
{
  /// <summary>
  /// Represents runtime support of the entire product. 
  /// </summary>
  public class Runtime : IHttpModule, IHttpHandler, IHttpAsyncHandler
  {
    #region Debug support

    static int s_DebugLevel = -1 ;
    /// <summary>
    /// Gets or sets the debug level. Debug messages are not recorded when this value is 0.
    /// </summary>
    public static int DebugLevel
    {
      get
      {
        return s_DebugLevel ;
      }
      set
      {
        s_DebugLevel = value ;
      }
    }

    class DebugMessage
    {
      DateTime m_Timestamp ;
      string m_Text ;
      public DebugMessage( string arg )
      {
        m_Timestamp = DateTime.Now ;
        m_Text = arg ;
      }
      public DateTime Timestamp
      {
        get
        {
          return m_Timestamp ;
        }
      }
      public string Text
      {
        get
        {
          return m_Text ;
        }
      }
    }
    static DebugMessage[] s_TraceMessages = new DebugMessage[1000] ;
    static int s_DebugMessageCount = 0 ;

    /// <summary>
    /// Writes a debug message
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="args">The args.</param>
    [EditorBrowsable( EditorBrowsableState.Never)]
    public static void Trace( string format, object[] args )
    {
      string message = TraceFormatter.Format( format, args ) ;
      Trace( message ) ;
    }

    /// <summary>
    /// Writes a debug message
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="arg0">The first argument to be replaced.</param>
    [EditorBrowsable( EditorBrowsableState.Never)]
    public static void Trace( string format, object arg0)
    {
      Trace( format, new object[]{ arg0} ) ;
    }

    /// <summary>
    /// Writes a debug message
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="arg0">The first argument to be replaced.</param>
    /// <param name="arg1">The second argument to be replaced.</param>
    [EditorBrowsable( EditorBrowsableState.Never)]
    public static void Trace( string format, object arg0, object arg1)
    {
      Trace( format, new object[]{ arg0,arg1  } ) ;
    }

    /// <summary>
    /// Writes a debug message.
    /// </summary>
    /// <param name="message">The message.</param>
    [EditorBrowsable( EditorBrowsableState.Never)]
    public static void Trace( string message )
    {
      if ( s_DebugLevel == 0 ) return ;

      DebugMessage tm = new DebugMessage(message) ;

      lock( s_TraceMessages )
      {
        int index = s_DebugMessageCount % s_TraceMessages.Length ;
        s_TraceMessages[index] = tm ;
        s_DebugMessageCount++ ;
        while ( s_DebugMessageCount >= s_TraceMessages.Length * 2 ) s_DebugMessageCount -= s_TraceMessages.Length ;
      }
    }

    /// <summary>
    /// Dumps all debug outputs which are user-specified through calls to the Trace method. 
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never)]
    public static string DumpDebugOutput()
    {
      DebugMessage[] messages = new DebugMessage[s_TraceMessages.Length] ;
      int nMsgCount = 0 ;
      lock( s_TraceMessages )
      {
        int offset = 0 ;
        
        if ( s_DebugMessageCount > s_TraceMessages.Length )
          offset = s_DebugMessageCount % s_TraceMessages.Length ;

        int until = offset+s_TraceMessages.Length ;

        for( int i  = offset ; i < until ; i ++ )
        {
          int index = i % s_TraceMessages.Length ;
          DebugMessage tm = s_TraceMessages[index] ;
          if ( tm != null )
          {
            nMsgCount  ++ ;
            messages[(i-offset)] = tm ;
          }
        }
      }
      if ( nMsgCount == 0 ) return "No debug messages." ;

      string appID = GetAppID() ;
      
      System.Text.StringBuilder sb = new System.Text.StringBuilder() ;
      sb.Append( "<table style=\"font-size: 11px; font-family: Verdana; border-collapse: collapse\" border=1 cellspacing=2>\r\n" );
      sb.Append( "<tr><td>App ID</td><td>Time</td><td>Message</td></tr>\r\n" );
      foreach ( DebugMessage tm in messages )
      {
        if ( tm != null )
        {
          sb.Append( "<tr><td>\r\n" ) ;
          sb.Append( appID ) ;
          sb.Append( "\r\n</td><td>\r\n" ) ;
          sb.Append( String.Format( "{0:MM/dd/yyyy HH:mm:ss:fff}", tm.Timestamp ) ) ;
          sb.Append( "\r\n</td><td>\r\n" ) ;
          sb.Append( System.Web.HttpUtility.HtmlEncode( tm.Text ) ) ;
          sb.Append( "\r\n</td></tr>\r\n" ) ;
        }
      }
      sb.Append( "</table>" ) ;
      return sb.ToString() ;
    }

    /// <summary>
    /// Gets the ID of the current application domain, or "-" if it cannot be retrieved.
    /// </summary>
    private static string GetAppID()
    {
      try
      {
        return System.Web.HttpRuntime.AppDomainId ;
      }
      catch
      {
      }
      return "-" ;
    }

    #endregion

    void IHttpModule.Init(HttpApplication application)
    {
      DesignerServices.Engine.ProcessInitHttpModuleEvent( true, application ) ;
    }

    void IHttpModule.Dispose()
    {
    }

    /// <summary>
    /// Returns whether the program is in the EO_Control_Include.aspx mode.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never)]
    public static bool IncludeMode
    {
      get
      {
        if ( System.Web.HttpContext.Current == null ) return false ;
        if ( System.Web.HttpContext.Current.Request == null ) return false ;
        string s = System.Web.HttpContext.Current.Request.RawUrl.ToLower() ;
        return s.IndexOf("eo_control_include.aspx") >= 0 ;
      }
    }

    /// <summary>
    /// Sets the development and production licenses. 
    /// </summary>
    /// <param name="license">The license.</param>
    public static void AddLicense( string license )
    {
      DesignerServices.Engine.AddLicense( license ) ;
    }

    /// <summary>
    /// Adds licenses through the given service provider.
    /// </summary>
    /// <param name="provider">The service provider.</param>
    [EditorBrowsable( EditorBrowsableState.Never)]
    public static void AddLicenseService( IServiceProvider provider )
    {
      DesignerServices.Engine.AddLicense( provider ) ;
    }

    [System.ComponentModel.Description( "internal") ]
    static object IExt( string format, params object[] parameters )
    {
      return DesignerServices.Engine.LoadAndInvoke( format, parameters ) ;
    }

    /// <summary>
    /// Resets the state of the control under current context. 
    /// </summary>
    /// <param name="ctrl"></param>
    public static void ResetState( Control ctrl )
    {
      DesignerServices.Engine.ResetState( ctrl );
    }

    private static string m_CultureJSFile ;

    /// <summary>
    /// Gets or sets the JS file to be used for locales.
    /// </summary>
    [Browsable( false ) ]
    public static string CultureJSFile
    {
      get{ return m_CultureJSFile ; }
      set{ m_CultureJSFile = value ; }
    }

    # region IHttpHandler Members
    void IHttpHandler.ProcessRequest(HttpContext context)
    {
      DesignerServices.Engine.HandleStaticResourceRequest( context ) ;
    }

    bool IHttpHandler.IsReusable
    {
      get { return true; }
    }
    #endregion

    # region IHttpAsyncHandler Members
    IAsyncResult IHttpAsyncHandler.BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
    {
      IAsyncResult result = DesignerServices.Engine.HandleStaticResourceRequestAsync( context, cb ) ;
      return result ;
    }

    void IHttpAsyncHandler.EndProcessRequest(IAsyncResult result)
    {
      DesignerServices.Engine.HandEndStaticResourceRequestAsync( result ) ;
    }

    #endregion

    /// <summary>
    /// This class is an HTML page to host the control in the preview panel. This class should never be used in application code.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never ) ]
    public class IncludeControl : System.Web.UI.Page
    {
      /// <summary>
      /// Raises the <see cref="E:Init"/> event.
      /// </summary>
      /// <param name="e">The <see cref="T:System.EventArgs"/> that contains the event data.</param>
      protected override void OnInit(EventArgs e)
      {
        base.OnInit (e);
        this.Load += new EventHandler(IncludeControl_Load);
      }

      private void IncludeControl_Load(object sender, EventArgs e)
      {
        m_CompID = DesignerServices.Engine.CreatePreviewControl(this) ;
      }

      /// <summary>
      /// Outputs server control content to a provided <see cref="T:System.Web.UI.HtmlTextWriter"></see> object and stores tracing information about the control if tracing is enabled.
      /// </summary>
      /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"></see> object that receives the control content.</param>
      protected override void Render(HtmlTextWriter writer)
      {
        DesignerServices.Engine.RenderPreviewControl( this, m_CompID ) ;
      }

      private Control m_CompID ;
    }
  }
}
