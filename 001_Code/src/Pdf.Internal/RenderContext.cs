/*
 * Holds the state for one rendering pass. One constructor takes a page and a GDI+ Graphics target
 * and builds a device matrix mapping PDF units to pixels; the other takes only a FontManager
 * content source. Both constructors open a GraphicsState scope that Dispose closes, so each
 * context must be disposed to end its scope.
 */
using System;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal {
	internal class RenderContext : IDisposable {
		IDisposable scope;
		FontManager source;
		VELTELIX.Pdf.PdfPage page;
		System.Drawing.Graphics graphics;
		VELTELIX.Pdf.Drawing.PdfMatrix deviceMatrix;
		VELTELIX.Pdf.Drawing.PdfMatrix currentMatrix;

		public RenderContext( VELTELIX.Pdf.PdfPage page, System.Drawing.Graphics graphics, System.Drawing.SizeF size ) {
			scope = GraphicsState.BeginScope();
			this.graphics = graphics;
			this.page = page;
			VELTELIX.Pdf.Drawing.PdfMatrix matrix = new VELTELIX.Pdf.Drawing.PdfMatrix();
			int dpi = page.RasterScale;
			// PDF units are 1/72 inch, so a RasterScale of 1 on a 96 DPI target gives a factor of
			// 96/72 ≈ 1.33 per axis; RasterScale multiplies that factor.
			matrix.Scale( dpi * graphics.DpiX / 72f, dpi * graphics.DpiY / 72f );
			matrix.Translate( 0, this.page.MediaBox.Height );
			// Together with the translation by the media box height, this turns PDF's bottom-up y
			// axis into the device's top-down y axis.
			matrix.FlipY();
			deviceMatrix = matrix;
		}

		public RenderContext( FontManager source ) {
			scope = GraphicsState.BeginScope();
			this.source = source;
		}

		public bool HasContentSource { get { return source != null; } }

		public VELTELIX.Pdf.PdfPage Page { get { return page; } }

		public FontManager Source { get { return source; } }

		public System.Drawing.Drawing2D.Matrix DeviceMatrix { get { return (System.Drawing.Drawing2D.Matrix)deviceMatrix; } }

		public GraphicsState DefaultScope { get { return GraphicsState.Current; } }

		public System.Drawing.Graphics GraphicsTarget { get { return graphics; } }

		public VELTELIX.Pdf.Drawing.PdfMatrix CurrentMatrix { get { return currentMatrix; } set { currentMatrix = value; } }

		public void Dispose() { scope.Dispose(); }
	} // class
} // ns
