/*
 * Holds a PDF object's content tree and resource scope, built from its dictionary, and draws that
 * tree onto the document's rendering surface. Construction copies the Resources dictionary and
 * creates a child resource manager; BuildContent later initializes that manager from the copy
 * before building the tree. A process-wide license result, cached per key string, decides whether
 * pages get a trial text layer appended to their root contents before each render, which also
 * marks the page dirty.
 */
namespace VELTELIX.Pdf.Contents
{
    using VELTELIX.Base;
    using global::Pdf.Internal;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class PdfContentContainer : PdfObject, ITreeNode
    {
        public void Clear()
        {
            this.contentTree.Clear();
        }

        internal PdfContent GetRootContent()
        {
            return ((this.contentTree != null) ? this.contentTree.Root : null);
        }

        internal PdfDocumentCore GetDocumentSettings()
        {
            return base.Document.GetDocumentImpl().Core;
        }

        /// <summary>
        /// The piece-info holder is created only for pages that are unlicensed at construction
        /// time, so IsDirty and ClearDirty treat containers without it as clean.
        /// </summary>
        internal PdfContentContainer(PdfDictionary dictionary, ResourceManager parentResources, string name) : base(dictionary, name)
        {
            this.resourceManager = new ResourceManager(parentResources, dictionary);
            if (!CheckLicense())
            {
                if (this is PdfPage)
                {
                    this.pieceInfo = new PieceInfoHolder<ContainerState>(dictionary);
                }
            }
            this.resources = dictionary.GetDictionary<PdfDictionary>("Resources", false);
            if (this.resources != null)
            {
                // Keeps the result of Copy rather than the dictionary itself, and BuildContent
                // later passes this copy to the resource manager.
                this.resources = this.resources.Copy();
            }
            this.contentTree = new ContentTree(this, dictionary, this.resourceManager);
        }

        /// <summary>
        /// Locks on the type object so the static key and cached result always change together.
        /// When the provider returns a key different from the cached one, the cached result is
        /// dropped and recomputed: the key is split on '|', and each piece is logged, so "A|B" logs
        /// "A" and then "B". The result is then read from the license manager, and a report is made
        /// when unlicensed. Repeated calls with an unchanged key return the cached value without
        /// registering again.
        /// </summary>
        internal static bool CheckLicense()
        {
            lock (typeof(PdfContentContainer))
            {
                IServiceProvider provider = new FontTableBuilder(new byte[0]);
                string key = (string)provider.GetService(null);
                if (key != licenseKey)
                {
                    licenseKey = key;
                    licensed = null;
                }
                if (licensed == null)
                {
                    string[] strArray = licenseKey.Split(new char[] { '|' });
                    LicenseManager.Instance.Register(new LicenseFeatures());
                    foreach (string str2 in strArray)
                    {
                        LicenseLogger.Log(LicenseLevel.Pdf, str2);
                    }
                    licensed = new bool?(LicenseManager.Instance.IsLicensed(typeof(HtmlToPdf)));
                    if (!licensed.Value)
                    {
                        LicenseReporter.Report(LicenseLevel.Pdf);
                    }
                }
                return licensed.Value;
            }
        }

        /// <summary>
        /// Returns early for non-pages, when licensed, or when the document hides the mark.
        /// Otherwise the text layer is built once per container and reused on later renders.
        /// </summary>
        private void AddTrialMark()
        {
            PdfPage page = this as PdfPage;
            if (page == null)
            {
                return;
            }
            if (CheckLicense())
            {
                return;
            }
            PdfDocument document = base.Document;
            if ((document != null) && document.HideTrialMark)
            {
                return;
            }
            if (trialLayer == null)
            {
                trialLayer = new LayerContent();
                PdfTextLayer layer = new PdfTextLayer();
                layer.Font = new VELTELIX.Pdf.Drawing.PdfFont("Arial", 12f);
                layer.NonStrokingColor = System.Drawing.Color.Blue;
                PdfTextContent content = new PdfTextContent("Created with VELTELIX.Pdf for .NET trial version. https://www.pdfvendor.example.");
                content.PositionMode = PdfTextPositionMode.Offset;
                System.Drawing.RectangleF mediaBox = new System.Drawing.RectangleF(0f, 0f, 0f, 0f);
                mediaBox = page.TransformBox(mediaBox, false);
                // Places the text 15 units right of the transformed box's left edge and 30 units
                // from its top, so a box left at the origin gives an offset of (15, 30).
                content.Offset = new VELTELIX.Pdf.Drawing.PdfPoint(mediaBox.Left + 15f, mediaBox.Top + 30f);
                layer.Contents.Add(content);
                page.BeginPageContent(trialLayer.Contents);
                trialLayer.Contents.Add(layer);
                page.EndPageContent(trialLayer.Contents);
            }
            // Removes the layer before adding it again, so repeated renders keep one copy at the
            // end of the root contents rather than stacking duplicates.
            if (trialLayer.Parent != null)
            {
                this.GetRootContent().Contents.Remove(trialLayer);
            }
            this.GetRootContent().Contents.Add(trialLayer);
            this.pieceInfo.PrivateData.IsDirty = true;
        }

        internal virtual void Render()
        {
            // The mark is added before the context opens, so it is part of the tree that gets
            // drawn.
            this.AddTrialMark();
            using (RenderContext context = new RenderContext(base.Document.GetDocumentImpl().Surface))
            {
                this.GetRootContent().Draw(context);
            }
        }

        /// <summary>
        /// The resources are initialized from the copied dictionary and the name map is reset
        /// before the tree is built. Proc sets are committed only after the tree has been built.
        /// </summary>
        internal override void BuildContent()
        {
            this.resourceManager.Initialize(this.resources);
            this.nameMap = new Dictionary<string, string>();
            this.contentTree.Build();
            this.resourceManager.CommitProcSets();
        }

        [Browsable(false)]
        public int Index
        {
            get
            {
                return this.ItemIndex;
            }
        }

        internal bool IsDirty()
        {
            // This is false whenever no holder exists, which covers every container that was not
            // an unlicensed page at construction.
            return ((this.pieceInfo != null) && this.pieceInfo.PrivateData.IsDirty);
        }

        internal void ClearDirty()
        {
            if (this.pieceInfo != null)
            {
                this.pieceInfo.PrivateData.IsDirty = false;
            }
        }

        internal ResourceManager Scope
        {
            get
            {
                return this.resourceManager;
            }
        }

        internal bool HasRenderableContent
        {
            get
            {
                // A container with no tree counts as renderable. Otherwise the tree decides, using
                // the document's core settings.
                return ((this.contentTree == null) || this.contentTree.HasContent(this.GetDocumentSettings()));
            }
        }

        [Browsable(false)]
        public PdfContentCollection Contents
        {
            get
            {
                return this.GetRootContent().Contents;
            }
        }

        internal void ResetTree()
        {
            this.contentTree.Reset();
        }

        private PieceInfoHolder<ContainerState> pieceInfo;
        private ContentTree contentTree;
        private PdfDictionary resources;
        private ResourceManager resourceManager;
        private LayerContent trialLayer;
        private static bool? licensed;
        private static string licenseKey;
        internal bool licenseFlag;
        internal Dictionary<string, string> nameMap;
        private const string TestKeyName = "test_0306";
    }
}
