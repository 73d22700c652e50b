using System;
using System.Web.UI;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>Members the renderers of 009 issue 14 (tool bar, tool tip, containers, AJAX controls) call.</summary>
    internal partial class WebControlAdapter
    {
        /// <summary>Whether the control's client script is to be written (= PrepareRender).</summary>
        protected bool IsDesignerMode(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        /// <summary>Same as IsDesignerMode.</summary>
        protected bool NeedClientSide(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        /// <summary>Writes an element style's class and style attributes into the open tag of an item.</summary>
        protected void RenderINPUTTag(HtmlTextWriter writer, ElementStyle style, bool designMode)
        {
            WriteStyle(writer, style, true, null);
        }
    }
}
