/*
 * Sets the current page up for PDF output and serves the converted PDF back in the HTTP response.
 * A page calls one of the RenderAsPDF overloads, which records the result file name and resets the
 * renderer's implementation state. Later the IArchiveWriter.Write callback prepares the
 * conversion, and SaveFile then converts the captured HTML. The control options are saved by Write
 * and restored by SaveFile, so the two calls must happen in that order.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using App.Internal;
using System.Web.UI.Design;

namespace VELTELIX.Web
{
  [Designer(typeof(ASPXToPDFDesigner))]
  [ToolboxBitmap(typeof(ScriptEvent), "ASPXToPDF.bmp")]
  [Description(@"Provides a conveinent way to render ASPX page output as PDF.")]
  [ToolboxData("<{0}:ASPXToPDF runat=\"server\"></{0}:ASPXToPDF>")]
  public class ASPXToPDF:Control,IArchiveWriter
  {
    public ASPXToPDF()
      : base(typeof(ASPXToPDFRenderer))
    {

    }

    /// <summary>
    /// Set only by SaveFile, so it is non-null from the AfterRender handler onward.
    /// </summary>
    object result;
    [Browsable(false)]
    [Obsolete("Please uses HtmlToPdf.Result instead.",false)]
    public Object Result
    {
      get
      {
        if(result==null)
          throw new Exception("The conversion result is only available inside AfterRender event handler.");
        return result;
      }
    }

    [DefaultValue(true)]
    [Description(@"Gets or sets a value indicating whether ASPXToPDF should impersonate the current forms authentication user identify.")]
    public bool AutoFormsAuthentication
    {
      get
      {
        // The flag is stored as the absence of a view-state key: no key means true, and an empty
        // string means false.
        return ViewState["disable_fa"]==null;
      }
      set
      {
        if(value)ViewState["disable_fa"]=null;
        else ViewState["disable_fa"]=string.Empty;
      }
    }

    [DefaultValue(true)]
    [Description(@"Gets or sets a value indicating whether ASPXToPDF should send the result PDF file as a download.")]
    public bool ResultAsDownload
    {
      get
      {
        // Uses the same absent-means-true encoding as AutoFormsAuthentication.
        return ViewState["download"]==null;
      }
      set
      {
        if(value)ViewState["download"]=null;
        else ViewState["download"]=string.Empty;
      }
    }

    public static ASPXToPDF Instance
    {
      get
      {
        return DesignerServices.RuntimeConfig.FindAspxToPdf();
      }
    }

    /// <summary>
    /// Null unless a render was started with sendToClient true; it decides whether the response is
    /// rewritten and the PDF streamed.
    /// </summary>
    String resultFileName;
    byte[] savedOptions;

    public void RenderAsPDF(String fileName)
    {
      StartRender(fileName,true);
    }
    private void StartRender(String fileName,bool sendToClient)
    {
      // When sendToClient is false the field is left unchanged, so no PDF is sent unless an
      // earlier call set it.
      if(sendToClient)resultFileName=Path.GetFileName(fileName);
      GetImplementationState().Reset();
    }

    public void RenderAsPDF()
    {
      RenderAsPDF(true);
    }

    public void RenderAsPDF(bool sendToClient)
    {
      // For example, a request path of "/shop/order.aspx" gives "order.aspx" and then "order.pdf".
      String fileName=Path.GetFileName(Page.Request.Path);
      fileName=Path.ChangeExtension(fileName,".pdf");
      StartRender(fileName,sendToClient);
    }

    public event EventHandler BeforeRender;
    public event EventHandler AfterRender;
    void IArchiveWriter.Write(object state)
    {
      Uri pageUrl=Page.Request.Url;
      String baseUrl=String.Format("{0}://{1}{2}",pageUrl.Scheme,pageUrl.Authority,pageUrl.
      AbsolutePath);
      baseUrl=UrlEncoder.EscapeUrl(baseUrl);
      PdfBridge.EnsureLoaded();
      PdfBridge.SetBaseUrl(baseUrl);
      // BeforeRender runs before the options are serialized, so option changes made by its
      // handlers are kept for SaveFile.
      if(BeforeRender!=null)BeforeRender(this,EventArgs.Empty);
      savedOptions=PdfBridge.SerializeOptions();
      // Passes on the forms-authentication cookie and the session cookie, when present, so the
      // converter requests pages as the same user.
      if(AutoFormsAuthentication)
      {
        HttpRequest request=Page.Request;
        string formsCookieName=FormsAuthentication.FormsCookieName;
        HttpCookie formsCookie=null;
        if(formsCookieName!=null)
          formsCookie=request.Cookies[formsCookieName];
        HttpCookie sessionCookie=null;
        System.Web.Configuration.SessionStateSection sessionSection=(System.Web.
        Configuration.SessionStateSection)ConfigurationManager.GetSection(
        "system.web/sessionState");
        string sessionCookieName=sessionSection.CookieName;
        if(!string.IsNullOrEmpty(sessionCookieName))
          sessionCookie=request.Cookies[sessionCookieName];
        if(formsCookie!=null||sessionCookie!=null)
        {
          System.Text.StringBuilder cookies=new System.Text.StringBuilder();
          // The cookie lines reach the converter through a handler that the options object returns
          // for the DoWorkEventArgs type.
          IServiceProvider options=(IServiceProvider)PdfBridge.GetOptions();
          DoWorkEventHandler cookieHandler=(DoWorkEventHandler)options.GetService(typeof(
          DoWorkEventArgs));
          if(formsCookie!=null)
            cookies.AppendLine(CookieHelper.FormatCookieLine(ToNetCookie(formsCookie)));
          if(sessionCookie!=null)
            cookies.AppendLine(CookieHelper.FormatCookieLine(ToNetCookie(sessionCookie)));
          cookieHandler(null,new DoWorkEventArgs("ASPCOOKIE2:"+cookies.ToString()));
        }
      }
      if(resultFileName!=null)
      {
        HttpResponse response=HttpContext.Current.Response;
        response.Clear();
        response.ClearHeaders();
        // The earlier output and headers are discarded so the response holds only the PDF.
        response.Charset=string.Empty;
        response.ContentType="application/pdf";
        if(ResultAsDownload)
        {
          DesignerServices.RuntimeConfig.SetDownloadHeaders(state,response,resultFileName);
        }
      }
    }
    /// <summary>
    /// Copies the name, value, path, domain, expiry, HttpOnly and Secure fields into the System.Net
    /// form that CookieHelper formats.
    /// </summary>
    private static System.Net.Cookie ToNetCookie(System.Web.HttpCookie cookie)
    {
      System.Net.Cookie netCookie=new System.Net.Cookie(cookie.Name,cookie.Value,cookie.Path,cookie.
      Domain);
      netCookie.Expires=cookie.Expires;
      netCookie.HttpOnly=cookie.HttpOnly;
      netCookie.Secure=cookie.Secure;
      return netCookie;
    }
    bool IArchiveWriter.SaveFile(string html,Stream output)
    {
      // Restores the options captured in Write, including any changes made in BeforeRender.
      PdfBridge.DeserializeOptions(savedOptions);
      Object document=PdfBridge.CreateDocument();
      result=PdfBridge.ConvertHtml(html,document);
      if(AfterRender!=null)AfterRender(this,EventArgs.Empty);
      if(resultFileName!=null)
      {
        // The document is saved to memory first and then copied to output in 10240-byte chunks.
        MemoryStream memory=new MemoryStream();
        PdfBridge.SaveDocument(document,memory);
        byte[] buffer=new byte[10240];
        memory.Seek(0L,SeekOrigin.Begin);
        while(true)
        {
          int count=memory.Read(buffer,0,buffer.Length);
          if(count<=0)break;
          output.Write(buffer,0,count);
        }
        return true;
      }
      // Returning false means no file name was set, and output was not written.
      return false;
    }
  }
}
