/*
 * Holds a PdfPath's subpaths, keeping that path as the collection's owner, which the Path property
 * casts back.
 */
using Pdf.Internal;
using VELTELIX.Base;

namespace VELTELIX.Pdf.Drawing {
	public class PdfSubPathCollection : BaseObjectCollection<PdfSubPath> {
		internal PdfSubPathCollection( PdfPath path )
			: base( path ) {
		}

		[System.ComponentModel.Browsable( false )]
		public PdfPath Path {
			get { return (PdfPath)this.Owner; }
		}
	} // class
}
