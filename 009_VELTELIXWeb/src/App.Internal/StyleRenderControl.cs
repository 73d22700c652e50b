/*
 * Renders a start-tag fragment, optional attribute text, a closing '>', the child controls and
 * then the end tag. The attribute text is either set directly or produced by having an
 * IStyledRenderer write an ElementStyle into an in-memory HtmlTextWriter.
 */
using System;
using System.IO;
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace App.Internal
{
	internal class StyleRenderControl : System.Web.UI.Control
	{
		private string start_tag_;
		private string end_tag_;
		private string content_;

		public StyleRenderControl(string start_tag, string end_tag)
		{
			start_tag_ = start_tag;
			end_tag_ = end_tag;
		}

		public void SetStyleAttributes(string content)
		{
			content_ = content;
		}

		/// <summary>
		/// The writer chain only collects text in sb; both flushes run before reading it so nothing
		/// buffered is lost from content_.
		/// </summary>
		public void CaptureStyle(IStyledRenderer dynamicCss , VELTELIX.Web.ElementStyle style )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.IO.StringWriter sw = new System.IO.StringWriter( sb );
			System.Web.UI.HtmlTextWriter sr = new System.Web.UI.HtmlTextWriter( sw );			
			dynamicCss.ApplyElementStyle(sr , style );
			sr.Flush();
			sw.Flush();
			content_ = sb.ToString();
		}

		protected override void Render(HtmlTextWriter writer)
		{
			string s = start_tag_;
			// The start tag must omit its closing '>', which Render adds after the attributes; a
			// {client_id} placeholder becomes this control's ClientID.
			if (s.IndexOf("{client_id}") >= 0)
			{
				s = s.Replace("{client_id}", ClientID); 
			}

			writer.Write( s );
			if (!string.IsNullOrEmpty(content_))
			{
				writer.Write(" ");
				writer.Write(content_);
			}
			writer.Write(">");

			RenderChildren(writer);

			writer.Write(end_tag_);
		}
	}
}
