/*
 * Event data carrying one PdfFormXObject, fixed at construction and exposed through Node.
 */
using System;

namespace Pdf.Internal{
	public class DocumentNodeEventArgs:EventArgs {
		private PdfFormXObject node;

		/// <summary>
		/// Stores the node as given, with no null check.
		/// </summary>
		public DocumentNodeEventArgs(PdfFormXObject node) {
			this.node = node;
		}

		public PdfFormXObject Node {
			get {
				return this.node;
			}
		}
	}
}
