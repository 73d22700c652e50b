/*
 * Buffers HTML and copies it into the target writer on Dispose, so text written inside a using
 * block reaches the target as one piece at the end.
 */
using VELTELIX;
using App.Internal;

namespace App.Internal
{
	internal class HtmlBufferScope : System.IDisposable
	{
		private System.Web.UI.HtmlTextWriter target;
		private HtmlBuffer buffer;

		public HtmlBufferScope( System.Web.UI.HtmlTextWriter writer )
		{
			target = writer;
			buffer = new HtmlBuffer();
		}

		public System.Web.UI.HtmlTextWriter HtmlWriter 
		{ 
			get
			{
				return buffer.HtmlWriter;
			}
		}

		public void Dispose() 
		{
			string s = buffer.Reset( false );
			target.Write( s );
		}
	}
}
