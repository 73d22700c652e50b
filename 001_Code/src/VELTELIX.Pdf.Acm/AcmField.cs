/*
 * Ties a form field element in the layout tree to its PdfField. Name, Value and ReadOnly pass
 * straight through, and layout gets a default size wherever the style has none. Rendering
 * registers the field with the document's form and adds a widget annotation at the element's
 * laid-out position. GetBounds turns the first page run's margin geometry into a rectangle in
 * points, optionally narrowed vertically to the element's own height. A minimal push button field
 * with a 1 by 1 default size is declared alongside.
 */
using System;
using System.Drawing;
using VELTELIX.Pdf.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
    using FontMetrics = global::Pdf.Internal.FontMetrics;
    public abstract class AcmField
        : AcmInlineBlock, IFormElement
    {
        PdfField pdfField;
        /// <summary>
        /// Size used for any width or height the style leaves unset.
        /// </summary>
        protected abstract SizeF DefaultSize();
        protected AcmField(PdfField field) { pdfField = field; }
        protected PdfField GetField() { return pdfField; }
        protected PdfDictionary GetOptions() { return pdfField.GetOptions(); }
        public string Name { get { return pdfField.Name; } set { pdfField.Name = value; } }
        public string Value { get { return pdfField.Value; } set { pdfField.Value = value; } }
        public bool ReadOnly { get { return pdfField.ReadOnly; } set { pdfField.ReadOnly = value; } }
        /// <summary>
        /// Returns true when the name was handled here; other names go to the base class.
        /// </summary>
        protected override bool SetProperty(string name, object value)
        {
            if (name == "Name")
            {
                Name = (string)(value);
                return true;
            }
            if (name == "Value")
            {
                Value = (string)(value);
                return true;
            }
            return base.SetProperty(name, value);
        }
        /// <summary>
        /// Only missing dimensions are filled, and they are written back into the style so later
        /// layout sees them.
        /// </summary>
        internal override void ApplyStyle(AcmStyle style)
        {
            base.ApplyStyle(style);
            float? width = style.Width;
            float? height = style.Height;
            if (width == null || height == null)
            {
                SizeF size = DefaultSize();
                if (width == null)
                {
                    width = size.Width;
                    style.Width = width;
                }
                if (height == null)
                {
                    height = size.Height;
                    style.Height = height;
                }
            }
        }
        internal override void AddToDocument(ContentRenderNode node)
        {
            base.AddToDocument(node);
            // A field that already belongs to a form is not added a second time.
            if ((pdfField != null))
            {
                if ((pdfField.GetForm() == null))
                {
                    node.Renderer.Document.GetInternalDocument().Form.Fields.Add(pdfField);
                }
            }
        }
        internal override void EmitAnnotation(ContentRenderNode node)
        {
            if ((pdfField == null))
            {
                return;
            }
            PointF location = new PointF();
            LayoutBox2 box;
            // Only a field without an annotation gets one, so repeated emission adds a single
            // widget; nothing is added if no location is found.
            if (((pdfField.Annotation == null) && TryGetLocation(node, out box, out location)))
            {
                PdfWidgetAnnotation annotation = new PdfWidgetAnnotation(pdfField);
                location = (box.Container).ConvertToUnits(location);
                float width = AcmUnit.ToPoints(LayoutWidth);
                float height = AcmUnit.ToPoints(LayoutHeight);
                annotation.Bounds = (PdfRectangle)(new RectangleF(location.X, location.Y, width, height));
                // Text boxes get a font, either the style's name or Helvetica, and the glyphs of
                // the current text are recorded with the document's font manager.
                if ((this is AcmTextBox))
                {
                    string fontName = GetOwnStyle().FontName;
                    float? fontSize = GetOwnStyle().FontSize;
                    FontStyle? fontStyle = GetOwnStyle().FontStyle;
                    if (String.IsNullOrEmpty(fontName))
                    {
                        fontName = "Helvetica";
                    }
                    PdfFont font = PdfFont.Create(fontName, fontSize, fontStyle, false);
                    FontManager fontManager = node.Renderer.Document.GetInternalDocument().Fonts;
                    FontMetrics metrics = (FontMetrics)(font.GetFontInfo());
                    string text = ((AcmTextBox)(this)).Text;
                    // An empty text becomes a single space so at least one glyph is encoded.
                    if (String.IsNullOrEmpty(text))
                    {
                        text = " ";
                    }
                    EncodedText encodedText = new EncodedText(text, metrics.ToUnicodeMap);
                    fontManager.RecordGlyphs(metrics, encodedText);
                    annotation.TextFont = font;
                }
                box.Container.Page.GetAnnotations().Add(annotation);
            }
        }
        internal override void ApplyColor(ContentRenderNode node)
        {
            base.ApplyColor(node);
            GetField().Color = (PdfColor)Style.ForegroundColor;
        }
        /// <summary>
        /// Returns an empty rectangle when there is no location, a zero layout width or no page
        /// runs; page is set only after a location and a nonzero width are found.
        /// </summary>
        internal RectangleF GetBounds(ContentRenderNode node, bool fitHeight, out PdfPage page)
        {
            page = null; PointF location = new PointF();
            LayoutBox2 box;
            if (!TryGetLocation(node, out box, out location)) { return RectangleF.Empty; }
            if ((LayoutWidth == 0)) { return RectangleF.Empty; }
            page = box.Container.Page;
            CellBorderBuilder[] runs = node.GetPageRuns();
            if (runs == null) { return RectangleF.Empty; }
            if ((runs.Length < 1)) { return RectangleF.Empty; }
            BorderGeometry geometry = runs[0].MarginGeometry;
            // The box spans from the first left point to the last right point, and Y is flipped
            // against the page height so it counts from the page bottom.
            PointF first = (geometry.LeftPoints[0]);
            PointF last = (geometry.RightPoints[(geometry.RightPoints.Length - 1)]);
            first = AcmUnit.ToPoints(first);
            last = AcmUnit.ToPoints(last);
            first.Y = (geometry.PageHeight - first.Y);
            last.Y = (geometry.PageHeight - last.Y);
            float x = first.X;
            float y = last.Y;
            float width = (last.X - first.X);
            float height = (first.Y - last.Y);
            // Centers the layout height inside the run height. Example: a run height of 30 and a
            // layout height of 20 give an offset of 5, so y moves up 5 and height becomes 20. A
            // layout height at least as tall as the run leaves the box unchanged.
            if (((fitHeight == true) && (LayoutHeight > 0)))
            {
                float offset = AcmUnit.ToPoints(LayoutHeight);
                if ((offset < height))
                {
                    offset = ((height - offset) / 2);
                }
                else
                {
                    offset = 0;
                }
                y = (y + offset);
                height = (height - (offset * 2));
            }
            return new RectangleF(x, y, width, height);
        }
        /// <summary>
        /// Same bounds when the caller does not need the page.
        /// </summary>
        internal RectangleF GetBounds(ContentRenderNode node, bool fitHeight)
        {
            PdfPage page; return GetBounds(node, fitHeight, out page);
        }
    }
}
namespace Pdf.Internal
{
    public class PushButtonField
        : VELTELIX.Pdf.Acm.AcmField
    {
        public PushButtonField()
            : base(new VELTELIX.Pdf.PdfPushButtonField()) { }
        protected override System.Drawing.SizeF DefaultSize() { return new System.Drawing.SizeF(1f, 1f); }
    }
}
