/*
 * Collects HTML written through HtmlWriter in a string buffer. Reset flushes both writers and
 * returns the text gathered so far, or null before any buffer exists. With recreate true it starts
 * a fresh buffer and writer; with false the old ones stay.
 */
using VELTELIX;
using App.Internal;

namespace App.Internal
{
	internal class HtmlBuffer
	{
		public HtmlBuffer()
		{
			Reset();
		}

		private System.Text.StringBuilder builder;
		private System.IO.StringWriter stringWriter; 
		private System.Web.UI.HtmlTextWriter htmlWriter; 

		public System.Web.UI.HtmlTextWriter HtmlWriter 
		{ 
			get
			{
				return htmlWriter;
			}
		}

		public string Reset() 
		{ 
			return Reset( true );
		}

		internal string Reset( bool recreate ) 
		{ 
			string _out = null;
			if ( builder != null ) 
			{ 
				htmlWriter.Flush();
				stringWriter.Flush();
				_out = builder.ToString();
			}
			if ( recreate ) 
			{ 
				builder = new System.Text.StringBuilder();
				stringWriter = new System.IO.StringWriter( builder );
				htmlWriter = new System.Web.UI.HtmlTextWriter( stringWriter ); 
			}
			return _out;
		}
	}
}
