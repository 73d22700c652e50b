/*
 * Adapts a file explorer holder control: it registers script features the same way as the explorer
 * adapter but no CSS, and renders only the "ExplorerHolder" client script, passing its escaped tag
 * name and no script includes.
 */
using System.Web;
using System.Web.UI;
using VELTELIX.Web;

namespace App.Internal{
    internal class FileExplorerHolderAdapter : WebControlAdapter , ISplitRenderer, IStyledRenderer {
        private VELTELIX.Web.FileExplorerHolder HolderControl{
            get{return (VELTELIX.Web.FileExplorerHolder)this.HostControl ;}
        }

        protected override void ConfigureScripts(){
            base.ConfigureScripts();

            if(DesignerServices.PropertyFilterHost.IsAttached(HostControl) && DesignerServices.ActiveRenderHost.Output == null)return;
                        
            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("55479745-BE33-4ABB-B04F-E091F91BC98C");
        }
	
        /// <summary>
        /// The tagName argument is replaced by the escaped result of GetTagName(), and false is
        /// passed so no script includes are written here.
        /// </summary>
        public void Render(HtmlTextWriter writer , string tagName){

            string scriptBuffer = GetScriptBuffer();
            tagName = ScriptEscaper.Escape(GetTagName());
            ClientScripts.RenderControl(this , false , false, writer , null , tagName , "ExplorerHolder" , scriptBuffer );
        }
    }
}
