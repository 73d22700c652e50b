/*
 * Adapts the AJAXUploader control for rendering. It registers the CSS and script features, and
 * builds the uploader's markup in one of two ways: as a default table of input rows, buttons,
 * progress bar, progress text and posted-file list, or by filling named placeholders in a
 * LayoutTemplate. SetEnabled picks between these two paths, and a boolean flag passed through the
 * builders switches between a layout with disabled buttons and element ids and a preview with
 * fixed sample progress values. Render then writes the client script and a hidden iframe. The
 * class also encodes and decodes file keys, gathers posted files for upload ids, and applies
 * postback data that adds or deletes files and sets the allowed extension.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AJAXUploader = VELTELIX.Web.AJAXUploader;
using AJAXPostedFile = VELTELIX.Web.AJAXPostedFile;
using ElementStyle = VELTELIX.Web.ElementStyle;
using NullableBool = VELTELIX.Web.NullableBool;
using ProgressBar = VELTELIX.Web.ProgressBar;

namespace App.Internal {
  /// <summary>
  /// Every member reads the control through Owner, which casts HostControl to AJAXUploader, so the
  /// cast throws InvalidCastException if another control hosts this adapter.
  /// </summary>
  internal class AjaxUploaderRenderer : WebControlAdapter, IUploadRenderer, IStyledRenderer {

    #region fields

    /// <summary>
    /// Assigned by RenderInnerHtmlOfUploader to the bar placed in the default table; the template
    /// path does not set it.
    /// </summary>
    private ProgressBar _progressBar=null;

    #endregion

    #region properties

    /// <summary>
    /// Get the owner.
    /// </summary>
    private AJAXUploader Owner {
      get {
        return (AJAXUploader)HostControl;
      }
    }

    #endregion

    #region methods

    protected override void ConfigureScripts() {
      base.ConfigureScripts();
      // Registers nothing when a designer property filter is attached to the host and the active
      // render host has no output.
      if(DesignerServices.PropertyFilterHost.IsAttached(HostControl) && DesignerServices.ActiveRenderHost.Output == null)
        return;
      RenderCssFile(Owner, false);
      AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
      AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
      AddScriptFeature("BE4FC493-3396-4151-BB41-B6BB20E37BCF");
      AddScriptFeature("EEDAF886-DA85-4135-9A5F-A76A3C02E6EA");
      AddScriptFeature("5ED82841-4703-47FC-8FE7-03A321780CDA");
      AddScriptFeature("FF7E7371-EA62-4D1E-B326-4030B887EE4D");
      // This extra feature is registered only when a start tool bar button is named, which matches
      // the builders leaving out the file input rows in that case.
      if(StringHelpers.IsNonEmpty(Owner.StartToolBarButton)) {
        AddScriptFeature("4289668E-038C-4339-84B4-948C8EC5AD4D");
      }
    }

    /// <summary>
    /// Render AJAXUploader as HTML.
    /// </summary>
    /// <returns></returns>
    public string GetTagName12() {
      // Clears the panel, renders only its children into an in-memory writer, and returns the
      // collected markup.
      StringBuilder sb=new StringBuilder();
      StringWriter sw=new StringWriter(sb);
      HtmlTextWriter htmlW=new HtmlTextWriter(sw);
      IPanelControl panel=(IPanelControl)HostControl;
      panel.Clear();
      ((IContainerControl)panel).RenderChildren2(htmlW);
      htmlW.Flush();
      sw.Flush();
      return sb.ToString();
    }

    /// <summary>
    /// Render the client script and the hidden upload frame.
    /// </summary>
    /// <param name="htmlW"></param>
    public void Render(HtmlTextWriter htmlW)
    {
      bool isRegistered=PrepareRender(htmlW);
      string iframeSrc=GetScriptBuffer();
      ClientScripts.RenderControl(this,isRegistered,true,htmlW,null,null,"AJAXUploader",iframeSrc);

      // The iframe gets a src only on a secure request or when ForceSSL is set; with no
      // HttpContext, or otherwise, srcAttr stays null and is written as nothing.
      string srcAttr=null;
      if(HttpContext.Current!=null){
        if(HttpContext.Current.Request.IsSecureConnection || Owner.ForceSSL)
          srcAttr=String.Format(" src=\"{0}\"",ScriptLibrary.GetBlankScriptUrl());
      }
      // The frame is named after the ClientID with "_frame" and sits off-screen at 1x1 pixels, so
      // it is present but not seen.
      htmlW.Write(
        "<iframe name=\"{0}_frame\" id=\"{0}_frame\" {1} style=\"position:absolute;left:-3000px;top:-3000px;width:1px;height:1px;\"></iframe>",
        HostControl.ClientID, srcAttr);
    }

    /// <summary>
    /// Depth-first, pre-order search that tests the given control itself first and returns the
    /// first control whose ID matches and whose type is assignable to the requested type; null if
    /// none does.
    /// </summary>
    private Control FindControlByIDAndType(Control ctrl, string id, Type type) {
      if(ctrl.ID == id && type.IsAssignableFrom(ctrl.GetType())) {
        return ctrl;
      }

      foreach(Control child in ctrl.Controls) {
        Control found=FindControlByIDAndType(child, id, type);
        if(found!=null)
          return found;
      }
      return null;
    }

    /// <summary>
    /// Render input area template into specified placeholders and instantiate the specified templates.
    /// </summary>
    public void Reset3() {
      AJAXUploader ajaxUpload=Owner;
      // True outside design mode; in design mode it is false, and the placeholders get sample
      // progress text.
      bool isNotTrivialMode=!IsDesignMode();
      if(ajaxUpload.LayoutTemplate==null)
        return;
      
      // The template is instantiated into the uploader before the search, so the placeholders it
      // defines can be found by ID.
      ajaxUpload.LayoutTemplate.InstantiateIn(ajaxUpload);
      PlaceHolder ph=(PlaceHolder)FindControlByIDAndType(ajaxUpload, "InputPlaceHolder", typeof(PlaceHolder));
      if(ph!=null) {
        ph.Controls.Clear();
        if(!StringHelpers.IsNonEmpty(Owner.StartToolBarButton)) { // the file input rows, unless a tool bar button starts the browsing
          HtmlBuffer w=new HtmlBuffer();
          w.HtmlWriter.Write("<table border=\"0\" width=\"100%\" cellspacing=\"0\" cellpadding=\"0\">");
          // Rows rows go into one literal table; with Rows at zero only the empty table tags are
          // written.
          for(int i=0;i<ajaxUpload.Rows;i++) {
            TableRow r=MakeInputRow(isNotTrivialMode, i);
            r.Cells[0].Style.Add("padding-right","2px");
            r.RenderControl(w.HtmlWriter);
          }
          w.HtmlWriter.Write("</table>");
          ph.Controls.Add(WebControlAdapter.CreateLiteral(w.Reset()));
        }
      }
      ph=(PlaceHolder)FindControlByIDAndType(ajaxUpload, "ProgressTextPlaceHolder", typeof(PlaceHolder));
      if(ph!=null) {
        ph.Controls.Clear();
        // The preview gets filled-in sample text, while the live layout gets an empty div with id
        // ClientID_pt, the same id the default table gives its progress-text cell.
        if(!isNotTrivialMode) {
          ph.Controls.Add(WebControlAdapter.CreateLiteral(RenderProgressText()));
        } else {
          ph.Controls.Add(WebControlAdapter.CreateLiteral(String.Format("<div id=\"{0}_pt\"></div>", ajaxUpload.ClientID)));
        }
      }

      ph=(PlaceHolder)FindControlByIDAndType(ajaxUpload, "PostedFilesPlaceHolder", typeof(PlaceHolder));
      if(ph!=null) {
        ph.Controls.Clear();
        // The list is wrapped in a div with id ClientID_postedFiles; with no label format it is
        // empty.
        string lit=String.Format("<div id=\"{0}_postedFiles\">{1}</div>",ajaxUpload.ClientID,RenderPostedFiles(isNotTrivialMode));
        ph.Controls.Add(WebControlAdapter.CreateLiteral(lit));
      }
    }

    /// <summary>
    /// Render input controls as html according current setting.
    /// </summary>
    /// <param name="designing"></param>
    public void SetEnabled(bool designing) {
      AJAXUploader ajaxUpload=Owner;
      // Height is cleared before either layout is built.
      ajaxUpload.Height=Unit.Empty;
      if(ajaxUpload.LayoutTemplate==null)
        RenderInnerHtmlOfUploader(designing);
      else {
        // The placeholders are rebuilt only when the container reports IsSelected, but the buttons
        // are adjusted in either case.
        if(((IContainerControl)ajaxUpload).IsSelected)
          Reset3();
        RenderLayoutTemplateForButtons(designing);
      }
      ((IContainerControl)ajaxUpload).ClearState();
    }

    private void RenderLayoutTemplateForButtons(bool isNotTrivialMode) {
      AJAXUploader ajaxUpload=Owner;
      // Each button the template defines is disabled and gets the configured text; the Delete
      // button is also hidden while no files are posted.
      WebControl btn=GetOnlyButtonControlById("DeleteButton");
      if(btn!=null) {
        btn.Attributes["disabled"]="disabled";
        ChangeButtonTextAndVisiblity(btn,ajaxUpload.DeleteButtonText);
        if(ajaxUpload.PostedFiles.Length==0)
          btn.Style.Add("display","none");
      }
      btn=GetOnlyButtonControlById("UploadButton");
      if(btn!=null) {
        btn.Attributes["disabled"]="disabled";

        ChangeButtonTextAndVisiblity(btn,ajaxUpload.UploadButtonText);
      }
      btn=GetOnlyButtonControlById("CancelButton");
      if(btn!=null) {
        btn.Attributes["disabled"]="disabled";
        ChangeButtonTextAndVisiblity(btn,ajaxUpload.CancelButtonText);
      }
      if(!isNotTrivialMode) {
        ProgressBar pb=ajaxUpload.FindControl("ProgressBar") as ProgressBar;
        if(pb!=null) {
          // Puts the bar at 30 percent of its range for the preview; for example, Minimum 10 and
          // Maximum 60 give 50*30/100+10 = 25.
          pb.Value=((pb.Maximum-pb.Minimum)*30/100)+pb.Minimum;
        }
      }
    }

    /// <summary>
    /// Returns null when no control has the id, and throws when one does but is not a LinkButton,
    /// Button or ImageButton.
    /// </summary>
    private WebControl GetOnlyButtonControlById(string id) {
      WebControl ctrl=HostControl.FindControl(id) as WebControl;
      if(ctrl==null)
        return null;
      if(ctrl is LinkButton) {}
      else if(ctrl is System.Web.UI.WebControls.Button) {
      }
      else if(ctrl is System.Web.UI.WebControls.ImageButton) {
      }
      else
        throw new Exception(id+" for an AJAXUploader can only be a LinkButton, Button or ImageButton.");
      return ctrl;
    }

    private void ChangeButtonTextAndVisiblity(WebControl ctrl, string text) {
      // A null or empty text keeps the template's own text, and controls that are not
      // IButtonControl are left unchanged.
      if(!String.IsNullOrEmpty(text)) {
        IButtonControl bc=ctrl as System.Web.UI.WebControls.IButtonControl;
        if(bc!=null) {
          bc.Text=text;
        }
      }
    }

    /// <summary>
    /// Replaces all child controls with a single table whose rows run: input rows, Upload button,
    /// progress bar, progress-text cell, Cancel button, posted-files cell, Delete button.
    /// </summary>
    private void RenderInnerHtmlOfUploader(bool isNotTrivialMode) {
      AJAXUploader ajaxUpload=Owner;
      ajaxUpload.Controls.Clear();
      Table tb=new Table();
      ajaxUpload.Controls.Add(tb);
      
      // With the flag set the table takes the uploader's base attributes and style; otherwise it
      // is just 100% wide, and each later cell spans two columns to line up with the two-cell
      // preview input rows.
      if(isNotTrivialMode) {
        tb.CopyBaseAttributes(ajaxUpload);
        if(ajaxUpload.ControlStyleCreated)
          tb.ApplyStyle(ajaxUpload.ControlStyle);
      } else {
        tb.Style["width"]="100%";
      }

      tb.Attributes["id"]=ajaxUpload.ClientID+"_rt";
      tb.CellPadding=2;
      tb.CellSpacing=0;
      if(!StringHelpers.IsNonEmpty(ajaxUpload.StartToolBarButton)) { // the file input rows, unless a tool bar button starts the browsing
        for(int i=0;i<ajaxUpload.Rows;i++) {
          TableRow r=MakeInputRow(isNotTrivialMode, i);
          tb.Rows.Add(r);
        }
      }
      // One HtmlBuffer is reused for every button, and each button's markup is taken out with
      // Reset before the next button is written.
      TableRow row=new TableRow();
      row.VerticalAlign=VerticalAlign.Top;
      TableCell cell=new TableCell();
      cell.VerticalAlign=VerticalAlign.Top;
      if(!isNotTrivialMode) {
        cell.ColumnSpan=2;
      }
      cell.HorizontalAlign=HorizontalAlign.Right;
      HtmlBuffer w=new HtmlBuffer();
      RenderButton(ajaxUpload, w,"UploadButton",ajaxUpload.UploadButtonStyle,ajaxUpload.UploadButtonText,isNotTrivialMode);
      cell.Text=w.Reset();
      row.Cells.Add(cell);
      tb.Rows.Add(row);

      row=new TableRow();
      row.VerticalAlign=VerticalAlign.Top;
      cell=new TableCell();
      cell.VerticalAlign=VerticalAlign.Top;
      if(!isNotTrivialMode) {
        cell.ColumnSpan=2;
      }
      _progressBar=new ProgressBar();
      _progressBar.ID="ProgressBar";
      _progressBar.Width=new Unit("100%");
      if(!isNotTrivialMode) {
        // The preview bar is set to 30, in line with the 30 percent sample progress text.
        _progressBar.Value=30;
      }
      _progressBar.ControlSkinID=ajaxUpload.ProgressBarSkin;
      cell.Controls.Add(_progressBar);
      row.Controls.Add(cell);
      tb.Rows.Add(row);
      row=new TableRow();
      row.VerticalAlign=VerticalAlign.Top;
      cell=new TableCell();
      cell.VerticalAlign=VerticalAlign.Top;
      // The id ClientID_pt is set on the cell itself so the live layout can be addressed by id;
      // only the preview gets text here.
      cell.Attributes["id"]=ajaxUpload.ClientID+"_pt";
      if(!isNotTrivialMode) {
        cell.ColumnSpan=2;
      }
      if(!isNotTrivialMode) {
        cell.Text=RenderProgressText();
      }
      row.Cells.Add(cell);
      tb.Rows.Add(row);

      row=new TableRow();
      row.VerticalAlign=VerticalAlign.Top;
      cell=new TableCell();
      cell.VerticalAlign=VerticalAlign.Top;
      if(!isNotTrivialMode) {
        cell.ColumnSpan=2;
      }
      cell.HorizontalAlign=HorizontalAlign.Right;
      RenderButton(ajaxUpload, w,"CancelButton",ajaxUpload.CancelButtonStyle,ajaxUpload.CancelButtonText,isNotTrivialMode);
      cell.Text=w.Reset();
      row.Cells.Add(cell);
      tb.Rows.Add(row);

      row=new TableRow();
      row.VerticalAlign=VerticalAlign.Top;
      cell=new TableCell();
      cell.VerticalAlign=VerticalAlign.Top;
      if(!isNotTrivialMode) {
        cell.ColumnSpan=2;
      }
      cell.HorizontalAlign=HorizontalAlign.Left;
      // A server-side ID, so the rendered id is derived by ASP.NET naming rather than written as
      // ClientID_postedFiles as on the template path.
      cell.ID="postedFiles";
      cell.Text=RenderPostedFiles(isNotTrivialMode);
      row.Cells.Add(cell);
      tb.Rows.Add(row);
      

      row=new TableRow();
      row.VerticalAlign=VerticalAlign.Top;
      cell=new TableCell();
      cell.VerticalAlign=VerticalAlign.Top;
      if(!isNotTrivialMode) {
        cell.ColumnSpan=2;
      }
      cell.HorizontalAlign=HorizontalAlign.Left;
      RenderButton(ajaxUpload, w,"DeleteButton",ajaxUpload.DeleteButtonStyle,ajaxUpload.DeleteButtonText,isNotTrivialMode);
      cell.Text=w.Reset();
      row.Cells.Add(cell);
      tb.Rows.Add(row);
      
    }

    private void RenderButton(AJAXUploader ajaxUpload,HtmlBuffer w, string btnId, ElementStyle style, string text, bool isNotTrivialMode) {
      // Only NullableBool.True gives an anchor; any other value gives an input button. Both forms
      // use the id ClientID_btnId, carry disabled when the flag is set, and write the style before
      // the text.
      if(ajaxUpload.UseLinkButton==NullableBool.True) {
        w.HtmlWriter.Write(String.Format("<a href=\"javascript:void()\" id=\"{0}_{1}\" ",ajaxUpload.ClientID, btnId));
        if(isNotTrivialMode)
          w.HtmlWriter.Write(" disabled=\"disabled\" ");
        WebControlAdapter.WriteStyle(w.HtmlWriter, style);
        w.HtmlWriter.Write(">");
        w.HtmlWriter.Write(text);
        w.HtmlWriter.Write("</a>");
      } else {
        w.HtmlWriter.Write(String.Format("<input type=\"button\" id=\"{0}_{1}\" ", ajaxUpload.ClientID, btnId));
        if(isNotTrivialMode)
          w.HtmlWriter.Write(" disabled=\"disabled\" ");
        WebControlAdapter.WriteStyle(w.HtmlWriter, style);
        w.HtmlWriter.Write(" value=\"{0}\" />",text);
      }
    }

    private TableRow MakeInputRow(bool isNotTrivialMode, int i) {
        AJAXUploader ajaxUpload=Owner;
        TableRow row;
        row=new TableRow();
        row.VerticalAlign=VerticalAlign.Top;
        HtmlBuffer w=new HtmlBuffer();
        // The live row nests a hidden table holding a text box (ClientID_i_N) and a browse button,
        // inside a relatively positioned div. An absolutely positioned empty div (ClientID_d_N)
        // with a higher z-index is laid over it.
        if(isNotTrivialMode) {
          TableCell cell=new TableCell();
          cell.VerticalAlign=VerticalAlign.Top;
          w.HtmlWriter.Write(String.Format("<div style=\"position:relative;height:100%;\">"));
          w.HtmlWriter.Write(String.Format("<table id=\"{0}_t_{1}\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%;height:100%;z-Index:1;display:none;\">",ajaxUpload.ClientID,i));
          w.HtmlWriter.Write("<tr>");
          w.HtmlWriter.Write(String.Format("    <td width=\"99%\" valign=\"middle\"><input type=\"text\" style=\"width:100%\" id=\"{0}_i_{1}\" ", ajaxUpload.ClientID,i));
          WebControlAdapter.WriteStyle(w.HtmlWriter, ajaxUpload.TextBoxStyle);
          w.HtmlWriter.Write(" /></td><td style=\"padding-left:2px;\">");
          RenderButton(ajaxUpload, w, "BrowseButton"+i.ToString(), ajaxUpload.BrowseButtonStyle,ajaxUpload.BrowseButtonText,false);
          w.HtmlWriter.Write("</td></tr>");
          w.HtmlWriter.Write("</table>");
          w.HtmlWriter.Write(String.Format("<div id=\"{0}_d_{1}\" style=\"position:absolute;left:0px;top:0px;width:100%;z-index:2;\"></div>",ajaxUpload.ClientID,i));
          w.HtmlWriter.Write("</div>");
          cell.Text=w.Reset();
          row.Cells.Add(cell);
        } else {
          // The preview row is two plain cells, a 99%-wide text box without id and the browse
          // button.
          TableCell cell=new TableCell();
          cell.Width=new Unit("99%");
          w.HtmlWriter.Write("<input type=\"text\" style=\"width:100%\" ");
          WebControlAdapter.WriteStyle(w.HtmlWriter, ajaxUpload.TextBoxStyle);
          w.HtmlWriter.Write(" />");
          cell.Text=w.Reset();
          row.Cells.Add(cell);
          cell=new TableCell();
          RenderButton(ajaxUpload, w,"BrowseButton"+i.ToString(), ajaxUpload.BrowseButtonStyle,ajaxUpload.BrowseButtonText,false);
          cell.Text=w.Reset();
          row.Cells.Add(cell);
        }
      return row;
    }

    private string RenderPostedFiles(bool isNotTrivialMode) {
      StringBuilder sb=new StringBuilder();
      AJAXPostedFile[] pfiles=Owner.PostedFiles;
      string format=Owner.PostedFileLabelFormat;
      // A null format yields an empty string; otherwise each file gets a checkbox with id
      // ClientID_del_N, followed by the format with its placeholders replaced, and a line break.
      if(format!=null) {
        for(int i=0;i<pfiles.Length;i++) {
          string subfix=format;
          // Only the file name part of the client path is kept, and it is HTML-encoded, as is the
          // content type.
          subfix=subfix.Replace("{posted_file_name}", HttpUtility.HtmlEncode(Path.GetFileName(pfiles[i].ClientFileName)));
          subfix=subfix.Replace("{posted_file_type}", HttpUtility.HtmlEncode(pfiles[i].ContentType));
          subfix=subfix.Replace("{posted_file_size}", pfiles[i].Length.ToString());
          // Megabytes are rounded up to two decimals below 10 and to one decimal from 10, with a
          // floor of 0.01. For example, 5,000,000 bytes is 4.768 and becomes 4.77, 20,000,000
          // bytes is 19.07 and becomes 19.1, and 0 bytes becomes 0.01. float.ToString follows the
          // current culture's decimal separator.
          float f=pfiles[i].Length/1024F/1024;
          if(f<=0.01f)
            f=0.01f;
          else if(f<10)
            f=(float)Math.Ceiling(f*100)/100;
          else
            f=(float)Math.Ceiling(f*10)/10;

          subfix=subfix.Replace("{posted_file_size_mb}", f.ToString());
          // Kilobytes are rounded up with a minimum of 1; for example, 5,000,000 bytes gives 4883
          // and 0 bytes gives 1.
          int kb=(int)Math.Ceiling(pfiles[i].Length/1024d);
          if(kb==0)
            kb=1;
          subfix=subfix.Replace("{posted_file_size_kb}", kb.ToString());
          sb.Append(String.Format("<input type=\"checkbox\" id=\"{0}_del_{1}\" />",Owner.ClientID,i));
          sb.Append(subfix);
          sb.Append("<br />\r\n");
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Encode the file index with the upload id.
    /// </summary>
    /// <param name="uploadId"></param>
    /// <param name="fileIndex"></param>
    /// <returns></returns>
    public string GetFileName(string uploadId, int fileIndex) {
      // The key is the upload id and the index joined by '|', passed through EncryptTicket;
      // DecodeFileKey reverses this.
      return EncryptTicket(uploadId+"|"+fileIndex.ToString());
    }

    private static byte[] EncKey=new byte[]{0x00,0x00,0x00,0x00,0x00};

    /// <summary>
    /// Decode the file index and the upload id out of the specified string.
    /// </summary>
    /// <param name="fileId"></param>
    /// <param name="uploadId"></param>
    /// <param name="fileIndex"></param>
    public static void DecodeFileKey(string fileId, out string uploadId, out int fileIndex) {
      // After decryption the text is split on '|', the first part is the upload id and the second
      // is parsed as an invariant-culture integer, so a non-numeric index throws FormatException.
      fileId=DecryptTicket(fileId);

      string[] z=fileId.Split(new char[]{'|'});
      uploadId=z[0];
      fileIndex=int.Parse(z[1],CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns posted files.
    /// </summary>
    public AJAXPostedFile[] GetPostedFiles(string[] fileIds) {
      string dir=Owner.TempFileLocation;
      // A path starting with "~" is mapped to a physical path through the current request's
      // server.
      if(dir.StartsWith("~"))
        dir=HttpContext.Current.Server.MapPath(dir);
            
      ArrayList postedFiles=new ArrayList();
      foreach(string fileId in fileIds) {
        // Each id must be a GUID string, or the Guid constructor throws; the files from every
        // session are concatenated in the order of fileIds.
        Guid guid=new Guid(fileId);       
        AJAXPostedFile[] files=UploadSessions.GetPostedFiles(guid, dir);
        postedFiles.AddRange(files);
      }
      return (AJAXPostedFile[]) postedFiles.ToArray(typeof(AJAXPostedFile));
    }

    /// <summary>
    /// Render the file info string by the specified template.
    /// </summary>
    protected string RenderProgressText() {
      // A null format returns null. Otherwise the placeholders are replaced with fixed sample
      // numbers, such as 30 percent and 2 of 3 files, so a preview shows a plausible progress
      // line.
      string toRender=Owner.ProgressTextFormat;
      if(toRender==null)
        return null;
      toRender=toRender.Replace("{transferred}", "1234");
      toRender=toRender.Replace("{total}", "4113");
      toRender=toRender.Replace("{percentage}", "30");
      toRender=toRender.Replace("{current_file_name}", "test.dat");
      toRender=toRender.Replace("{total_file_count}", "3");
      toRender=toRender.Replace("{transferred_file_count}", "2");
      toRender=toRender.Replace("{elapsed_seconds}", "123");
      toRender=toRender.Replace("{estimated_remaining_seconds}", "288");

      return toRender;
    }

    /// <summary>
    /// Parse client properties.
    /// </summary>
    /// <param name="prop"></param>
    protected override void ApplyPostback(StateEntry prop) {
      base.ApplyPostback(prop);
      // The value is a '|'-separated list in which empty entries are skipped, and a leading 'N'
      // marks a deletion and is stripped. For example, "abc|Ndef|" calls HandleKey("abc", false)
      // and then HandleKey("def", true).
      if(prop.Value!=null) {
        string[] fileNames=prop.Value.Split(new char[]{'|'});
        foreach(string fileName in fileNames) {
          if(StringHelpers.IsNonEmpty(fileName)) {
            bool isDel=false;
            string fileName2=fileName;
            if(fileName2[0]=='N') {
              isDel=true;
              fileName2=fileName.Substring(1);
            }
            ((IKeyHandler)Owner).HandleKey(fileName2, isDel);
          }
        }
      }
      // Only the first child state entry is read; its trimmed value replaces AllowedExtension.
      if(prop.Children.Length!=0) {
        string allowedExt=prop.Children[0].Value.Trim();
        Owner.AllowedExtension=allowedExt;
      }
    }
    
    #endregion
  }
}
