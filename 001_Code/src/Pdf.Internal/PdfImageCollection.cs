/*
 * Collects the images of a PDF document by scanning every object returned by the document core.
 * Only dictionaries with type XObject and subtype Image are kept, and each is cast to a stream and
 * wrapped as a PdfImage added here.
 */
using Pdf.Internal;
using VELTELIX.Base;

namespace Pdf.Internal {
	public class PdfImageCollection : BaseObjectCollection<VELTELIX.Pdf.Drawing.PdfImage>, ITreeNode {
		VELTELIX.Pdf.PdfDocument document;

		internal PdfImageCollection( VELTELIX.Pdf.PdfDocument doc )
			: base( doc ) {
			document = doc;
			foreach ( PdfObject2 obj in doc.GetDocumentImpl().Core.hske() ) {
				PdfDictionary dict = obj as PdfDictionary;
				if ( dict == null ) {
					continue;
				}
				if ( dict.TypeName != "XObject" || dict.SubtypeName != "Image" ) {
					continue;
				}
				VELTELIX.Pdf.Drawing.PdfImage image = new VELTELIX.Pdf.Drawing.PdfImage( (PdfStream)dict );
				this.Add( image );
			}
		}
	} // class
} // ns
