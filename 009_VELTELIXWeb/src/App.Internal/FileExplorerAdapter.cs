/*
 * Adapts a file explorer control: it registers its CSS and script features, renders the panel's
 * header, content and footer followed by the "Explorer" client script, and points every nested
 * toolbar at the explorer's client id. GetCallbackScript creates a new non-caching callback under
 * the explorer for each handler. ApplyPostback splits a posted "a|b" value into a pair for the
 * control.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELTELIX.Web;
using Control = System.Web.UI.Control;

namespace App.Internal{
    internal class FileExplorerAdapter : WebControlAdapter , ICallbackRenderer, IStyledRenderer {
        private VELTELIX.Web.FileExplorer ExplorerControl{
            get{return (VELTELIX.Web.FileExplorer)this.HostControl ;}
        }

        protected override void ConfigureScripts(){
            base.ConfigureScripts();

            // Skips CSS and script registration when the designer filter is attached and there is
            // no render output.
            if(DesignerServices.PropertyFilterHost.IsAttached(HostControl) && DesignerServices.ActiveRenderHost.Output == null)return;
           
            RenderCssFile(ExplorerControl , false);
            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("55479745-BE33-4ABB-B04F-E091F91BC98C");
        }
	

        public void Render(HtmlTextWriter  writer){
        
            IPanelControl panel;
            panel = ExplorerControl;
            panel.RenderHeader(writer);
            panel.RenderContent(writer);
            panel.RenderFooter(writer);
            bool includesRendered =this.RenderScriptIncludes(writer);
            string scriptBuffer = GetScriptBuffer();
            ClientScripts.RenderControl(this , includesRendered , true , writer , null , null , "Explorer" , scriptBuffer );        
        }

        public void Subscribe(){
            this.BindToolBars(this.ExplorerControl );
        }

        /// <summary>
        /// Recurses through every child, so toolbars at any depth get the explorer's client id as
        /// their owner.
        /// </summary>
        private void BindToolBars(Control ctrl){
        
            if( ctrl is ToolBar){
                ToolBar tb = (ToolBar)ctrl;
                tb.OwnerClientId = HostControl.ClientID;
            }
        
        
            foreach(Control c in ctrl.Controls){
                this.BindToolBars(c);
            }
        }
    

        /// <summary>
        /// Each call adds a new callback and returns its ClientID. Calls are not shared the way the
        /// editor shares its single format callback.
        /// </summary>
        public string GetCallbackScript(CallbackEventHandler handler){
            Callback call = new ActionCallback();
            ExplorerControl.Controls.Add(call);
            call.EnableCache = false;
            call.Execute += handler;
            return call.ClientID;
        }

        protected override void ApplyPostback(StateEntry entry){
            string parameter = entry.Value;
            // Empty values are ignored. Only the first two parts are used, so "x|y|z" results in
            // SetPair("x", "y").
            if(StringHelpers.IsNonEmpty(parameter)){
                string[] sa = parameter.Split('|');
                ((IPairTarget)ExplorerControl).SetPair(sa[0] , sa[1]);
            }
        }
    }
}
