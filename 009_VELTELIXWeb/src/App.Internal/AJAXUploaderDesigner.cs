/*
 * Supplies design-time HTML for the AJAXUploader control. Outside template mode it shows the
 * control's fallback content followed by the powered-by markup. In template mode it builds a
 * default LayoutTemplate: a fixed-width table of placeholders, a progress bar and buttons. Changes
 * to the component go first to the shared property filter host, which can stop the base handling.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System.ComponentModel.Design;
	using VELTELIX.Web;

    // Design-time helper class for VELTELIX.Web.AJAXUploader
    internal class AJAXUploaderDesigner : ControlFrameDesigner
    {
        public override string GetDesignTimeHtml()
        {
            string htm = ControlDesignerBase.GetPoweredByHtml();
            AJAXUploader aup = this.Component as AJAXUploader;
            if (aup != null)
            {
                if (!this.InTemplateMode)
                {
                    // The fallback content comes first and the powered-by markup is appended after
                    // it.
                    string renderHtm = aup.GetFallbackContent() + htm;
                    return renderHtm;
                }
            }

            return base.GetDesignTimeHtml();
        }

        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // A true result means the filter host has handled the change, so the base designer
            // does not see it.
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
            {
                return;
            }

            base.OnComponentChanged(sender, ce);
        }

        protected override string GetTemplateHtml(string templateName)
        {
            AJAXUploader control = this.Component as AJAXUploader;
            if (control == null)
            {
                // Returning null here means no template markup can be built when the component is
                // not an AJAXUploader.
                return null;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Any template name other than LayoutTemplate falls through and returns an empty
            // string.
            if (templateName == "LayoutTemplate")
            {
                // The table width follows the control's Width, so the template scales with the
                // control.
                sb.Append(string.Format("<table border=\"0\" cellpadding=\"2\" cellspacing=\"0\" width=\"{0}\">",
                    control.Width));

                sb.Append(@"
<tr>
	<td>
		<asp:PlaceHolder runat=""server"" id=""InputPlaceHolder"">Input Box Place Holder</asp:PlaceHolder>
	</td>
</tr>");

                sb.Append(string.Format(@"
<tr>
	<td align=""right"">
		{0}
	</td>
</tr>",
GetButtonHtml(control, "UploadButton", "Upload")));

                sb.Append(@"
	<tr>
		<td>
			<eo:ProgressBar runat=""server"" id=""ProgressBar"" ControlSkinID=""Windows_XP"" />
		</td>
	</tr>");

                sb.Append(@"
	<tr>
		<td>
			<asp:PlaceHolder runat=""server"" id=""ProgressTextPlaceHolder"">
			Progress Text Place Holder
			</asp:PlaceHolder>
		</td>
	</tr>");

                sb.Append(string.Format(@"
	<tr>
		<td align=""right"">
		{0}
		</td>
", GetButtonHtml(control, "CancelButton", "Cancel")));

                sb.Append(@"
	<tr>
		<td>
			<asp:PlaceHolder runat=""server"" id=""PostedFilesPlaceHolder"">
				Posted Files Place Holder
			</asp:PlaceHolder>
		</td>
	</tr>");

                sb.Append(string.Format(@"
	<tr>
		<td align=""right"">
			{0}
		</td>
	</tr>",
GetButtonHtml(control, "DeleteButton", "Delete Selected Files")));

                sb.Append("</table>");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The button kind follows UseLinkButton: for id "UploadButton", text "Upload" and
        /// UseLinkButton false, the result is &lt;asp:Button runat="server" ID="UploadButton"
        /// Text="Upload" /&gt;.
        /// </summary>
        string GetButtonHtml(AJAXUploader design, string id, string displayText)
        {
            string html = "<asp:{0} runat=\"server\" ID=\"{1}\" Text=\"{2}\" />";

            return string.Format(html,
                design.UseLinkButton ? "LinkButton" : "Button",
                id,
                displayText);
        }
    }
}
