/*
 * Models a node in a tree of PDF content items that carries its own graphics state, an optional
 * marked-content tag, and a list of child content items. The public style properties only read and
 * write a private GraphicsState, so they have no effect until that state is applied or written.
 * BuildContent applies state from the top down. WriteOpen emits the operators that wrap the
 * children (marked content, save/restore, state operators), and Draw renders the same tree onto a
 * RenderContext using the shared GraphicsState stack. Some fields are set during these passes:
 * currentState by Draw, contentOutput by WriteOpen, and isRawContent by a parent's MarkRawContent.
 */
namespace VELTELIX.Pdf.Contents
{
    using VELTELIX.Base;
    using global::Pdf.Internal;
    using VELTELIX.Pdf;
    using VELTELIX.Pdf.Drawing;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class PdfContent : PdfObject, ITreeNode
    {
        public PdfContent()
        {
        }

        [Description("Gets or sets the property list for a tagged content."), DefaultValue(null), Browsable(false)]
        public PdfDictionary TaggedProperties
        {
            get
            {
                return this.taggedProperties;
            }
            set
            {
                BaseObject.SetOwnedValue<PdfDictionary>(ref this.taggedProperties, value, this);
            }
        }

        [Browsable(false)]
        public PdfContentContainer Container
        {
            get
            {
                // Walks up the ancestors to the nearest PdfContentContainer on every read, so it
                // is null for an item that is not yet attached under a container.
                return base.FindAncestor<PdfContentContainer>();
            }
        }

        internal ResourceManager GetResourceScope()
        {
            // Returns null when there is no container ancestor; Container is looked up twice here,
            // and each lookup walks the ancestors.
            return ((this.Container != null) ? this.Container.Scope : null);
        }

        [Browsable(false)]
        public PdfContent Parent
        {
            get
            {
                // Null for the top item of a tree, or when the parent item is not a PdfContent.
                return (this.ParentItem as PdfContent);
            }
        }

        internal GraphicsState GetCurrentState()
        {
            // Holds the GraphicsState.Current captured by the last Draw, and is null before Draw
            // has run.
            return this.currentState;
        }

        [Description("Gets or sets the a tag name associated to this content object."), DefaultValue(null), Browsable(false)]
        public string TagName
        {
            get
            {
                // With no explicit name the subclass default is used, so setting null restores
                // that default; the base default is null, which writes no marked-content
                // operators.
                if (this.tagName == null)
                {
                    return this.GetDefaultTagName();
                }
                return this.tagName;
            }
            set
            {
                if (this.tagName != value)
                {
                    this.tagName = value;
                }
            }
        }

        /// <summary>
        /// Override to give a subclass a tag name that is used whenever none was set explicitly.
        /// </summary>
        protected virtual string GetDefaultTagName()
        {
            return null;
        }

        public bool? SaveGfxState
        {
            get
            {
                return this.saveGfxState;
            }
            set
            {
                // Null means ShouldWriteState decides from the tree position and state, while true
                // or false forces the save/restore pair on or off.
                if (this.saveGfxState != value)
                {
                    this.saveGfxState = value;
                }
            }
        }

        /// <summary>
        /// Pre-order walk: this item adds its own entries first, then each child recurses, all
        /// sharing one map for the whole subtree.
        /// </summary>
        internal void BuildMcidNodeMap(Dictionary<int, int> map)
        {
            this.BuildMCIDToNodeIDMapSelf(map);
            if (this.HasChildren)
            {
                foreach (PdfContent content in this.Items)
                {
                    content.BuildMcidNodeMap(map);
                }
            }
        }

        /// <summary>
        /// Base items add no entries.
        /// </summary>
        protected virtual void BuildMCIDToNodeIDMapSelf(Dictionary<int, int> map)
        {
        }

        /// <summary>
        /// Delegates to the graphics state; the 0 to 100 range in the description is not checked
        /// here.
        /// </summary>
        [Description("Set the flatness tolerance in the graphics state. Valid values are from 0 to 100, a value of 0 specifies the default flatness tolerance."), DefaultValue(0)]
        public int Flatness
        {
            get
            {
                return this.graphicsState.Flatness;
            }
            set
            {
                this.graphicsState.Flatness = value;
            }
        }

        [DefaultValue(typeof(PdfMatrix), "")]
        public PdfMatrix GfxMatrix
        {
            get
            {
                return this.graphicsState.Matrix;
            }
            set
            {
                this.graphicsState.Matrix = value;
            }
        }

        public PdfColor StrokingColor
        {
            get
            {
                return this.graphicsState.FillColor;
            }
            set
            {
                this.graphicsState.FillColor = value;
            }
        }

        public PdfColor NonStrokingColor
        {
            get
            {
                return this.graphicsState.StrokeColor;
            }
            set
            {
                this.graphicsState.StrokeColor = value;
            }
        }

        public float? LineWidth
        {
            get
            {
                return this.graphicsState.LineWidth;
            }
            set
            {
                this.graphicsState.LineWidth = value;
            }
        }

        public bool? StrokeAdjustment
        {
            get
            {
                return this.graphicsState.StrokeAdjust;
            }
            set
            {
                this.graphicsState.StrokeAdjust = value;
            }
        }

        public PdfLineCapStyle? LineCapStyle
        {
            get
            {
                return this.graphicsState.LineCapStyle;
            }
            set
            {
                this.graphicsState.LineCapStyle = value;
            }
        }

        public PdfDashStyle LineDashStyle
        {
            get
            {
                return this.graphicsState.DashStyle;
            }
            set
            {
                this.graphicsState.DashStyle = value;
            }
        }

        [Description("Gets or sets the character spacing in text space unit."), DefaultValue(0f)]
        public float CharSpacing
        {
            get
            {
                return this.graphicsState.TextState.CharacterSpacing;
            }
            set
            {
                this.graphicsState.TextState.CharacterSpacing = value;
            }
        }

        [Description("Gets or sets the word spacing in text space unit."), DefaultValue(0f)]
        public float? WordSpacing
        {
            get
            {
                return this.graphicsState.TextState.WordSpacing;
            }
            set
            {
                // A null assignment is stored as 0, so reading back after setting null gives 0,
                // not null.
                this.graphicsState.TextState.WordSpacing = value.GetValueOrDefault();
            }
        }

        [Description("Gets or sets the vertical distance between the baselines of adjacent lines of text in text space unit."), DefaultValue(0f)]
        public float TextLeading
        {
            get
            {
                return this.graphicsState.TextState.Leading;
            }
            set
            {
                this.graphicsState.TextState.Leading = value;
            }
        }

        [DefaultValue((string)null)]
        public PdfFont Font
        {
            get
            {
                return this.graphicsState.TextState.Font;
            }
            set
            {
                this.graphicsState.TextState.Font = value;
            }
        }

        [Description("Gets or sets the text rendering mode."), DefaultValue(CursorShape.Fill)]
        public CursorShape TextRenderingMode
        {
            get
            {
                return this.graphicsState.TextState.RenderingMode;
            }
            set
            {
                this.graphicsState.TextState.RenderingMode = value;
            }
        }

        [Description("Gets or sets a value that specifies the distance, in unscaled text space units, to move the baseline up or down from its default location."), DefaultValue(0f)]
        public float TextRise
        {
            get
            {
                // An unset rise reads as 0.
                return this.graphicsState.TextState.Rise.GetValueOrDefault();
            }
            set
            {
                this.graphicsState.TextState.Rise = value;
            }
        }

        [Browsable(false)]
        public bool HasChildren
        {
            get
            {
                return this.HasItems;
            }
        }

        /// <summary>
        /// True only when this item and every ancestor is the last child of its parent. For
        /// example, an item at index 2 of three children under a root is last, and one at index 1
        /// is not.
        /// </summary>
        protected bool IsLastInChain()
        {
            PdfContent parent = this.Parent;
            if (parent == null)
            {
                return true;
            }
            if (this.ItemIndex < (parent.Contents.Count - 1))
            {
                return false;
            }
            return parent.IsLastInChain();
        }

        protected virtual bool HasNoOwnState()
        {
            // True when the save flag is set explicitly (or the state is default), no explicit tag
            // name is set, and properties are absent or empty; the check uses the tagName field,
            // so a default tag from GetDefaultTagName does not count.
            return ((((this.saveGfxState != null) || this.graphicsState.IsDefault) && string.IsNullOrEmpty(this.tagName)) && ((this.taggedProperties == null) || this.taggedProperties.IsEmpty));
        }

        internal override IItemContainer CreateCollection()
        {
            // Contents casts Items to PdfContentCollection, which works because this override
            // supplies that type.
            return new PdfContentCollection(this);
        }

        [Browsable(false)]
        public PdfContentCollection Contents
        {
            get
            {
                return (PdfContentCollection)this.Items;
            }
        }

        internal override void BuildContent()
        {
            // Applies this item's state before recursing, so parents are handled before their
            // children.
            this.graphicsState.ApplyTo(this);
            if (this.HasChildren)
            {
                foreach (PdfContent content in this.Items)
                {
                    content.BuildContent();
                }
            }
        }

        protected virtual bool ShouldWriteState()
        {
            bool? nullable = this.saveGfxState;
            if (nullable == null)
            {
                // When unset, the root item always saves state, and a child saves only when its
                // state is not default; a default child with no flag emits no save/restore.
                nullable = new bool?((this.Parent == null) || !this.graphicsState.IsDefault);
            }
            return nullable.Value;
        }

        protected override void WriteOpen(object output)
        {
            ObjectWriter writer = (ObjectWriter)output;
            PdfOperator endOperator = null;
            string name = this.TagName;
            // The marked-content begin is written before the save and its end after the restore,
            // so the two pairs nest without overlapping.
            if (!string.IsNullOrEmpty(name))
            {
                if (this.taggedProperties != null)
                {
                    // With a property list the properties form of the begin-marked-content
                    // operator is used, otherwise the plain form.
                    writer.Write(new PdfOperator.BeginMarkedContentPropertiesOperator(name, this.taggedProperties));
                }
                else
                {
                    writer.Write(new PdfOperator.BeginMarkedContentOperator(name));
                }
                endOperator = new PdfOperator.EndMarkedContentOperator();
            }
            bool writeState = this.ShouldWriteState();
            if (writeState)
            {
                writer.Write(PdfOperator.SaveStateInstance);
            }
            // Only a non-default state produces state operators.
            if (!this.graphicsState.IsDefault)
            {
                this.graphicsState.WriteTo(writer);
            }
            // The container is passed as a PdfPage, which is null when the container is some other
            // type.
            PdfRawContent.PrepareContents(this.Container as PdfPage, this.Contents);
            // Records the writer position after the opening operators and before the body.
            this.contentOutput = writer.SaveState();
            this.WriteBody(output);
            if (writeState)
            {
                writer.Write(PdfOperator.RestoreStateInstance);
            }
            if (endOperator != null)
            {
                writer.Write(endOperator);
            }
        }

        protected override void WriteBody(object output)
        {
            this.WriteChildren((ObjectWriter)output);
        }

        internal virtual void WriteChildren(ObjectWriter writer)
        {
            if (this.HasChildren)
            {
                foreach (PdfContent content in this.Items)
                {
                    // LayerContent children are skipped in this pass and are not written by this
                    // method.
                    if (!(content is LayerContent))
                    {
                        content.Write(writer);
                    }
                }
            }
        }

        internal void Draw(RenderContext context)
        {
            // Pushes this item's state only when it is not default, so Current stays the inherited
            // state otherwise; the same flag keeps Restore balanced with Save.
            bool isDefault = this.graphicsState.IsDefault;
            if (!isDefault)
            {
                GraphicsState.Save(this.graphicsState);
            }
            this.currentState = GraphicsState.Current;
            bool writeState = this.ShouldWriteState();
            // Rebuilds the transform from scratch as device matrix, then the current state matrix,
            // then the context's extra matrix if present; this happens only when state is saved
            // and the context has no content source.
            if (writeState && !context.HasContentSource)
            {
                context.GraphicsTarget.ResetTransform();
                context.GraphicsTarget.MultiplyTransform(context.DeviceMatrix);
                context.GraphicsTarget.MultiplyTransform(GraphicsState.Current.Matrix);
                if (context.CurrentMatrix != null)
                {
                    context.GraphicsTarget.MultiplyTransform(context.CurrentMatrix);
                }
            }
            this.DrawChildren(context);
            if (!isDefault)
            {
                GraphicsState.Restore();
            }
        }

        internal virtual void DrawChildren(RenderContext context)
        {
            // Unlike WriteChildren, this loop also draws LayerContent children.
            foreach (PdfContent content in this.Contents)
            {
                content.Draw(context);
            }
        }

        internal void MarkRawContent(PdfRawContent rawContent)
        {
            // Clears the flag on every direct child except the one that is the same reference as
            // rawContent; passing null clears all of them.
            foreach (PdfContent content in this.Contents)
            {
                content.isRawContent = content == rawContent;
            }
        }

        internal bool IsRawContent()
        {
            return this.isRawContent;
        }

        /// <summary>
        /// Created per instance and never reassigned here, so the property accessors can use it
        /// without a null check.
        /// </summary>
        private GraphicsState graphicsState = new GraphicsState();
        private bool? saveGfxState;
        private GraphicsState currentState;
        private string tagName;
        private PdfDictionary taggedProperties;
        /// <summary>
        /// Set by WriteOpen to the writer position where the body starts.
        /// </summary>
        internal ScanPosition contentOutput;
        private bool isRawContent;
    }
}
