/*
 * Turns linked content into clickable link annotations. The target is, in order of preference,
 * another content element's destination, a URI, or a file to launch; with none set, nothing is
 * emitted. Each rectangle of each page run gets its own annotation on that run's page, so a link
 * wrapped across lines or pages stays clickable wherever it appears.
 */
using System;
using System.Drawing;
using VELTELIX.Pdf.Contents;
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
    public class AcmLink
        : AcmContent
    {
        /// <summary>
        /// useNewWindow only affects the file launch target.
        /// </summary>
        AcmContent targetContent; string targetUri; string targetFile; bool useNewWindow;
        public AcmLink(params AcmContent[] children)
            : base(children) { }
        public AcmContent TargetContent { get { return targetContent; } set { targetContent = value; } }
        public string TargetUri { get { return targetUri; } set { targetUri = value; } }
        public string TargetFile { get { return targetFile; } set { targetFile = value; } }
        public bool UseNewWindow { get { return useNewWindow; } set { useNewWindow = value; } }
        protected override bool SetProperty(string name, object value)
        {
            if (name == "TargetContent")
            {
                TargetContent = (AcmContent)(value);
                return true;
            }
            if (name == "TargetUri")
            {
                TargetUri = (string)(value);
                return true;
            }
            if (name == "TargetFile")
            {
                TargetFile = (string)(value);
                return true;
            }
            if (name == "UseNewWindow")
            {
                UseNewWindow = (bool)(value);
                return true;
            }
            return base.SetProperty(name, value);
        }
        internal override void EmitAnnotation(ContentRenderNode node)
        {
            if (((targetContent == null) && String.IsNullOrEmpty(targetUri) && String.IsNullOrEmpty(targetFile))) { return; }
            PdfAction action = null; PdfDestination destination = null;
            // A destination wins over a URI, and a URI wins over a file, even when several are
            // set.
            if ((targetContent != null)) { destination = targetContent.CreateDestination(); }
            else
            {
                if ((!(String.IsNullOrEmpty(targetUri)))) { action = new PdfUriAction(targetUri); }
                else { action = new PdfLaunchAction(targetFile, useNewWindow); }
            }
            CellBorderBuilder[] runs = node.GetPageRuns();
            if (runs == null) { return; }
            CellBorderBuilder[] items = runs;
            for (int i = 0; i < items.Length; i = (i + 1))
            {
                CellBorderBuilder run = items[i];
                PdfPage page = run.Context.Page;
                RectangleF[] rectangles = run.GetRectangles();
                for (int j = 0; (j < rectangles.Length); j = (j + 1))
                {
                    RectangleF rectangle = rectangles[j];
                    RectangleF bounds = run.Context.ConvertToUnits(rectangle);
                    // Moves the origin to the opposite horizontal edge and negates the height: Y
                    // 100 with height 20 becomes Y 120 with height -20.
                    bounds = new RectangleF(bounds.X, bounds.Y + bounds.Height, bounds.Width, -bounds.Height);
                    // The same action or destination object is shared by every annotation of this
                    // link.
                    PdfLinkAnnotation link = new PdfLinkAnnotation(bounds, action, destination, null);
                    page.GetAnnotations().Add(link);
                }
            }
        }
    }
}
