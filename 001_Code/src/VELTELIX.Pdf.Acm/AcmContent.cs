using System;
using System.Drawing;
using VELTELIX.Base;
using VELTELIX.Pdf.Contents;
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// The base of every ACM content: a node of the content tree (Children, Parent) with a style.
    /// AcmRender lays the tree out into pages: blocks (AcmBlock and its kinds) stack vertically,
    /// the other contents flow into lines inside their block.
    /// </summary>
    public class AcmContent : BaseObject
    {
        private AcmContentCollection children;
        private AcmStyle style;
        private AcmStyle ownStyle;
        private AcmStyle effectiveStyle;
        private string styleName;
        private AcmStyleSheet styleSheet;
        private ContentRenderNode renderNode;

        public AcmContent()
        {
        }

        public AcmContent(params AcmContent[] children)
        {
            if (children != null && children.Length > 0) this.Children.AddRange(children);
        }

        /// <summary>
        /// The child contents.
        /// </summary>
        public AcmContentCollection Children
        {
            get
            {
                if (this.children == null) this.children = new AcmContentCollection(this);
                return this.children;
            }
        }

        /// <summary>
        /// The content this content is a child of.
        /// </summary>
        public AcmContent Parent
        {
            get { return this.ParentItem as AcmContent; }
        }

        public AcmContent NextSibling
        {
            get
            {
                AcmContent parent = this.Parent;
                if (parent == null) return null;
                int index = this.ItemIndex + 1;
                return index < parent.Children.Count ? parent.Children[index] : null;
            }
        }

        /// <summary>
        /// The style set on this content.
        /// </summary>
        public AcmStyle Style
        {
            get
            {
                if (this.style == null) this.style = new AcmStyle();
                return this.style;
            }
            set { this.style = value; }
        }

        /// <summary>
        /// The name of a style of StyleSheet (of this content or of an ancestor) applied to this content.
        /// </summary>
        public string StyleName
        {
            get { return this.styleName; }
            set { this.styleName = value; }
        }

        public AcmStyleSheet StyleSheet
        {
            get { return this.styleSheet; }
            set { this.styleSheet = value; }
        }

        internal bool IsBlock
        {
            get { return this is AcmBlock; }
        }

        internal bool IsInline
        {
            get { return !this.IsBlock; }
        }

        // The nearest block this content is in.
        internal AcmContent BlockParent
        {
            get
            {
                AcmContent parent = this.Parent;
                while (parent != null && !parent.IsBlock) parent = parent.Parent;
                return parent;
            }
        }

        // Sets a property by name (kinds of content handle their own properties); false if the name is unknown.
        protected virtual bool SetProperty(string name, object value)
        {
            if (name == "StyleName")
            {
                this.StyleName = (string)value;
                return true;
            }
            return false;
        }

        internal static void ThrowInvalidPropName(string name)
        {
            throw new ArgumentException("Invalid property name: " + name);
        }

        #region Style

        // The own style while it is applied: a copy of Style that ApplyStyle completes.
        internal AcmStyle GetOwnStyle()
        {
            return this.ownStyle ?? this.Style;
        }

        // Completes the own style (kinds of content add their own values, e.g. AcmBold's bold).
        internal virtual void ApplyStyle(AcmStyle style)
        {
            // A font style set here replaces the parent's: start from the parent's so that styles add up.
            AcmContent parent = this.Parent;
            if (style.FontStyle == null && parent != null && parent.effectiveStyle != null) style.FontStyle = parent.effectiveStyle.FontStyle;
        }

        // The own style of this content for a layout: Style completed by ApplyStyle.
        internal AcmStyle CreateOwnStyle()
        {
            this.ownStyle = this.Style.Clone();
            this.ApplyStyle(this.ownStyle);
            return this.ownStyle;
        }

        // Takes the style merged from the own, the named and the parent's style.
        internal virtual void SetEffectiveStyle(AcmStyle style)
        {
            if (style.Display == null) style.Display = AcmDisplay.Visible;
            this.effectiveStyle = style;
        }

        // The style in effect (after a layout; the own style before).
        internal AcmStyle GetEffectiveStyle()
        {
            return this.effectiveStyle ?? this.GetOwnStyle();
        }

        // Margin, border and padding together.
        internal AcmPadding GetMarginBorderPadding()
        {
            return this.GetEffectiveStyle().GetMarginBorderPadding();
        }

        // True if the block is placed at the position its style gives (Top/Left) instead of in the flow.
        internal bool IsPositioned()
        {
            AcmStyle style = this.GetEffectiveStyle();
            return style.Top != null || style.Left != null;
        }

        // True if the block's size must be measured exactly when it is arranged: it draws a border.
        internal bool DrawsBorder()
        {
            return this.GetEffectiveStyle().Border.IsVisible;
        }

        internal AcmHorizontalAlign GetHorizontalAlign()
        {
            AcmHorizontalAlign? align = this.GetEffectiveStyle().HorizontalAlign;
            return align ?? AcmHorizontalAlign.Left;
        }

        internal AcmVerticalAlign GetVerticalAlign()
        {
            AcmVerticalAlign? align = this.GetEffectiveStyle().VerticalAlign;
            return align ?? AcmVerticalAlign.Top;
        }

        #endregion

        #region Layout

        // The render node of the last layout.
        internal ContentRenderNode GetRenderNode()
        {
            return this.renderNode;
        }

        // Lays out this content and its children under the parent's render node.
        internal virtual void LayOut(ContentRenderNode parentNode)
        {
            ContentRenderNode node = this.StartLayout(parentNode);
            bool inline = this.IsInline && !node.IsSuppressed;
            if (inline) node.Flow.BeginBlock(this);
            this.AddOwnItems(node);
            this.LayoutChildren(node);
            if (inline) node.Flow.EndBlock();
            node.EndLayout();
        }

        // Creates this content's render node (which works out its style) and starts its layout.
        internal ContentRenderNode StartLayout(ContentRenderNode parentNode)
        {
            ContentRenderNode node = new ContentRenderNode(parentNode, this);
            this.renderNode = node;
            node.BeginLayout();
            return node;
        }

        internal virtual void LayoutChildren(ContentRenderNode node)
        {
            foreach (AcmContent child in this.Children)
            {
                child.LayOut(node);
            }
        }

        // Adds this content's own items (text, breaks) to the flow.
        internal virtual void AddOwnItems(ContentRenderNode node)
        {
        }

        // Creates the flow a block lays its contents into (none for inline contents).
        internal virtual ContentFlow CreateLayout(ContentRenderNode node)
        {
            return null;
        }

        // Ends the layout of this content's flow.
        internal virtual void CompleteLayout(ContentRenderNode node)
        {
        }

        #endregion

        #region Rendering passes (AcmRender.RenderBlock)

        private delegate void NodeAction(AcmContent content, ContentRenderNode node);

        private void ForEachLaidOut(NodeAction action)
        {
            ContentRenderNode node = this.renderNode;
            if (node == null) return;
            action(this, node);
            foreach (AcmContent child in this.Children)
            {
                child.ForEachLaidOut(action);
            }
        }

        // After the layout: applies the style's colours to what the contents add outside the page content.
        internal void ApplyColors()
        {
            this.ForEachLaidOut(delegate (AcmContent content, ContentRenderNode node) { content.ApplyColor(node); });
        }

        // After the arrangement: records on which pages each content is (AcmPageEventArgs).
        internal void MarkPages()
        {
            this.ForEachLaidOut(delegate (AcmContent content, ContentRenderNode node)
            {
                CellBorderBuilder[] runs = node.GetPageRuns();
                if (runs == null || runs.Length == 0) return;
                node.Renderer.MarkPageRangeContent(content, runs[0].Context.Page, runs[runs.Length - 1].Context.Page);
            });
        }

        // Before the text is drawn: draws borders and adds the contents' objects to the document.
        internal void AddAllToDocument()
        {
            this.ForEachLaidOut(delegate (AcmContent content, ContentRenderNode node) { content.AddToDocument(node); });
        }

        // After the text is drawn: adds annotations (links, form fields).
        internal void EmitAnnotations()
        {
            this.ForEachLaidOut(delegate (AcmContent content, ContentRenderNode node) { content.EmitAnnotation(node); });
        }

        internal virtual void ApplyColor(ContentRenderNode node)
        {
        }

        // Draws the background and the border of each part of the content (one part per page or column it is on).
        internal virtual void AddToDocument(ContentRenderNode node)
        {
            AcmStyle style = this.GetEffectiveStyle();
            bool background = !style.BackgroundColor.IsEmpty && style.BackgroundColor.A > 0;
            if (!(background || style.Border.IsVisible) || style.Display != AcmDisplay.Visible) return;
            CellBorderBuilder[] runs = node.GetPageRuns();
            if (runs == null) return;
            foreach (CellBorderBuilder run in runs)
            {
                PdfContent group = new PdfContent();
                if (background)
                {
                    PdfPathContent fill = new PdfPathContent();
                    fill.PaintMode = PdfPathPaintMode.Fill;
                    fill.NonStrokingColor = style.BackgroundColor;
                    run.FillGeometry.EmitBorderPath(fill, 0, 0, 0, 0, 0, 0);
                    group.Contents.Add(fill);
                }
                if (style.Border.IsVisible) run.MarginGeometry.DrawBorder(group, style.Border, 0, 0, 0, 0);
                run.Context.Page.Contents.Add(group);
            }
        }

        internal virtual void EmitAnnotation(ContentRenderNode node)
        {
        }

        // A destination at the top of the first part of this content (links to it: AcmLink.TargetContent).
        internal PdfDestination CreateDestination()
        {
            CellBorderBuilder[] runs = this.renderNode == null ? null : this.renderNode.GetPageRuns();
            if (runs == null || runs.Length == 0) throw new InvalidOperationException("A link can only point to a content that has been rendered.");
            RectangleF[] rectangles = runs[0].GetRectangles();
            float top = rectangles.Length > 0 ? rectangles[0].Top : 0f;
            return new PdfDestination(runs[0].Context.Page, runs[0].Context.ConvertToUnits(new PointF(0, top)).Y);
        }

        #endregion
    }
}
