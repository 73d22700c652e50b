using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;

using App.Internal;
namespace VELTELIX.Web
{
    /// <summary>
    /// PageView represents a page in a <see cref="MultiPage"/> control.
    /// </summary>
    [PersistChildren(true)]
    [Designer(typeof(PageViewDesigner))]
    [ParseChildren(false)]
    [Description("PageView represents a page in a MultiPage control.")]
    [ToolboxData(@"<{0}:PageView runat=""server"" Width=""100%""></{0}:PageView>")]
    [ToolboxBitmap(typeof(PageView), "PageView.bmp")]
    public class PageView : WebControl, IProcessor
    {
        private bool _isPrefill;
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="PageView"/> class.
        /// </summary>
        public PageView()
            : base(HtmlTextWriterTag.Table, typeof(IStyledRenderer))
        {
        }

        /// <summary>
        /// Outputs control content to a provided HtmlTextWriter output stream.
        /// </summary>
        /// <param name="writer">
        /// An <see cref="HtmlTextWriter"/> that represents the output stream
        /// to render HTML content on the client.
        /// </param>
        protected override void Render(HtmlTextWriter writer) 
        {
            this.AddAttributesToRender(writer);

            if (this.ID == null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }


            if (_isPrefill)
            {
                writer.AddStyleAttribute("display", "none");
            }


            writer.AddAttribute("border", "0");
            writer.AddAttribute("cellpadding", "0");
            writer.AddAttribute("cellspacing", "0");


            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    {
                        this.RenderContents(writer);
                    }
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        void IProcessor.Process()
        {
            _isPrefill = true;
        }
    }
}
