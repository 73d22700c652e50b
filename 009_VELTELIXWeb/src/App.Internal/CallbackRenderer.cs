/*
 * Runs a host control's server-side callback during an ASP.NET request and, when the request is a
 * true callback, replaces the page's HTML with an XML reply. The static ParseRequest reads the
 * callback id, trigger and parameter from the query string or from posted form fields. For the
 * targeted host, ConfigureScripts calls HandleCallback, which writes into a private string buffer,
 * and EndRender records the host as the manager's current control. Render then stores the buffered
 * markup as a result in CallbackManager, and WriteTo passes all results to WriteResponse, which
 * pulls view state, validator, culture and AJAX init script out of the full page HTML and writes
 * CDATA sections of URI-escaped text. Ids prefixed "pb|" are postback callbacks, which render
 * inline into the normal page instead. ConfigureScripts must run before Render, because Render
 * reads the callback arguments and the buffer it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI.Design;
using VELTELIX.Web;
using Control = System.Web.UI.Control;
using WebControl = System.Web.UI.WebControls.WebControl;
namespace App.Internal{
		/// <summary>
		/// Adapter for a host that must implement ICallbackControl, since every cast to it is
		/// unconditional; the fields cache one request's parse result and the buffer the callback
		/// writes into.
		/// </summary>
		internal class CallbackRenderer:WebControlAdapter,ICallbackSource,IStyledRenderer{
            /// <summary>
            /// Null until parsed, string.Empty once parsed with no callback id, otherwise the
            /// normalized id from the request, which may name a different control.
            /// </summary>
            private string callbackId;
            private string triggerId;
            /// <summary>
            /// Set only when the request targets this host; an absent parameter becomes
            /// string.Empty.
            /// </summary>
            private string callbackParam;
            /// <summary>
            /// Only ever set to true, when the request id carried the "pb|" prefix.
            /// </summary>
            private bool isPostBack;
            private CallbackEventArgs callbackArgs;
            /// <summary>
            /// The writers form a chain from htmlWriter to outputWriter to this builder, and
            /// GetOutput reads the builder back.
            /// </summary>
            private StringBuilder outputBuilder;
            private StringWriter outputWriter;
            private HtmlTextWriter htmlWriter;
            /// <summary>
            /// Set only by the catch path in ConfigureScripts and passed on as the owner result's
            /// error.
            /// </summary>
            private string callbackError;
            private string redirectUrl;
            /// <summary>
            /// Keyed by SetArgs key, so a repeated key replaces the earlier script; Hashtable
            /// enumeration order is not defined.
            /// </summary>
            private Hashtable extraScripts;
            /// <summary>
            /// True whenever the request carries any non-empty callback id, even if it names
            /// another control.
            /// </summary>
            public bool EnableCallback{
             get{
              return ParseRequest();
             }
    }
            /// <summary>
            /// True only when the parsed id equals this host's ClientID; ':' and '$' are already
            /// replaced with '_'.
            /// </summary>
            public bool IsCallbackActive{
             get{
              ParseRequest();
              return callbackId==HostControl.ClientID;
             }
    }
            /// <summary>
            /// Fetched from the prerender hook on every access; CurrentCallbackControl reads the
            /// same settings object.
            /// </summary>
            private CallbackManager Manager{
             get{
              return Prerender.GetRenderSettings(false);
             }
    }
            public void Render(HtmlTextWriter writer){
             WebControl webControl=HostControl as WebControl;
             // Without a page there is no request or response to work with, so nothing is
             // rendered.
             if(HostControl.Page==null)
              return;
             // At design time the control is drawn plainly, with no callback handling or scripts.
             if(DesignerServices.PropertyFilterHost.IsAttached(HostControl)){
              if(webControl!=null){
               WebControlAdapter.RenderWebControl(webControl,writer,true);
              }
              return;
             }
             HttpResponse response=HostControl.Page.Response;
             if(response==null)
              return;
             // The header is written before any branch, so every path below gets it.
             RenderHeader(writer);
             ICallbackControl callbackControl=(ICallbackControl)HostControl;
             // callbackArgs is non-null only after ConfigureScripts ran for a callback aimed at
             // this host.
             if(callbackArgs!=null){
              // For a true callback nothing goes to the writer; the buffered markup becomes the
              // owner result (last argument true), and only if ShouldRenderOutput includes this
              // host.
              if(!IsPostBackCallback){
               if(ShouldRenderOutput())
                Manager.AddCallback(callbackControl,GetOutput(),callbackArgs.Data,callbackError,redirectUrl,true);
              }
              else{
               // For a postback callback the buffered markup is written in place, wrapped in the
               // host's own begin and end tags, followed by its client script.
               if(webControl!=null)
                webControl.RenderBeginTag(writer);
               writer.Write(GetOutput());
               if(webControl!=null)
                webControl.RenderEndTag(writer);
               RenderScript(writer);
              }
             }
             else{
              // Another control's callback is running, so this host can only contribute group
              // output.
              if(this.EnableCallback){
               if(ShouldRenderOutput()){
                // ConfigureScripts made no buffer for a host that is not targeted, so a fresh one
                // is needed here before GetOutput renders into it.
                outputBuilder=new StringBuilder();
                outputWriter=new StringWriter(outputBuilder);
                htmlWriter=new HtmlTextWriter(outputWriter,string.Empty);
                // Added as a non-owner with no extra data, error or redirect, and the method
                // returns without writing anything to the page.
                Manager.AddCallback(callbackControl,GetOutput(),null,null,null,false);
                return;
               }
              }
              // Normal page rendering path, also taken when another control's callback does not
              // include this host.
              if(webControl!=null)
               WebControlAdapter.RenderWebControl(webControl,writer,false);
              RenderScript(writer);
             }
    }
            /// <summary>
            /// Decides whether this host's markup joins the callback reply; hosts that are not a
            /// CallbackPanel use Group mode.
            /// </summary>
            private bool ShouldRenderOutput(){
             ICallbackControl callbackControl=(ICallbackControl)HostControl;
             CallbackPanelUpdateMode updateMode=CallbackPanelUpdateMode.Group;
             if(HostControl is CallbackPanel)
              updateMode=((CallbackPanel)HostControl).UpdateMode;
             switch(updateMode){
              case CallbackPanelUpdateMode.Self:{
               // Self mode includes the host only when it is the callback owner.
               return Manager.CurrentControl==callbackControl;
              }
              case CallbackPanelUpdateMode.Group:{
               // With no owner recorded yet, no group member can match.
               if(Manager.CurrentControl==null)
                return false;
               if(Manager.CurrentControl==callbackControl)
                return true;
               // Group mode also includes hosts that share a non-empty CallbackResult with the
               // owner: if the owner's value is "g1", a panel whose value is "g1" is included,
               // while an empty value matches nothing.
               return StringHelpers.IsNonEmpty(Manager.CurrentControl.CallbackResult)&&Manager.CurrentControl.CallbackResult==callbackControl.CallbackResult;
              }
              case CallbackPanelUpdateMode.Always:{
               return true;
              }
              case CallbackPanelUpdateMode.Conditional:{
               // Conditional mode leaves the choice to the host's own IsRenderable.
               return callbackControl.IsRenderable;
              }
              default:{
               return false;
              }
             }
    }
            /// <summary>
            /// After base rendering, a true callback on this host makes it the manager's current
            /// control, which is what makes Validate and WriteTo produce the XML reply; postback
            /// callbacks never set it, so the page renders normally.
            /// </summary>
            public override void EndRender(){
             base.EndRender();
             if(IsCallbackActive){
              if(!IsPostBackCallback){
               Manager.CurrentControl=(ICallbackControl)HostControl;
              }
             }
    }
            private bool IsPostBackCallback{
                    get{
               this.ParseRequest();
               return isPostBack;
              }
     }
            /// <summary>
            /// Maps ClientID separators to '_' so ids from either form compare equal:
            /// "ctl00:Panel1" and "ctl00$Panel1" both become "ctl00_Panel1"; null passes through.
            /// </summary>
            private static string NormalizeId(string id){
             if(id==null)
              return id;
             id=id.Replace(':','_');
             id=id.Replace('$','_');
             return id;
    }
            /// <summary>
            /// Static check against the current context: the query string is tried first, then the
            /// form, and a "pb|" id counts as a postback rather than a callback.
            /// </summary>
            internal static bool IsRequestCallback{
                    get{
              if(HttpContext.Current==null||HttpContext.Current.Request==null)
               return false;
              string requestId=NormalizeId(HttpContext.Current.Request.QueryString["eo_cb_id"]);
              if(!StringHelpers.IsNonEmpty(requestId))
               requestId=NormalizeId(HttpContext.Current.Request.Form["eo_cb_id"]);
              if(!StringHelpers.IsNonEmpty(requestId))
               return false;
              return !requestId.StartsWith("pb|");
             }
     }
            /// <summary>
            /// Caches the parse in callbackId: a non-empty value answers true and string.Empty
            /// answers false without re-reading the request, while null means parse now.
            /// </summary>
            private bool ParseRequest(){
             if(StringHelpers.IsNonEmpty(callbackId))
              return true;
             if(callbackId==string.Empty)
              return false;
             return ParseRequest(HostControl,ref isPostBack,ref callbackId,ref triggerId,ref callbackParam);
    }
            /// <summary>
            /// The form is read only when the query string had no id. There, the per-control fields
            /// "&lt;ClientID&gt;_trigger" and "&lt;ClientID&gt;_param" win over the shared names.
            /// For example, form id "pb|ctl00$Panel1" on host "ctl00_Panel1" sets postBack, strips
            /// the prefix, matches the host and copies the trigger and parameter.
            /// </summary>
            private static bool ParseRequest(Control control,ref bool postBack,ref string id,ref string trigger,ref string param){
             if(HttpContext.Current!=null&&control.Page!=null&&control.Page.Request!=null){
              string requestId=null;
              string requestParam=null;
              string requestTrigger=null;
              NameValueCollection values=control.Page.Request.QueryString;
              string[] keys=values.AllKeys;
              // Keys are compared exactly; AllKeys may hold a null key, which matches none of the
              // names.
              for(int i=0;i<keys.Length;i++){
               string key=keys[i];
               if(key=="eo_cb_id"){
                requestId=NormalizeId(values[key]);
               }
               else if(key=="eo_cb_param"){
                requestParam=values[key];
               }
               else if(key=="eo_cb_trigger"){
                requestTrigger=NormalizeId(values[key]);
               }
              }
              if(requestId==null){
               values=control.Page.Request.Form;
               requestId=NormalizeId(values["eo_cb_id"]);
               if(requestId!=null){
                // The trigger and parameter are read only when the form supplied an id, because
                // these fields belong to a form-posted callback.
                requestTrigger=values[control.ClientID+"_trigger"];
                if(requestTrigger==null)
                 requestTrigger=values["eo_cb_trigger"];
                requestTrigger=NormalizeId(requestTrigger);
                requestParam=values[control.ClientID+"_param"];
                if(requestParam==null)
                 requestParam=values["eo_cb_param"];
               }
              }
              // Only a present parameter is decoded, undoing the escaping of '&', '<', '>' and '='
              // done by paramEscaper.
              if(requestParam!=null)
               requestParam=paramEscaper.Decode(requestParam);
              // An empty trigger field counts as no trigger.
              if(requestTrigger==string.Empty)
               requestTrigger=null;
              if(requestId!=null&&requestId!=string.Empty){
               if(requestId.StartsWith("pb|")){
                postBack=true;
                requestId=requestId.Substring(3);
               }
               // The id is stored even when it names another control, which is how EnableCallback
               // reports a callback for every host on the page.
               id=requestId;
               // The trigger and parameter are taken only by the targeted host; the others keep
               // theirs.
               if(id==control.ClientID){
                trigger=requestTrigger;
                if(requestParam==null)
                 requestParam=string.Empty;
                param=requestParam;
               }
              }
              else{
               // string.Empty marks "parsed, no callback" for the instance cache.
               id=string.Empty;
               trigger=null;
               param=string.Empty;
              }
             }
             return StringHelpers.IsNonEmpty(id);
    }
            /// <summary>
            /// Parses into throwaway locals, so the result is true whenever the request carries any
            /// non-empty callback id; the control supplies the page request and the ClientID used
            /// for per-control form fields.
            /// </summary>
            internal static bool IsCallbackFor(Control control){
             bool postBack=true;
             string id=null;
             string trigger=null;
             string param=null;
             return ParseRequest(control,ref postBack,ref id,ref trigger,ref param);
    }
            /// <summary>
            /// For the targeted host, sets up the buffer and hands it to CreateCallbackArgs
            /// together with the trigger and parameter, so HandleCallback writes into the buffer
            /// that GetOutput later reads.
            /// </summary>
            protected override void ConfigureScripts(){
             if(IsCallbackActive){
              outputBuilder=new StringBuilder();
              outputWriter=new StringWriter(outputBuilder);
              htmlWriter=new HtmlTextWriter(outputWriter,string.Empty);
              ICallbackControl callbackControl=(ICallbackControl)HostControl;
              callbackArgs=callbackControl.CreateCallbackArgs(htmlWriter,triggerId,callbackParam);
              bool rethrow=true;
              if(HttpContext.Current!=null&&HttpContext.Current.Request!=null){
               string userAgent=HttpContext.Current.Request.UserAgent;
               if(userAgent!=null&&userAgent.ToLower().IndexOf("msie")>=0){
                rethrow=true;
               }
              }
              if(IsPostBackCallback||rethrow){
               callbackControl.HandleCallback(callbackArgs);
              }
              else{
               try{
                callbackControl.HandleCallback(callbackArgs);
               }catch(Exception ex){
                callbackError=ex.ToString();
               }
              }
             }
             // Scripts and hidden fields are registered for a postback callback, carrying its
             // parameter and id back, or for a plain page load with empty values; a true callback
             // registers none.
             if(IsPostBackCallback||!this.EnableCallback){
              if(IsPostBackCallback)
               RegisterScripts(callbackParam,callbackId);
              else
               RegisterScripts(string.Empty,string.Empty);
             }
    }
            /// <summary>
            /// Registers five base script resources for the host. Then, outside an active callback,
            /// it adds script features for each type name listed in CallbackArgument, and finally
            /// it writes the hidden fields that the next request reads back in ParseRequest.
            /// </summary>
            private void RegisterScripts(string param,string id){
             ClientScripts.RegisterControl("9C143CEA-04A1-4C2B-8CD4-B4B9021C4F75",HostControl);
             ClientScripts.RegisterControl("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6",HostControl);
             ClientScripts.RegisterControl("FCB78576-04BD-4176-99E0-0719180291E0",HostControl);
             ClientScripts.RegisterControl("07112A06-6CEB-4A35-B9DE-2B5621D4AC71",HostControl);
             ClientScripts.RegisterControl("BE4FC493-3396-4151-BB41-B6BB20E37BCF",HostControl);
             if(!IsCallbackActive){
              string controlTypes=((ICallbackControl)HostControl).CallbackArgument;
              // The wildcard expands to exactly the ten names that the switch below handles.
              if(controlTypes=="EO.Web.*")
               controlTypes="EO.Web.Menu,EO.Web.SlideMenu,EO.Web.TabStrip,EO.Web.MultiPage,EO.Web.TreeView,EO.Web.Calendar,EO.Web.DatePicker,EO.Web.ProgressBar,EO.Web.Uploader,EO.Web.Dialog";
              if(StringHelpers.IsNonEmpty(controlTypes)){
               // This feature is added once any names are present, even if none of them is
               // recognised.
               AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
               string[] typeNames=controlTypes.Split(',');
               for(int i=0;i<typeNames.Length;i++){
                // Names are split on ',' and trimmed, so spaces after commas are accepted; unknown
                // names fall through the switch and add nothing.
                string typeName=typeNames[i].Trim();
                switch(typeName){
                 case "EO.Web.Menu":
                 case "EO.Web.SlideMenu":
                 case "EO.Web.TabStrip":
                 case "EO.Web.TreeView":{
                  AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
                  AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
                  AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
                  AddScriptFeature("A06CE3E0-549A-4199-8A4B-74E053E1A20A");
                  AddScriptFeature("5BD0BA49-6A13-485E-99D4-AD9A50836E3A");
                  AddScriptFeature("8D3179D3-ED55-4CC2-A25B-152E0059BE6E");
                  AddScriptFeature("810919E7-A36D-4388-8090-12ED8A627831");
                  // The four menu-family names share seven features; the slide menu, tab strip and
                  // tree view each add one more, and the plain menu adds none.
                  if(typeName=="EO.Web.SlideMenu")
                   AddScriptFeature("706366A4-7638-4082-A0B3-9F086816CE31");
                  else if(typeName=="EO.Web.TabStrip")
                   AddScriptFeature("E9C18C30-A1BA-40F9-A4DA-B51AF7E7B61D");
                  else if(typeName=="EO.Web.TreeView")
                   AddScriptFeature("63EDE0CF-A549-403B-89C1-24F48CDA546A");
                  break;
                 }
                 case "EO.Web.MultiPage":{
                  AddScriptFeature("C512F7A3-5856-4B4A-AF65-B8D642BAB5E9");
                  break;
                 }
                 case "EO.Web.Calendar":
                 // The calendar and date picker share the first three menu features and add two of
                 // their own.
                 case "EO.Web.DatePicker":{
                  AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
                  AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
                  AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
                  AddScriptFeature("4AD5CEBA-0FCB-4F63-BE9F-27A5F1AA9D65");
                  AddScriptFeature("A2A2F939-8ABC-4B8F-A8E3-94C5FC3D2DA8");
                  break;
                 }
                 case "EO.Web.Dialog":{
                  AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97");
                  AddScriptFeature("EEDAF886-DA85-4135-9A5F-A76A3C02E6EA");
                  break;
                 }
                 case "EO.Web.Uploader":{
                  // The uploader adds the same pair as the dialog, plus the progress bar feature
                  // and one more.
                  AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97");
                  AddScriptFeature("EEDAF886-DA85-4135-9A5F-A76A3C02E6EA");
                  AddScriptFeature("5ED82841-4703-47FC-8FE7-03A321780CDA");
                  AddScriptFeature("FF7E7371-EA62-4D1E-B326-4030B887EE4D");
                  break;
                 }
                 case "EO.Web.ProgressBar":{
                  AddScriptFeature("5ED82841-4703-47FC-8FE7-03A321780CDA");
                  break;
                 }
                }
               }
              }
             }
             Page page=HostControl.Page;
             string clientId=HostControl.ClientID;
             // The id field gets the value passed in, which is the callback id for a postback
             // callback and empty otherwise; the trigger field always starts empty.
             page.ClientScript.RegisterHiddenField("eo_cb_id",id);
             page.ClientScript.RegisterHiddenField(clientId+"_trigger",string.Empty);
             // A null parameter is written as an empty field.
             page.ClientScript.RegisterHiddenField(clientId+"_param",param==null?string.Empty:param);
    }
            /// <summary>
            /// Needs htmlWriter, which is set by ConfigureScripts or by Render's group path. It
            /// appends panel content after whatever HandleCallback wrote, then the SetArgs scripts,
            /// and returns the whole builder, so each buffer is read once.
            /// </summary>
            private string GetOutput(){
             if(HostControl is CallbackPanel)
              ((IContainerControl)HostControl).RenderContent(htmlWriter);
             if(extraScripts!=null){
              // Enumerates by hand and disposes the enumerator when it is disposable, the same
              // steps foreach takes.
              System.Collections.IDictionaryEnumerator enumerator=extraScripts.GetEnumerator();
              try{
               while(enumerator.MoveNext()){
                DictionaryEntry entry=(DictionaryEntry)enumerator.Current;
                htmlWriter.Write(entry.Value);
               }
              }finally{
               IDisposable disposable=enumerator as IDisposable;
               if(disposable!=null)
                disposable.Dispose();
              }
             }
             // Flushing pushes pending text from the writer chain into the builder before it is
             // read.
             htmlWriter.Flush();
             return outputBuilder.ToString();
    }
            private void RenderScript(HtmlTextWriter writer){
             // ActionCallback hosts always render their script inline and without a tag; other
             // hosts render inline only when ShouldRenderInline agrees, and always with a tag.
             bool isAction=HostControl is ActionCallback;
             bool renderInline=isAction||ShouldRenderInline(writer);
             bool renderTag=!isAction;
             ClientScripts.RenderControl(this,renderInline,renderTag,writer,null,null,"Callback","i|c");
    }
            /// <summary>
            /// Matches the view-state input only when type comes before name, as written here, and
            /// ignores case.
            /// </summary>
            private static System.Text.RegularExpressions.Regex viewStateRegex=new System.Text.RegularExpressions.Regex("<input\\s+type=\"hidden\"\\s+name=\"__VIEWSTATE\"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
            private static System.Text.RegularExpressions.Regex eventValidationRegex=new System.Text.RegularExpressions.Regex("<input\\s+type=\"hidden\"\\s+name=\"__EVENTVALIDATION\"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
            /// <summary>
            /// Lazily captures the first value attribute's content; callers start the search just
            /// past a matched input prefix.
            /// </summary>
            private static System.Text.RegularExpressions.Regex valueRegex=new System.Text.RegularExpressions.Regex("value=\\\"([\\w\\W]*?)\\\"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
            /// <summary>
            /// Groups are the opening tag, the body and the closing tag, so a rewrite can change
            /// the body alone.
            /// </summary>
            private static System.Text.RegularExpressions.Regex scriptRegex=new System.Text.RegularExpressions.Regex(@"(<script[\s\S]*?>)([\s\S]*?)(</script>)",RegexOptions.IgnoreCase|RegexOptions.Compiled);
            /// <summary>
            /// Captures the name and parameter list of a named function declaration.
            /// </summary>
            private static System.Text.RegularExpressions.Regex functionRegex=new System.Text.RegularExpressions.Regex(@"\s*?function\s+?(\w+?)\(([\s\S]*?)\)",RegexOptions.IgnoreCase|RegexOptions.Compiled);
            private static CharEscaper paramEscaper=new CharEscaper(new char[]{'&','<','>','='});
            /// <summary>
            /// Holds one host's contribution to the reply; everything is fixed at construction
            /// except RedirectLocation, which WriteResponse can overwrite.
            /// </summary>
            private class CallbackResult{
                    private ICallbackControl control;
            private string output;
            private string extraData;
            private string error;
            private string redirectLocation;
            /// <summary>
            /// True for the host whose callback was requested and false for group members.
            /// </summary>
            private bool isCallbackOwner;
            public CallbackResult(ICallbackControl control,string output,string extraData,string error,string redirectLocation,bool isCallbackOwner){
             this.control=control;
             this.output=output;
             this.extraData=extraData;
             this.error=error;
             this.redirectLocation=redirectLocation;
             this.isCallbackOwner=isCallbackOwner;
    }
            public ICallbackControl Control{
                    get{
              return control;
             }
     }
            public string Output{
                    get{
              return output;
             }
     }
            public string ExtraData{
                    get{
              return extraData;
             }
     }
            public string Error{
                    get{
              return error;
             }
     }
            public string RedirectLocation{
             get{
              return redirectLocation;
             }
             set{
              redirectLocation=value;
             }
            }
            public bool IsCallbackOwner{
                    get{
              return isCallbackOwner;
             }
     }
}
            /// <summary>
            /// Captures from "eo_culture_i=" up to its trailing marker comment, leaving out the
            /// "var " keyword.
            /// </summary>
            private static System.Text.RegularExpressions.Regex cultureInfoRegex=new System.Text.RegularExpressions.Regex(@"var\s(eo_culture_i=[\s\S]*?)//eo_culture_i",RegexOptions.Compiled);
            /// <summary>
            /// The '=' right after the name keeps this pattern from matching the "eo_culture_i"
            /// declaration.
            /// </summary>
            private static System.Text.RegularExpressions.Regex cultureRegex=new System.Text.RegularExpressions.Regex(@"var\s(eo_culture=[\s\S]*?)//eo_culture",RegexOptions.Compiled);
            /// <summary>
            /// Builds the XML reply from the recorded results and the full page HTML, then ends the
            /// request.
            /// </summary>
            private static void WriteResponse(string html,HttpResponse response,CallbackResult[] results){
             string viewState=null;
             CallbackResult owner=null;
             // Only the first owner counts; the loop stops there.
             for(int m=0;m<results.Length;m++){
              if(results[m].IsCallbackOwner){
               owner=results[m];
               break;
              }
             }
             if(owner!=null){
              // A redirect set during the callback is moved into the owner and cleared on the
              // response, so it reaches the client as a Redirect element instead of an HTTP
              // redirect.
              if(StringHelpers.IsNonEmpty(response.RedirectLocation)){
               owner.RedirectLocation=response.RedirectLocation;
               response.RedirectLocation=null;
              }
             }
             string eventValidation=null;
             // View state is sent when there is no owner or the owner still has callbacks enabled.
             if(owner==null||owner.Control.CallbackEnabled){
              Match match=viewStateRegex.Match(html);
              if(match.Success){
               // The value search starts one character past the matched prefix: for <input
               // type="hidden" name="__VIEWSTATE" id="__VIEWSTATE" value="abc" />, the first value
               // attribute after it yields "abc".
               match=valueRegex.Match(html,match.Index+match.Length+1);
               if(match.Success){
                viewState=match.Groups[1].Value;
                match=eventValidationRegex.Match(html);
                if(match.Success){
                 match=valueRegex.Match(html,match.Index+match.Length+1);
                 if(match.Success)
                  eventValidation=match.Groups[1].Value;
                }
               }
              }
             }
             string validatorScript,validatorSummaryScript,expandoScript,ajaxInitScript;
             ExtractScripts(html,out validatorScript,out validatorSummaryScript,out expandoScript,out ajaxInitScript);
             string cultureInfoCode,cultureCode;
             ExtractCulture(html,out cultureInfoCode,out cultureCode);
             // Clearing discards the page HTML that has been buffered so far, and the reply is
             // sent with status 200 as text/xml.
             response.Clear();
             response.ContentType="text/xml";
             response.StatusCode=200;
             response.Write("<Data>");
             if(owner!=null){
              if(owner.Output!=null){
               response.Write("<Output><![CDATA[");
               // Only the owner's output goes through EncodeOutput with its script rewriting;
               // every other section uses EncodeData alone.
               response.Write(EncodeOutput(owner.Output));
               response.Write("]]></Output>");
              }
             }
             if(viewState!=null){
              // When view state exists, event validation defaults to empty, so the two elements
              // always appear together.
              if(eventValidation==null)
               eventValidation=string.Empty;
              response.Write("<ViewState><![CDATA[");
              response.Write(EncodeData(viewState));
              response.Write("]]></ViewState>");
              response.Write("<EventValidation><![CDATA[");
              response.Write(EncodeData(eventValidation));
              response.Write("]]></EventValidation>");
             }
             string scriptFiles=ClientScripts.ScriptRoot;
             if(StringHelpers.IsNonEmpty(scriptFiles)){
              response.Write("<ScriptFiles><![CDATA[");
              response.Write(EncodeData(scriptFiles));
              response.Write("]]></ScriptFiles>");
             }
             if(validatorScript!=null){
              response.Write("<ValidatorScript><![CDATA[");
              response.Write(EncodeData(validatorScript));
              response.Write("]]></ValidatorScript>");
             }
             if(validatorSummaryScript!=null){
              response.Write("<ValidatorSummaryScript><![CDATA[");
              response.Write(EncodeData(validatorSummaryScript));
              response.Write("]]></ValidatorSummaryScript>");
             }
             if(expandoScript!=null){
              response.Write("<validatorExpandoScript><![CDATA[");
              response.Write(EncodeData(expandoScript));
              response.Write("]]></validatorExpandoScript>");
             }
             if(cultureInfoCode!=null)
             {
                 response.Write("<CultureCodeI><![CDATA[");
                 response.Write(EncodeData(cultureInfoCode));
                 response.Write("]]></CultureCodeI>");
             }
             if(cultureCode!=null)
             {
                 response.Write("<CultureCode><![CDATA[");
                 response.Write(EncodeData(cultureCode));
                 response.Write("]]></CultureCode>");
             }
             if(ajaxInitScript!=null){
              response.Write("<AjaxInitScript><![CDATA[");
              response.Write(EncodeData(ajaxInitScript));
              response.Write("]]></AjaxInitScript>");
             }
             if(owner!=null){
              if(owner.ExtraData!=null){
               response.Write("<ExtraData><![CDATA[");
               response.Write(EncodeData(owner.ExtraData));
               response.Write("]]></ExtraData>");
              }
             }
             if(owner!=null){
              if(owner.Error!=null){
               response.Write("<Error><![CDATA[");
               response.Write(EncodeData(owner.Error));
               response.Write("]]></Error>");
              }
             }
             if(owner!=null){
              if(owner.RedirectLocation!=null){
               response.Write("<Redirect><![CDATA[");
               response.Write(EncodeData(owner.RedirectLocation));
               response.Write("]]></Redirect>");
              }
             }
             // Every non-owner result becomes a GroupOutput keyed by its ClientID; with no owner,
             // all results land here.
             for(int m=0;m<results.Length;m++){
              if(results[m]!=owner){
               Control control=(Control)results[m].Control;
               response.Write(string.Format("<GroupOutput clientId=\"{0}\"><![CDATA[",control.ClientID));
               response.Write(EncodeData(results[m].Output));
               response.Write("]]></GroupOutput>");
              }
             }
             response.Write("</Data>");
             // Later pipeline stages are skipped, so nothing else is appended to the XML.
             HttpContext.Current.ApplicationInstance.CompleteRequest();
    }
            /// <summary>
            /// Scans every script block in the page. The AJAX init script is the body's tail from
            /// "Sys.Application.initialize();" onward, and a later match replaces an earlier one.
            /// For a block containing var Page_Validators =  new
            /// Array(document.getElementById("v1")); the validator script becomes the text after
            /// '=' up to and including the first ");", here the closing "));".
            /// </summary>
            private static void ExtractScripts(string html,out string validatorScript,out string summaryScript,out string expandoScript,out string ajaxInitScript){
             string none=null;
             ajaxInitScript=null;
             validatorScript=summaryScript=expandoScript=none;
             foreach(System.Text.RegularExpressions.Match match in scriptRegex.Matches(html)){
              if(match.Success){
               string block=match.Value;
               string body=match.Groups[2].Value;
               int initIndex=body.IndexOf("Sys.Application.initialize();");
               if(initIndex>=0)
                ajaxInitScript=body.Substring(initIndex);
               int summaryIndex=block.IndexOf("var Page_ValidationSummaries =");
               int validatorIndex=block.IndexOf("var Page_Validators =");
               // The checks use > 0 because a match starts with "<script", so a declaration can
               // never sit at index 0.
               if(summaryIndex>0||validatorIndex>0){
                if(summaryIndex>0){
                 summaryIndex+="var Page_ValidationSummaries =".Length;
                 int end=block.IndexOf(");",summaryIndex);
                 if(end>summaryIndex)
                  summaryScript=block.Substring(summaryIndex,end+2-summaryIndex);
                }
                if(validatorIndex>0){
                 validatorIndex+="var Page_Validators =".Length;
                 int end=block.IndexOf(");",validatorIndex);
                 if(end>validatorIndex)
                  validatorScript=block.Substring(validatorIndex,end+2-validatorIndex);
                }
               }else
               if(expandoScript==null){
                // MS.NET writes the validators' expando block right after Page_Validators, Mono before it
                if(Environment.Version.Major<2)
                 return;
                expandoScript=ConvertExpandoScript(match.Value);
               }
              }
             }
    }
            /// <summary>
            /// Returns the converted text only if at least one expando block is found; any line
            /// starting with "var" that is not a valid block makes the whole result null, and other
            /// lines are skipped.
            /// </summary>
            private static string ConvertExpandoScript(string script){
             int count=0;
             StringReader reader=new StringReader(script);
             StringBuilder builder=new StringBuilder();
             string line=reader.ReadLine();
             while(line!=null){
              if(line.StartsWith("var")){
               // On return, line already holds the first line after the block, or null, so the
               // loop checks it without reading again.
               if(ConvertExpandoBlock(reader,ref line,builder))
                count++;
               else
                return null;
              }else{
               line=reader.ReadLine();
              }
             }
             if(count>0)
             {
                 return builder.ToString();
             }
             return null;
    }
            /// <summary>
            /// Turns var v1 = document.all ? document.all["v1"] : document.getElementById("v1");
            /// into window["v1"]=document.all ? ..., then rewrites each following line such as
            /// v1.controltovalidate = "tb"; as window["v1"].controltovalidate = "tb";.
            /// </summary>
            private static bool ConvertExpandoBlock(TextReader reader,ref string line,StringBuilder builder){
             // Mono writes "document.all [..." and "getElementById (..."
             line=line.Replace("document.all [","document.all[").Replace("getElementById (","getElementById(");
             string prefix="document.all ? document.all[\"";
             int start=line.IndexOf(prefix);
             int end=line.IndexOf("\"]");
             // The caller passes lines that start with "var", so the prefix cannot sit at index 0.
             if(start>0)
              start+=prefix.Length;
             // Fails when the prefix or the closing quote and bracket is missing or out of order.
             if(start<0||end<start)
              return false;
             string name=line.Substring(start,end-start);
             string expected=string.Format("var {0} = {1}{0}\"] : document.getElementById(\"{0}\");",name,prefix);
             // The exact match guarantees the line starts with "var " + name + " = ", which is
             // name.Length + 7 characters and is what the Substring below skips.
             if(expected!=line.Trim())
              return false;
             string target=string.Format("window[\"{0}\"]",name);
             builder.Append(target);
             builder.Append('=');
             builder.Append(line.Substring(name.Length+7));
             builder.Append("\r\n");
             prefix=name+".";
             // The block ends at the first line not starting with the name and '.', and that line
             // stays in line for the caller.
             while((line=reader.ReadLine())!=null){
              if(!line.StartsWith(prefix))
               break;
              builder.Append(target);
              builder.Append('.');
              builder.Append(line.Substring(name.Length+1));
              builder.Append("\r\n");
             }
             return true;
    }
            /// <summary>
            /// Takes the first match of each culture pattern; a missing one leaves its output null.
            /// </summary>
            private static void ExtractCulture(string html,out string cultureInfoCode,out string cultureCode){
             cultureInfoCode=cultureCode=null;
             System.Text.RegularExpressions.Match match=cultureInfoRegex.Match(html);
             if(match!=null){
              if(match.Success){
               cultureInfoCode=match.Groups[1].Value;
              }
             }
             match=cultureRegex.Match(html);
             if(match!=null){
              if(match.Success){
               cultureCode=match.Groups[1].Value;
              }
             }
    }
            private static string EncodeData(string data){
             // The CDATA terminator is replaced before escaping, so the placeholder is what
             // appears in the escaped text.
             data=data.Replace("]]>","__EO_CDATA_CLOSE_TAG");
             data=EscapeData(data);
             return data;
    }
            /// <summary>
            /// Keeps each Uri.EscapeDataString call to at most 32000 characters. For 70000
            /// characters, chunks is 2: two full slices, then the last 6000. For exactly 64000, the
            /// final slice is empty and adds nothing.
            /// </summary>
            private static string EscapeData(string data){
             if(data.Length<32000)
              return Uri.EscapeDataString(data);
             StringBuilder builder=new StringBuilder();
             int chunks=data.Length/32000;
             for(int i=0;i<=chunks;i++){
              if(i<chunks)
               builder.Append(Uri.EscapeDataString(data.Substring(32000*i,32000)));
              else
               builder.Append(Uri.EscapeDataString(data.Substring(32000*i)));
             }
             return builder.ToString();
    }
            private static string EncodeOutput(string output){
             // NUL characters become spaces before any other step.
             output=output.Replace('\0',' ');
             output=scriptRegex.Replace(output,new MatchEvaluator(RewriteScriptBlock));
             output=EncodeData(output);
             if(!output.StartsWith("<!--dummy-->"))
              output="<!--dummy-->"+output;
             return output;
    }
            /// <summary>
            /// Keeps the opening and closing tags, rewrites each body line, and ends every body
            /// line with a newline.
            /// </summary>
            private static string RewriteScriptBlock(System.Text.RegularExpressions.Match match){
             string line=null;
             StringBuilder builder=new StringBuilder();
             StringWriter writer=new StringWriter(builder);
             writer.Write(match.Groups[1].Value);
             StringReader reader=new StringReader(match.Groups[2].Value);
             while((line=reader.ReadLine())!=null){
              line=functionRegex.Replace(line,new MatchEvaluator(RewriteFunction));
              writer.WriteLine(line);
             }
             writer.Write(match.Groups[3].Value);
             writer.Flush();
             return builder.ToString();
    }
            /// <summary>
            /// Turns function showMsg(a,b) into window["showMsg"] = function(a,b), so the function
            /// is reached through window by name; names starting with '_' are left as they are.
            /// </summary>
            private static string RewriteFunction(System.Text.RegularExpressions.Match match){
             string name=match.Groups[1].Value;
             if(name.StartsWith("_"))
              return match.Groups[0].Value;
             return string.Format("window[\"{0}\"] = function({1})",name,match.Groups[2].Value);
    }
            /// <summary>
            /// Removes query parameters whose names start with "eo_cb_":
            /// "p.aspx?a=1&amp;eo_cb_id=x&amp;b=2" becomes "p.aspx?a=1&amp;b=2", and a trailing one
            /// turns "p.aspx?a=1&amp;eo_cb_id=x" into "p.aspx?a=1&amp;".
            /// </summary>
            public void SetState(string url){
             const string pattern="eo_cb_[\\s\\S]+?=[\\s\\S]*?";
             url=new System.Text.RegularExpressions.Regex(pattern+"&").Replace(url,string.Empty);
             url=new System.Text.RegularExpressions.Regex(pattern+"$").Replace(url,string.Empty);
             // Render later passes the stored URL as the owner result's redirect location.
             redirectUrl=url;
    }
            /// <summary>
            /// Null unless this host is the callback target; otherwise a new object with the parsed
            /// trigger and parameter is built on every read.
            /// </summary>
            public CallbackTrigger Trigger{
                    get{
              if(!IsCallbackActive)
               return null;
              ICallbackControl callbackControl=(ICallbackControl)HostControl;
              return new CallbackTrigger(triggerId,callbackParam);
             }
     }
            /// <summary>
            /// Acts only on form-posted callback ids outside handler URLs; any exception while
            /// reading the request ends it quietly. A 302 response is rewritten as a 200 XML reply
            /// holding a Redirect element.
            /// </summary>
            internal static void HandleCallbackRedirect(HttpApplication application){
             if(application==null||application.Request==null)
              return;
             try{
              if(StyleRequest.IsHandlerUrl(application.Request.RawUrl))
               return;
              if(!StringHelpers.IsNonEmpty(application.Request.Form["eo_cb_id"]))
               return;
             }catch{
              return;
             }
             HttpResponse response=application.Response;
             if(response.StatusCode==302){
              string location=response.RedirectLocation;
              // Cookies are copied out before ClearHeaders and appended again afterwards so they
              // still reach the client.
              HttpCookie[] cookies=new HttpCookie[response.Cookies.Count];
              response.Cookies.CopyTo(cookies,0);
              response.ClearContent();
              response.ClearHeaders();
              foreach(HttpCookie cookie in cookies){
               response.AppendCookie(cookie);
              }
              response.ContentType="text/xml";
              response.StatusCode=200;
              response.Write("<Data>");
              response.Write("<Redirect><![CDATA[");
              response.Write(EncodeData(location));
              response.Write("]]></Redirect>");
              response.Write("</Data>");
             }
    }
            /// <summary>
            /// Scripts are emitted when GetOutput runs, so calls after that are not included;
            /// wrapping adds a JavaScript script tag with commented CDATA guards.
            /// </summary>
            public void SetArgs(string key,string script,bool wrapInScriptTag){
             if(extraScripts==null)
              extraScripts=new Hashtable();
             if(wrapInScriptTag)
              script="\r\n<script type=\"text/javascript\">\r\n//<![CDATA[\r\n"+script+"\r\n//]]>\r\n</script>";
             extraScripts[key]=script;
    }
            /// <summary>
            /// Null when no prerender handler or no manager is available.
            /// </summary>
            public static ICallbackControl CurrentCallbackControl{
                    get{
              RenderHookManager handler=WebControlAdapter.GetPrerenderHandler();
              if(handler==null)
               return null;
              CallbackManager manager=handler.GetRenderSettings(false);
              if(manager==null)
               return null;
              return manager.CurrentControl;
             }
     }
            /// <summary>
            /// Shared collector of callback results; it reports a callback only once an owner has
            /// been recorded as the current control.
            /// </summary>
            internal class CallbackManager:IValidatable{
                    private ICallbackControl currentControl;
            public string CallbackName{
                    get{
               return "Callback/CallbackPanel";
              }
     }
            /// <summary>
            /// Wires up the triggers of every callback host in the list, which throws if a trigger
            /// control is missing, and returns whether an owner exists.
            /// </summary>
            public bool Validate(ArrayList controls){
             foreach(Control control in controls){
              PrepareTriggers(control);
             }
             return currentControl!=null;
    }
            /// <summary>
            /// Returning false leaves the page output untouched.
            /// </summary>
            public bool WriteTo(HttpResponse response,string html){
             if(currentControl!=null){
              CallbackRenderer.WriteResponse(html,response,(CallbackResult[])results.ToArray(typeof(CallbackResult)));
              return true;
             }
             return false;
    }
            string IValidatable.Name{
                    get{
              return CallbackName;
             }
     }
            bool IValidatable.Validate(ArrayList controls){
             return Validate(controls);
    }
            bool IValidatable.WriteTo(HttpResponse response,string html){
             return WriteTo(response,html);
    }
            /// <summary>
            /// Trigger IDs are resolved in the host's naming container.
            /// </summary>
            private void PrepareTriggers(Control control){
             if(control is ICallbackControl){
              Control namingContainer=control.NamingContainer;
              CallbackTriggerCollection triggers=((ICallbackControl)control).Triggers2;
              foreach(CallbackTrigger trigger in triggers){
               Control triggerControl=namingContainer.FindControl(trigger.ControlID);
               if(triggerControl==null)
                throw new HttpException(string.Format("Trigger control '{0}' for Callback '{1}' does not exist.",trigger.ControlID,control.ID));
               EnableAutoPostBack(triggerControl);
              }
             }
    }
            /// <summary>
            /// Check boxes and list controls get AutoPostBack; other control types are left
            /// unchanged.
            /// </summary>
            private void EnableAutoPostBack(Control control){
             if(control is CheckBox){
              CheckBox checkBox=(CheckBox)control;
              checkBox.AutoPostBack=true;
              if(checkBox is RadioButton){
               // A checked radio button also gets an onclick postback, so clicking it again still
               // posts back, with validation group settings carried over when it causes
               // validation.
               if(checkBox.Checked){
                PostBackOptions options=new PostBackOptions(checkBox,string.Empty);
                if(checkBox.CausesValidation){
                 options.PerformValidation=true;
                 options.ValidationGroup=checkBox.ValidationGroup;
                }
                checkBox.Attributes["onclick"]=checkBox.Page.ClientScript.GetPostBackEventReference(options);
                return;
               }
              }
             }else if(control is ListControl){
              ((ListControl)control).AutoPostBack=true;
             }
    }
            /// <summary>
            /// Results are kept in call order; WriteResponse treats the first owner as the owner.
            /// </summary>
            public void AddCallback(ICallbackControl control,string output,string extraData,string error,string redirectLocation,bool isCallbackOwner){
             results.Add(new CallbackResult(control,output,extraData,error,redirectLocation,isCallbackOwner));
    }
            public ICallbackControl CurrentControl{
                    get{
               return currentControl;
              }
              set{
               currentControl=value;
              }
     }
            private ArrayList results=new ArrayList();
}
            public CallbackRenderer():base(){
}
}
}
