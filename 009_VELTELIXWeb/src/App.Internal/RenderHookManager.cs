/*
 * Intercepts an ASP.NET page's rendering so its finished HTML can be handed to another output,
 * such as PDF conversion, instead of or besides the normal response. RenderHookManager hooks the
 * page's PreRender, swaps in its own render delegate, renders the page into a string and offers it
 * to the first registered renderer whose Validate accepts the registered controls. PdfRenderer,
 * once attached, replaces the response filter with an in-memory capture stream. When that filter
 * is closed, the converter receives the stored HTML and the original filter, and the captured
 * bytes are written through if it declines.
 */
using System;
using System.Windows.Forms;
using Control = System.Web.UI.Control;
using System.IO;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Reflection;
using VELTELIX;
using App.Internal;

namespace App.Internal
{ 
	internal class RenderHookManager
	{ 
		private Page page;

		private PdfRenderer pdfRenderer;
		private CallbackRenderer.CallbackManager callbackManager;
		/// <summary>
		/// Order matters: the first renderer created is offered the output first, and its Name
		/// appears in the PreRender error.
		/// </summary>
		private ArrayList renderers = new ArrayList();
		/// <summary>
		/// RegisterControl deduplicates entries; the list is passed to each renderer's Validate.
		/// </summary>
		private ArrayList controls = new ArrayList();
		
		public RenderHookManager( Page pg )
		{ 
			page = pg;
			// Subscribing here means the manager must be constructed before the page's PreRender
			// fires, or no hook is installed.
			page.PreRender += new EventHandler( OnPreRender );
		}

		/// <summary>
		/// Lazily creates the renderer and adds it to the list once; with create false it returns
		/// null until something has created it.
		/// </summary>
		public PdfRenderer GetPdfRenderer( bool create )
		{ 
			if ( pdfRenderer == null && create ) 
			{ 
				pdfRenderer = new PdfRenderer();
				renderers.Add( pdfRenderer );
			}
			return pdfRenderer;
		}

		public CallbackRenderer.CallbackManager GetRenderSettings( bool create )
		{ 
			if ( callbackManager == null && create ) 
			{ 
				callbackManager = new CallbackRenderer.CallbackManager();
				renderers.Add( callbackManager );
			}
			return callbackManager;
		}

		public void RegisterControl( Control ctl )
		{ 
			if ( !controls.Contains( ctl ) )
			{ 
				controls.Add( ctl );
			}
		}

		private void OnPreRender( object sender , EventArgs e )
		{
			// Mono's System.Web names the method HasRenderMethodDelegate
			bool hasRenderDelegate = 
				(bool)typeof( Control ).InvokeMember( 
				typeof( Control ).GetMethod( "HasRenderDelegate" , BindingFlags.Instance | BindingFlags.NonPublic ) != null ? "HasRenderDelegate" : "HasRenderMethodDelegate" , 
				BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod , 
				null , page , new object []{ } );
			// A render delegate already on the page means inline code blocks sit outside the form;
			// replacing it with RenderPage would drop that output, so the request fails instead.
			if ( hasRenderDelegate )
			{ 
				throw new Exception( string.Format( 
					@"This page contains one or more code rendering blocks (<%=...%>) outside of the server side form or head element. This does not work with VELTELIX.Web {0} control. Please consider moving the code rendering blocks into the form/head element and make sure they have runat=""server"" attribute, or use a server/user control instead." , 
					((IValidatable)renderers[0]).Name ) );
			}

			page.SetRenderMethodDelegate( 
				new System.Web.UI.RenderMethod( RenderPage ) );
		}

		private void RenderPage( HtmlTextWriter w , Control ctl )
		{ 
			// Record up the rendered output.
			StringBuilder all = new StringBuilder();
			StringWriter dstW = new StringWriter( all ); 
			HtmlTextWriter horW = new HtmlTextWriter( dstW );
	
			// Clearing the delegate first lets RenderControl below render the page normally
			// instead of re-entering RenderPage.
			page.SetRenderMethodDelegate( null );

			IValidatable sw = null;
			// Validate runs before rendering, and the first renderer that accepts wins.
			foreach ( IValidatable oxe in renderers )
			{ 
				if ( oxe.Validate( controls ) )
				{ 
					sw = oxe;
					break;
				}
			}

			page.RenderControl( horW );
			horW.Flush();
			dstW.Flush();
			string s = all.ToString();

			// With no accepting renderer, or when WriteTo returns false, the HTML goes to the
			// original writer unchanged.
			if ( sw == null || !sw.WriteTo( page.Response , s ) )
			{ 
				w.Write( s );
			}
		}
	}

	internal class PdfRenderer : IValidatable
	{ 
		private VELTELIX.Web.ASPXToPDF converter;
		private Stream originalFilter;
		private CaptureStream captureStream;
		private string html;

		// Name of the responder.
		public string Name { get { return "ASPXToPDF" ; } }
		
		public bool Validate( ArrayList controls )
		{ 
			// A renderer only accepts the output after Attach has set a converter.
			return converter != null;
		}

		public void Attach( VELTELIX.Web.ASPXToPDF pdf )
		{ 
			converter = pdf;

			if ( CallbackRenderer.IsCallbackFor( pdf ) )
			{ 
				throw new Exception( "Can not render as PDF because the current request is a callback from an VELTELIX Callback/CallbackPanel control. Please change your code so that the triggering control triggers a regular post back." );
			}

			object sm = FindScriptManager( pdf.Page );
			if ( sm != null )
			{
				Type tp = sm.GetType();
				PropertyInfo pi = tp.GetProperty( "IsInAsyncPostBack" );
				bool restrictRendering = (bool)pi.GetValue( sm , null );
				if ( restrictRendering )
				{ 
					throw new Exception( 
						@"Can not render as PDF because the current request is an ASP.NET AJAX callback. Please change your code so that the triggering control triggers a regular post back." );
				}
			}


			// Capture the response output.
			HttpResponse rs = HttpContext.Current.Response;
			// The original filter is kept so OnCaptureClosed can still send output to the client.
			originalFilter = rs.Filter;
			this.captureStream = new CaptureStream( this );
			rs.Filter = this.captureStream;
		}

		// Find the ScriptManager in the tree.
		private object FindScriptManager( Control ctl )
		{
			// Matching by type name and reading IsInAsyncPostBack by reflection avoids a
			// compile-time reference to the AJAX types.
			if ( ctl.GetType().FullName == "System.Web.UI.ScriptManager" )
			{ 
				return ctl;
			}
			if ( ctl.HasControls() ) 
			{ 
				foreach ( Control ctl2 in ctl.Controls )
				{ 
					object sm = FindScriptManager( ctl2 );
					if ( sm != null )
					{ 
						return sm;
					}
				}
			}
			return null;
		}

		public bool WriteTo( HttpResponse rs , string txt )
		{ 
			this.html = txt;

			HttpRequest req = HttpContext.Current.Request;

			BrowserProfile profile = new 
				BrowserProfile( req );
			
			((IArchiveWriter)converter).Write( profile );
			// Returning false makes RenderPage still write the HTML, which then flows into the
			// capture filter.
			return false;
		}

		private void OnCaptureClosed( byte[] data )
		{ 
			// If SaveFile reports false, the captured response bytes are forwarded through the
			// original filter as-is.
			if ( !((IArchiveWriter)converter).SaveFile( html , originalFilter ) )
			{ 
				this.originalFilter.Write( data , 0 , data.Length ); 
			}
		}


		private class ByteSegment
		{
			private byte[] bytes;
			private int offset;
			private int count;

			public ByteSegment( byte[] data , int start , int length )
			{
				this.bytes = data;
				this.offset = start;
				this.count = length;
			}

			public byte[] Bytes { get { return this.bytes; } }
			public int Offset { get { return this.offset; } }
			public int Count { get { return this.count; } }
		}

		private class CaptureStream : MemoryStream
		{ 
			private PdfRenderer owner;

			public CaptureStream( PdfRenderer p )
			{ 
				this.owner = p;
			}

			public override void Close()
			{
				base.Close();
				// MemoryStream.ToArray still returns the written bytes after Close, so the owner
				// receives the whole captured response.
				owner.OnCaptureClosed( this.ToArray() );
			}
		}
	}
}
