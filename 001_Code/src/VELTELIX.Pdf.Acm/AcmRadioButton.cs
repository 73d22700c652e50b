/*
 * Renders a radio button field with a default 0.18 by 0.18 size and, when the style has no margin,
 * a small default margin. At render time it strokes a circular outline into the page contents. It
 * also adds a widget annotation after attaching the field to its group in the document's form.
 * Drawing and annotation both take their rectangle from GetBounds with vertical fitting.
 */
using System;
using System.Drawing;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
    public class AcmRadioButton
        : AcmField
    {
        public AcmRadioButton()
            : base(new PdfRadioButtonField()) { }

        /// <summary>
        /// Null when the wrapped field is null; otherwise the group the field reports.
        /// </summary>
        public PdfRadioButtonGroup Group
        {
            get
            {
                PdfRadioButtonField radioButtonField = (PdfRadioButtonField)(GetField());
                if ((radioButtonField == null)) { return null; }
                return radioButtonField.Group;
            }
        }

        protected override SizeF DefaultSize() { return new SizeF(0.18f, 0.18f); }
        internal override void ApplyStyle(AcmStyle style)
        {
            base.ApplyStyle(style); AcmPadding margin = style.Margin;
            if (margin.IsEmpty)
            {
                margin = new AcmPadding(0.05f, 0, 0.05f, 0); style.Margin = margin;
            }
        }
        internal override void AddToDocument(ContentRenderNode node)
        {
            base.AddToDocument(node);
            PdfPage page;
            // Empty bounds mean the button was not placed, so nothing is drawn.
            RectangleF bounds = GetBounds(node, true, out page);
            if (bounds.IsEmpty)
            {
                return;
            }
            AcmStyle style = GetEffectiveStyle();
            PdfPathContent pathContent = new PdfPathContent();
            PdfSubPath subPath = new PdfSubPath();
            float x = bounds.Left;
            float y = bounds.Top;
            float width = bounds.Width; float height = bounds.Height;
            // Insets the box by a tenth of its size on each side. Example: 20 by 20 bounds leave a
            // 16 by 16 circle starting 2 points in.
            x = (x + (width * 1 / 10f)); y = (y + (height * 1 / 10f));
            width = (width - (width * 2 / 10f)); height = (height - (height * 2 / 10f));
            // Standard factor for approximating a quarter circle with one cubic Bézier curve; in
            // the example, the control points sit 8 × 0.5523 ≈ 4.42 from each side midpoint.
            float kappa = 0.5522848f;
            float offsetX = ((width / 2) * kappa); float offsetY = ((height / 2) * kappa);
            float right = (x + width); float bottom = (y + height);
            float centerX = (x + (width / 2)); float centerY = (y + (height / 2));
            // Four curves run from the left midpoint through the midpoints of the other sides and
            // back, closing the ellipse.
            subPath.From = new PdfPoint(x, centerY);
            subPath.Segments.Add(new PdfPathCurveSegment(new PdfPoint(x, (centerY - offsetY)),
            new PdfPoint((centerX - offsetX), y), new PdfPoint(centerX, y)));
            subPath.Segments.Add(new PdfPathCurveSegment(new PdfPoint((centerX + offsetX), y),
            new PdfPoint(right, (centerY - offsetY)), new PdfPoint(right, centerY)));
            subPath.Segments.Add(new PdfPathCurveSegment(new PdfPoint(right, (centerY + offsetY)),
            new PdfPoint((centerX + offsetX), bottom), new PdfPoint(centerX, bottom)));
            subPath.Segments.Add(new PdfPathCurveSegment(new PdfPoint((centerX - offsetX), bottom),
            new PdfPoint(x, (centerY + offsetY)), new PdfPoint(x, centerY)));
            pathContent.Path.SubPaths.Add(subPath);
            pathContent.PaintMode = PdfPathPaintMode.Stroke;
            pathContent.StrokingColor = (PdfColor)style.ForegroundColor;
            // A tenth of the smaller side, which is 1.6 for the 16 by 16 example.
            pathContent.LineWidth = new float?(Math.Min(width, height) / 10);
            page.Contents.Add(pathContent);
        }
        internal override void EmitAnnotation(ContentRenderNode node)
        {
            PdfRadioButtonField radioButtonField = (PdfRadioButtonField)(GetField());
            if (radioButtonField == null) { return; }
            PointF location; LayoutBox2 box;
            if (!TryGetLocation(node, out box, out location)) { return; }
            if ((LayoutWidth == 0)) { return; }
            FormDocument form = (box.Container).Page.Document.GetInternalDocument().Form;
            // The field is attached to its group before its widget is created.
            radioButtonField.AttachToGroup(form); PdfWidgetAnnotation annotation = new PdfWidgetAnnotation(radioButtonField);
            annotation.Bounds = (PdfRectangle)(GetBounds(node, true));
            box.Container.Page.GetAnnotations().Add(annotation);
        }
    }
}
