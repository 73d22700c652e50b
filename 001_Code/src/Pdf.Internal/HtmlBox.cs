/*
 * Reads a tree of HTML layout boxes from a binary stream and prepares them for page output, with
 * page-relative bounds, visibility, resolved link targets and clip regions for links. The
 * constructor reads each node recursively. ApplyFragments can then replace a node's fragment
 * rectangles from a RectangleIndex. Arrange clips bounds, turns fragments into a Region and
 * normalizes each anchor's href. BuildClipRegions groups tagged descendants into
 * LayoutTree/LayoutLine layers and subtracts the regions of overlapping boxes from each link's
 * region. IndexAnchors, which reads the links Arrange resolved, binds '#' links to their target
 * boxes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using System.Diagnostics;

using VELTELIX.Pdf;
using Pdf.Internal;

namespace Pdf.Internal {

    /// <summary>
    /// The base element for saving HTML info
    /// </summary>
    internal class HtmlBox {

        /// <summary>
        /// Read first from the stream; ApplyFragments uses it as the key into the RectangleIndex.
        /// </summary>
        int depth;
        public int Depth {
            get { return depth; }
        }

        /// <summary>
        /// A value of 3 marks a text node; UpdateVisibility applies an extra off-page test only to
        /// nodes of type 1.
        /// </summary>
        int nodeType;
        /// <summary>
        /// This is a text node.
        /// </summary>
        public bool IsTextNode {
            get { return nodeType == 3; }
        }

        /// <summary>
        /// Nodes read with a null tag carry no bounds, attributes or children in the stream;
        /// LayoutTree and IndexAnchors skip them.
        /// </summary>
        public bool HasTagName {
            get {
                return tagName != null;
            }
        }


        string rawText;
        /// <summary>
        /// The text content for this text node.
        /// </summary>
        public string RawText {
            get { return rawText; }
        }

        /// <summary>
        /// The tag name.
        /// </summary>
        public string TagName {
            get { return tagName; }
        }

        string tagName;
        /// <summary>
        /// Filled lazily by AppendText from rawText, so the trimming happens at most once per node.
        /// </summary>
        string trimmedText;

        HtmlBox[] children;
        /// <summary>
        /// Child nodes.
        /// </summary>
        public HtmlBox[] Children {
            get { return children; }
        }

        System.Drawing.Rectangle bounds;
        public System.Drawing.Rectangle Bounds {
            get { return bounds; }
        }

        /// <summary>
        /// Derives a base URL only when none was passed and a page URL exists, falling back to the
        /// page URL itself if UrlUtil returns null; because baseUrl is passed by ref, Arrange hands
        /// the derived value down to the children.
        /// </summary>
        private void EnsureBaseUrl( string pageUrl, ref string baseUrl) {
            if (string.IsNullOrEmpty(baseUrl) && !string.IsNullOrEmpty (pageUrl)) {
                baseUrl =UrlUtil.GetBaseUrl( pageUrl );
                if(null == baseUrl)
                    baseUrl = pageUrl;
            }
        }

        /// <summary>
        /// Applies only to A tags: a named anchor gets its name cleaned, and any other anchor gets
        /// its href reduced to a '#fragment' or a base-relative path where possible, with the
        /// result kept in resolvedLink.
        /// </summary>
        void ProcessAnchor (string pageUrl, string baseUrl, IntPtr handle)
        {
            if (tagName != "A") return;

            // Internal page anchors are processed differently.
            if (null != name)
            {
                // Lower-casing and dropping one leading '#' turns "#Top" into "top", so
                // IndexAnchors can match names without regard to case.
                name = name.ToLower();
                if(name.StartsWith("#"))
                    name = name.Substring(1);
            }

            // Process external page anchor.
            else
            {
                // The trimmed link is written back to href too, so both properties expose the same
                // cleaned string.
                resolvedLink = href;
                if (null != resolvedLink)
                {
                    resolvedLink = resolvedLink.Trim();
                    href = resolvedLink;

                    // Don't need to convert JavaScript. Otherwise, its sub anchor could cause problem.
                    string lowerCaseLink = resolvedLink.ToLower();
                    // javascript: links get no resolved link, so the fragment handling below never
                    // treats text after a '#' inside the script as an anchor.
                    if (lowerCaseLink.StartsWith("javascript:"))
                        resolvedLink = null;
                    else
                    {
                        // Handle URLs sub anchor.
                        int hashIndex = resolvedLink.LastIndexOf("#");
                        if (hashIndex > 0)
                        {
                            string urlPart = resolvedLink.Substring(0, hashIndex);
                            // A link such as "about:blank#x" is treated as having no URL part; it
                            // counts as the same page only when the page URL is also missing or
                            // unparsable.
                            if(string.Compare(urlPart,"about:blank",true)==0)
                                urlPart=null;

                            // See if the link really links to the same page.
                            Uri uri1 = this.ParseUri(pageUrl);
                            Uri uri2 = this.ParseUri(urlPart);
                            // If the part before the last '#' has the same scheme, authority and
                            // path as the page URL, the link becomes local: "<page url>#top" is
                            // reduced to "#top".
                            if (IsSamePage (uri1, uri2))
                            {
                                resolvedLink = resolvedLink.Substring(hashIndex);
                                href = resolvedLink;
                            }
                        }

                        // Handle non-http URIs.
                        else if (null != baseUrl && lowerCaseLink.StartsWith("file:///") && lowerCaseLink.StartsWith(baseUrl.ToLower()))
                        {
                            resolvedLink = resolvedLink.Substring(baseUrl.Length);
                            href = resolvedLink;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Precalculate some attributes.
        /// </summary>
        public void Arrange(String pageUrl, string baseUrl, Size? pageSize, ClipContext context) {
            // Only the top-level call passes pageSize, and it replaces the root bounds with a
            // page-sized rectangle at the origin; children are called with null and keep the
            // bounds read from the stream. Each box is clipped by its parent's context, and the
            // context derived from this box's bounds and overflow modes is passed on to its
            // children.
            if (pageSize.HasValue)
                this.bounds = new System.Drawing.Rectangle(default(System.Drawing.Point), UnitScale.ScaleUp(pageSize.Value) );
            this.bounds = context.Clip(this.bounds);
            context = context.ForChildren(this.bounds, overflowX, overflowY);

            // Runs before region is rebuilt below, so the region test inside UpdateVisibility sees
            // whatever region an earlier call left.
            this.UpdateVisibility();
            // The region built from fragments is what BuildClipRegions later clips, so
            // ApplyFragments must run before Arrange for new fragments to take effect.
            if (null != fragments)
                this.region = new Region(fragments);
            this.EnsureBaseUrl (pageUrl, ref baseUrl);
            // Sets resolvedLink, which IndexAnchors reads, so Arrange has to come before
            // IndexAnchors.
            this.ProcessAnchor(pageUrl, baseUrl, IntPtr.Zero);

            foreach (HtmlBox kid in children) {
                kid.Arrange (pageUrl, baseUrl,null, context);
            }
        }

        /// <summary>
        /// Assign end page break position to all nodes.
        /// </summary>
        internal void ApplyFragments(RectangleIndex pageContentTable)
        {
            // Recursively replaces every node's fragments with the rectangles the index returns
            // for its depth. When there are none, fragments becomes an empty array and bounds,
            // fullBounds and pageNumber keep their old values.
            Rectangle[] calculatedContentRects = pageContentTable.GetRectangles(this.Depth);
            fragments = new ColumnKey[calculatedContentRects.Length];
            for (int i = 0; i < calculatedContentRects.Length; i++)
            {
                fragments[i] = (ColumnKey)calculatedContentRects[i];
            }

            if (calculatedContentRects.Length > 0)
            {
                // bounds and fullBounds become the union of all returned rectangles, and the page
                // number is reset to 0.
                bounds = calculatedContentRects[0];
                for (int i = 1; i < calculatedContentRects.Length; i++)
                    bounds = Rectangle.Union(bounds, calculatedContentRects[i]);

                fullBounds = bounds;
                pageNumber = 0;
            }

            HtmlBox[] kids = Children;
            foreach (HtmlBox kid in kids)
                kid.ApplyFragments(pageContentTable);
        }

        void UpdateVisibility()
        {
            // Text nodes and BODY are always visible at this step; any other box needs non-zero
            // width and height.
            isVisible = IsTextNode || "BODY" == TagName || (bounds.Width != 0 && bounds.Height != 0);

            if (isVisible && nodeType == 1)
            {
                // A type-1 box that ends at or left of x = 0, or at or above y = 0, lies wholly
                // off the page, so it is hidden.
                if (bounds.Right <= 0 || bounds.Bottom <= 0)
                    isVisible = false;
            }

            // A tagged box with a region but no clip region, or with the shared empty region
            // (compared by reference), is hidden.
            if (isVisible && null != tagName && null != region && (null == clipRegion || clipRegion == Region.Empty))
                isVisible = false;
        }

        public override string ToString()
        {
            // Describes only this node: a text node " hi " yields "hi" and an element yields its
            // tag, such as "<DIV>"; children are not included.
            StringBuilder sb = new StringBuilder();
            bool hasContent = false;
            this.AppendText(sb, ref hasContent);
            return sb.ToString();
        }

        void AppendText(StringBuilder builder, ref bool hasContent)
        {
            // A text node adds its trimmed text only when that text is non-empty, and only then
            // sets hasContent.
            if (null == trimmedText && null != rawText)
                trimmedText = rawText.Trim();

            if (null == tagName)
            {
                if (!string.IsNullOrEmpty(trimmedText))
                {
                    builder.Append(trimmedText);
                    hasContent = true;
                }
            }
            else
            {
                builder.Append("<");
                builder.Append(tagName);
                builder.Append(">");
            }
        }

        public string Name { get { return name; } }

        string elementId;
        public string ElementId { get { return elementId; } }

        DisplayMode displayMode;
        public DisplayMode DisplayMode { get { return displayMode; } }
        /// <summary>
        /// Passed to ClipContext.ForChildren in Arrange to decide how children are clipped on each
        /// axis.
        /// </summary>
        OverflowMode overflowX, overflowY;

        string name;
        string role,target,href,src;
        public string Role { get { return role; } }
        public string Target { get { return target; } }
        public string Href { get { return href; } }
        public string Src { get { return src; } }
        /// <summary>
        /// Set by ProcessAnchor; IndexAnchors may later prefix it with the page URL when a '#'
        /// target is not found.
        /// </summary>
        string resolvedLink;
        /// <summary>
        /// Holds the original '#fragment' when IndexAnchors could not find that named anchor on the
        /// page.
        /// </summary>
        string pendingLink;
        public string ResolvedLink { get { return resolvedLink; } }
        public string PendingLink { get { return pendingLink; } }

        System.Drawing.Rectangle fullBounds;
        /// <summary>
        /// Page rectangles for this box, read from the stream or set by ApplyFragments; Arrange
        /// turns them into region, and ShiftVertically moves them.
        /// </summary>
        ColumnKey[] fragments;
        public System.Drawing.Rectangle FullBounds {
            get { return fullBounds; }
        }
        public ColumnKey[] Fragments {
            get { return fragments; }
        }

        int pageNumber;
        public int PageNumber
        {
            get { return pageNumber; }
        }

        // calculated region.
        private Region region;
        /// <summary>
        /// Null when ComputeClip found nothing left of the box's region; the root gets a full-page
        /// region from BuildClipRegions.
        /// </summary>
        public Region ClipRegion
        {
            get { return clipRegion; }
        }

        /// <summary>
        /// May be the same object as region, because ComputeClip assigns it directly and
        /// subtracting an empty overlap returns the left operand unchanged.
        /// </summary>
        Region clipRegion;

        public bool Marked;
        // Set while a page break runs through this box (a table whose rows repeat).
        public bool HasPageBreakInside;
        /// <summary>
        /// When set, this box's region is not subtracted from links that it overlaps.
        /// </summary>
        bool excludeFromOverlap;

        public bool IsVisible { get { return isVisible; } }
        bool isVisible;
        /// <summary>
        /// When set, AddBox gives the box its own nested LayoutTree for its descendants instead of
        /// placing them in the enclosing tree.
        /// </summary>
        bool hasOwnLayer;

        public VELTELIX.Pdf.PageBreakMode PageBreak { get { return pageBreak; } }
        VELTELIX.Pdf.PageBreakMode pageBreak = VELTELIX.Pdf.PageBreakMode.None;
        /// <summary>
        /// Boxes with the same key share one LayoutLine; lines are ordered by ascending key.
        /// </summary>
        int layerKey;

        string extraData;
        public string ExtraData { get { return extraData; } }

        /// <summary>
        /// Filled only for visible A boxes, with later boxes whose bounds intersect theirs;
        /// ComputeClip subtracts their regions.
        /// </summary>
        List<HtmlBox> overlaps;
        /// <summary>
        /// Target of an internal link; the root for a bare "#".
        /// </summary>
        HtmlBox anchorBox;
        public HtmlBox AnchorBox { get { return anchorBox; } }


        /// <summary>
        /// Set for the root by BuildClipRegions and for hasOwnLayer boxes by AddBox; it holds only
        /// the tagged descendants.
        /// </summary>
        LayoutTree layoutTree;
        public void BuildClipRegions(Size pageSize){
            // The order matters: the tree sorts its lines before intersections are collected, and
            // clips are computed only after every overlap list is complete. Regions must already
            // exist, which means Arrange has run.
            layoutTree = new LayoutTree(this);
            layoutTree.AssignLayout(null, 0);
            layoutTree.Propagate();
            layoutTree.ComputeClip();

            // No clip region is defined.
            ColumnKey[] pageBreakRectangles = new ColumnKey[] {
                new ColumnKey (0, 0, pageSize.Width, pageSize.Height)
            };
            // The root is not part of its own layout tree, so it gets a clip covering the whole
            // page.
            clipRegion = new Region(pageBreakRectangles);
        }

        private bool IsEmpty(Rectangle rect)
        {
            return rect.Width == 0 || rect.Height == 0;
        }

        /// <summary>
        /// Combine to rectangles.
        /// </summary>
        private Rectangle Combine(Rectangle first, Rectangle second)
        {
            // A rectangle with zero width or height is ignored, so combining a 0x5 rectangle with
            // another just returns the other.
            if (IsEmpty(first))
                return second;

            if (IsEmpty(second))
                return first;

            return Rectangle.Union(first, second);
        }

        /// <summary>
        /// eg, "left", "right".
        /// </summary>
        private string GetBreakValue(object pageBreakType)
        {
            // Only string values are read, compared in lower case; anything else yields an empty
            // string and so never counts as a break.
            if (pageBreakType is string)
                return ((string)pageBreakType).ToLower();
            return String.Empty;
        }

        private bool IsPageBreak(object pageBreakType)
        {
            string value = GetBreakValue(pageBreakType);
            // "Always", "LEFT" and "right" all match; "auto" or a non-string value do not.
            return value == "always" || value == "left" || value == "right";
        }

        public HtmlBox(BinaryReader reader)
        {
            // Field order must match the writer: depth, node type, fragment count and rectangles,
            // text, tag name, then the tag-only fields, the child list, page number and an
            // optional layout block.
            this.depth = reader.ReadInt32();
            this.nodeType = reader.ReadInt32();

            int regionCount = reader.ReadInt32();
            if (regionCount > 0) {
                this.fragments = new ColumnKey[regionCount];
                for (int i = 0; i < regionCount; i++)
                {
                    this.fragments[i] = (ColumnKey)ReadRectangle(reader);
                }
            }

            rawText = CookieStringIO.ReadStringOrNull (reader);
            tagName = CookieStringIO.ReadStringOrNull(reader);
            // Text nodes stop after the tag name; tagged nodes also carry bounds, attributes and
            // children.
            if (null != tagName) {
                bounds = ReadRectangle(reader);
                fullBounds = ReadRectangle(reader);
                elementId = CookieStringIO.ReadStringOrNull(reader);
                name = CookieStringIO.ReadStringOrNull(reader);
                role = CookieStringIO.ReadStringOrNull(reader);
                target = CookieStringIO.ReadStringOrNull(reader);
                href = CookieStringIO.ReadStringOrNull(reader);
                src = CookieStringIO.ReadStringOrNull(reader);

                List<HtmlBox> kids = new List<HtmlBox>();

                // Each child is preceded by a true flag, and a false flag ends the list; the
                // children are read depth-first by recursion.
                while (reader.ReadBoolean())
                {
                    HtmlBox kid = new HtmlBox(reader);
                    kids.Add(kid);
                }

                children = kids.ToArray();

            } else {
                // Untagged nodes share one empty array instead of holding null, so loops over
                // children need no null check.
                children = ArrayCache<HtmlBox>.Empty;
            }


            pageNumber = reader.ReadInt32();

            // Without this block, the page-break mode stays None and the layer key and flags keep
            // their defaults.
            if (reader.ReadBoolean()) {
                this.pageBreak = (VELTELIX.Pdf.PageBreakMode)reader.ReadInt32();
                layerKey = reader.ReadInt32();
                hasOwnLayer = reader.ReadBoolean();
                excludeFromOverlap = reader.ReadBoolean();
                displayMode = (DisplayMode)reader.ReadInt32();
                overflowX = (OverflowMode)reader.ReadInt32();
                overflowY = (OverflowMode)reader.ReadInt32();

                extraData = CookieStringIO.ReadStringOrNull(reader);
            }

            // Runs with region still null, so only the size and position tests can hide a box at
            // this point.
            this.UpdateVisibility();
        }


        internal static System.Drawing.Rectangle ReadRectangle(System.IO.BinaryReader reader)
        {
            // Rectangles are stored as floating-point values and converted to the integer units
            // used throughout this class by UnitScale.ScaleUp.
            System.Drawing.RectangleF rect = CookieStringIO.ReadRectangle(reader);
            return UnitScale.ScaleUp(rect);
        }



        public void IndexAnchors (string pageUrl){
            // load named anchor dictionary.
            Dictionary<string, HtmlBox> namedAnchors = new Dictionary<string, HtmlBox>();
            // The first pass collects every named target, so in the second pass a link can resolve
            // even when its target appears later in the document.
            this.IndexAnchors(namedAnchors, this, true, pageUrl);

            // For internal/external anchors. Load named anchors first.
            this.IndexAnchors(namedAnchors, this, false, pageUrl);
        }

        /// <summary>
        /// Untagged nodes end the walk for their branch. A later duplicate name or id overwrites an
        /// earlier one in the dictionary.
        /// </summary>
        private void IndexAnchors(Dictionary<string, HtmlBox> namedAnchors, HtmlBox root, bool collectNames, string pageUrl)
        {
            if (!HasTagName)
                return;
            // An A tag contributes its name, or its id when it has no name; other elements
            // contribute only their id.
            if (tagName == "A")
            {
                if (collectNames)
                {
                    // processing external named anchor
                    if (null != this.name)
                        namedAnchors[KeyNormalizer.Normalize(this.name.ToLower())] = this;
                    else if (null != elementId)
                        namedAnchors[KeyNormalizer.Normalize(elementId.ToLower())] = this;
                }
                else
                {
                    if (null != resolvedLink)
                    {
                        if (resolvedLink.StartsWith("#"))
                        {
                            //it means this is an internal anchor
                            HtmlBox resolvedNamedAnchor = null;
                            // The link "#Intro" is looked up under "intro".
                            string namedAnchorName = resolvedLink.Substring(1).ToLower();
                            if (namedAnchorName == String.Empty)
                                anchorBox = root; // Point to the root itself.
                            else if (namedAnchors.TryGetValue(namedAnchorName, out resolvedNamedAnchor))
                            {
                                anchorBox = resolvedNamedAnchor;
                            }
                            else
                            {
                                // An unresolved internal link keeps its fragment in pendingLink
                                // and becomes an absolute page URL plus fragment.
                                pendingLink = resolvedLink;
                                resolvedLink = pageUrl + resolvedLink;
                            }
                        }

                    }
                }
            }
            else if (collectNames && null != elementId)
                namedAnchors[elementId.ToLower()] = this;

            // An iframe's own id is indexed, but nothing inside it is.
            if (tagName == "IFRAME") return;

            HtmlBox[] kids = this.children;
            foreach (HtmlBox kid in kids)
            {
                kid.IndexAnchors(namedAnchors, root, collectNames, pageUrl);
            }
        }

        Uri ParseUri(string url)
        {
            // Returns null for a null string or for any string that cannot be parsed as an
            // absolute URI, including relative URLs; the text is lower-cased first, so comparisons
            // ignore case.
            if (url == null)
                return null;

            url = url.ToLower();
            try
            {
                return new Uri(url);
            }
            catch
            {
                return null;
            }
        }


        bool IsSamePage(Uri first, Uri second)
        {
            // Two missing URIs count as the same page, and one missing URI does not. Otherwise the
            // scheme, authority and path must match; the query and fragment are ignored.
            if (first == null && second == null)
                return true;
            if (first == null || second == null)
                return false;
            if (first.Scheme != second.Scheme)
                return false;

            if (first.Authority != second.Authority)
                return false;

            string path1 = NormalizePath(first.LocalPath);
            string path2 = NormalizePath(second.LocalPath);

            return path1 == path2;
        }

        string NormalizePath(string path)
        {
            if (path == null)
                path = string.Empty;

            // Adds a trailing slash when there is none, so "/a/b" and "/a/b/" compare equal.
            if (!path.EndsWith("/") && !path.EndsWith("\\"))
                path += '/';

            return path;
        }

        internal void ShiftVertically(int offset)
        {
            // Moves bounds, fragments and the clip region down by offset (up if negative), then
            // repeats this for all descendants.
            bounds.Y += offset;
            if (null != fragments)
            {
                for (int i = 0; i < fragments.Length; i++)
                {
                    fragments[i].top += offset;
                    fragments[i].bottom += offset;
                }
            }

            // Because clipRegion can be the same object as region, this may move region as well.
            if (null != clipRegion)
                clipRegion.ShiftVertically(offset);

            if (null != children)
            {
                foreach (HtmlBox kid in children)
                    kid.ShiftVertically(offset);
            }
        }

        /// <summary>
        /// Containing rectangles (clip rectangles).
        /// </summary>
        public class Region {
            /// <summary>
            /// A shared instance with no bands; Combine returns it for every empty result, so tests
            /// against Empty can use reference equality.
            /// </summary>
            static Region empty = new Region();

            public static Region Empty { get { return empty; } }


            private Region() {}

            private Region Clone () {
                Region clone = new Region();
                foreach (RegionBand band in bands) {
                    clone.bands.Add((RegionBand)band.Copy ());
                }

                return clone;
            }

            /// <summary>
            /// Expects rectangles in top-to-bottom order. A rectangle whose bottom does not pass
            /// the last band's bottom adds its x-range to that band; one that starts above that
            /// bottom is cut to start there. For example, with a band covering y 0–10, a rectangle
            /// at y 5–20 becomes a new band at 10–20.
            /// </summary>
            public Region(ColumnKey[] rects) {
                int inputRectCount = rects.Length;
                int topLimit = Int32.MinValue;
                // The first non-empty rectangle always starts a band, because its bottom is
                // greater than Int32.MinValue, so bands is never empty when a merge occurs.
                for (int i = 0; i < inputRectCount; i++) {
                    Rectangle r = (Rectangle)rects[i];
                    if (r.Width <= 0 || r.Height <= 0)
                        continue;

                    if (r.Bottom <= topLimit) {
                        // Combine with last region.
                        RegionBand last = bands[bands.Count - 1];
                        last.AddInterval (new Interval (r.Left, r.Right));
                        continue;
                    }

                    // Top cut.
                    if (r.Y < topLimit) {
                        r.Height -= topLimit - r.Y;
                        r.Y = topLimit;
                    }

                    // It is a new rectangle.
                    RegionBand band = new RegionBand (r);
                    bands.Add (band);

                    topLimit = r.Bottom;
                }

                // Seals every band and then normalizes the band list through Interval.Normalize.
                this.Normalize (null, true);
            }

            /// <summary>
            /// Null operands count as Empty. A non-empty first operand is cloned before it is
            /// changed, so neither input is modified; a second operand that is Empty returns the
            /// first operand itself.
            /// </summary>
            private static Region Combine (Region first, Region second, bool union) {
                if (null == first) first = empty;
                if (null == second) second = empty;

                if (first == empty && second == empty)
                    return empty;

                if (second == empty)
                    return first;

                // If this region is no bounds. Result is same to new region.
                if (first == empty)
                    return union ? second : first;

                Region clip1 = first.Clone ();
                clip1.Normalize (second, union);
                // A result with no bands is replaced by the Empty singleton.
                if (clip1.bands.Count == 0)
                    clip1 = empty;

                return clip1;
            }

            /// <summary>
            /// Merges the other region's bands in through Interval.Combine first, then
            /// re-normalizes the x-intervals of every band that changed before normalizing the band
            /// list.
            /// </summary>
            private void Normalize (Region other, bool union) {
                if (null != other)
                    Interval.Combine (bands, other.bands, union);

                foreach (RegionBand r in bands) {
                    r.Seal ();
                }

                Interval.Normalize (bands);
            }

            public static Region operator -(Region region1, Region region2) {
                return Combine (region1, region2, false);
            }

            public static Region operator +(Region region1, Region region2) {
                return Combine (region1, region2, true);
            }

            /// <summary>
            /// Tests only vertical overlap with any band and ignores x-intervals: for a band from
            /// 10 to 20, (5, 10) matches and (20, 25) does not.
            /// </summary>
            public bool ContainsPoint (int start, int end) {
                foreach (RegionBand band in bands) {
                    if (band.ContainsPoint (start, end))
                        return true;
                }

                return false;
            }


            List<RegionBand> bands = new List<RegionBand>();
            public List<RegionBand> Bands { get { return bands; } }

            public void ShiftVertically(int offset)
            {
                if (null == bands)
                    return;

                foreach(RegionBand band in bands)
                    band.ShiftVertically (offset);
            }


            /// <summary>
            /// A horizontal strip between Top and Bottom that holds the covered x-ranges.
            /// </summary>
            public class RegionBand : Interval {

                private RegionBand (int top, int bottom) : base(top, bottom){ }

                List<Interval> intervals = new List<Interval>();

                /// <summary>
                /// False after intervals are added or combined, so that Seal normalizes them only
                /// when needed.
                /// </summary>
                bool isSealed;
                public List<Interval> Intervals { get { return intervals; } }


                public RegionBand (Rectangle rect) : base(rect.Top, rect.Bottom) {
                    Interval rangeX = new Interval(rect.Left, rect.Right);
                    this.intervals.Add(rangeX);
                    isSealed = true; // It is not new ranges, or is null.
                }

                /// <summary>
                /// Returns whether any x-range remains, so the caller can tell when a band has
                /// become empty.
                /// </summary>
                protected override bool Combine (Interval other, bool union) {
                    RegionBand r2 = (RegionBand)other;
                    Interval.Combine (intervals, r2.intervals, union);
                    isSealed = false; // It is new ranges.
                    return intervals.Count > 0;
                }

                /// <summary>
                /// Bands match when their interval lists have equal starts and ends in the same
                /// order.
                /// </summary>
                protected override bool HasSameContent (Interval other) {
                    RegionBand r2 = (RegionBand)other;
                    if (intervals.Count != r2.intervals.Count)
                        return false;

                    for (int i = 0; i < intervals.Count; i++) {
                        Interval x1 = intervals[i];
                        Interval x2 = r2.intervals[i];
                        if (x1.start != x2.start || x1.end != x2.end)
                            return false;
                    }

                    return true;
                }


                public void AddInterval (Interval interval) {
                    isSealed = false; // It is new ranges.
                    intervals.Add (interval);
                }


                public void Seal () {
                    if (!isSealed) {
                        Interval.Normalize (intervals);
                        isSealed = true; // It is not new ranges, or is null.
                    }
                }

                /// <summary>
                /// Deep-copies the x-intervals; the copy starts unsealed, so the next Seal
                /// normalizes them again.
                /// </summary>
                public override Interval Copy () {
                    RegionBand clip = new RegionBand (this.Top, Bottom);
                    foreach (var zone in intervals) {
                        clip.intervals.Add (zone.Copy());
                    }

                    return clip;
                }

                public bool ContainsPoint (int start, int end) {
                    if (end < this.Top)
                        return false;

                    if (start >= this.Bottom)
                        return false;

                    return true;
                }

                /// <summary>
                /// Adds one rectangle per x-interval, each with the full height of the band.
                /// </summary>
                public void CollectRectangles (List<Rectangle> result) {
                    int h = this.Bottom - this.Top;

                    foreach (Interval x in this.intervals) {
                        Rectangle rect = new Rectangle (x.start, this.Top, x.end - x.start, h);
                        result.Add (rect);
                    }
                }

                public void ShiftVertically(int offset)
                {
                    this.Top += offset;
                    this.Bottom += offset;
                }
            }
        }



        /// <summary>
        /// One layer of boxes that share a layer key within a LayoutTree; it collects which boxes
        /// overlap its links and computes their clip regions.
        /// </summary>
        private class LayoutLine {
            int key;
            public int Key { get { return key; } }

            private LayoutTree tree;
            /// <summary>
            /// The line's position in its tree's lines array; PropagateFrom starts from the line
            /// after this one.
            /// </summary>
            int index;

            List<HtmlBox> items = new List<HtmlBox>();
            HtmlBox[] sorted;

            public LayoutLine (int key) {
                this.key = key;
            }

            public void Add (HtmlBox box) {
                items.Add (box);
            }

            public void AssignLayout (LayoutTree tree, int index) {
                this.tree = tree;
                this.index = index;

                // Sorting items in place keeps items and sorted in the same top-to-bottom order,
                // which CollectIntersecting's early exit depends on.
                items.Sort ((first, second) => first.bounds.Y - second.bounds.Y);
                sorted = items.ToArray ();

                for (int i = 0; i < sorted.Length; i++) {
                    HtmlBox node = sorted[i];
                    // A nested tree learns its owner line and its owner's position in that line,
                    // so its links can check later boxes in that line.
                    if (null != node.layoutTree) node.layoutTree.AssignLayout (this, i);
                }
            }

            /// <summary>
            /// Nested trees are processed first. Each visible link is then checked against later
            /// boxes in this line, against all boxes in lines with higher keys, and against later
            /// boxes in the owner's line.
            /// </summary>
            public void ResolveIntersections () {
                for (int i = 0; i < sorted.Length; i++) {
                    HtmlBox node = sorted[i];
                    if (null != node.layoutTree) node.layoutTree.Propagate ();
                    if (node.IsVisible == false || node.tagName != "A")
                        continue;

                    this.CollectIntersecting (node, i + 1);
                    tree.PropagateFrom (node, index + 1, true);
                }
            }

            /// <summary>
            /// Scans from startIndex in Y order and stops at the first box whose top lies below the
            /// link's bottom. Every box it passes, overlapping or not, has its nested tree scanned
            /// as well.
            /// </summary>
            public void CollectIntersecting (HtmlBox box, int startIndex) {
                for (int i = startIndex; i < items.Count; i++) {
                    HtmlBox node = items[i];
                    if (node.bounds.Y > box.bounds.Bottom)
                        return;

                    if (box.bounds.IntersectsWith (node.bounds)) {
                        if (null == box.overlaps)
                            box.overlaps = new List<HtmlBox> ();
                        box.overlaps.Add (node);
                    }

                    // Inside nested trees, the scan covers all lines and does not go back up, so
                    // each link searches only one level above its own tree.
                    if (null != node.layoutTree) node.layoutTree.PropagateFrom (box, 0, false);
                }
            }

            public void ComputeClip () {
                // Calculated the overlapping regions.
                for (int i = 0; i < sorted.Length; i++) {
                    // A box that is not a link, or a link with no overlaps, keeps its region as
                    // its clip region unchanged.
                    HtmlBox node = sorted[i];
                    if (node.tagName != "A" || null == node.overlaps) node.clipRegion = node.region;
                    else {
                        // Boxes with a null region add nothing, because Combine treats null as
                        // Empty.
                        Region overlap = Region.Empty;
                        foreach (HtmlBox node2 in node.overlaps)
                            if (!node2.excludeFromOverlap)
                                overlap += node2.region;
                        node.clipRegion = node.region - overlap;
                    }

                    // If resulting overlap is nothing. set it null.
                    if (node.clipRegion == Region.Empty) {
                        // A link left with nothing of its region is hidden and gets a null clip
                        // region.
                        node.clipRegion = null;
                        node.isVisible = false;
                    }

                    if (null != node.layoutTree) node.layoutTree.ComputeClip ();
                }
            }
        }

        /// <summary>
        /// Collects tagged descendants into lines keyed by layerKey. A hasOwnLayer box starts a
        /// nested tree for its own descendants, and the descendants of other boxes are flattened
        /// into this tree.
        /// </summary>
        class LayoutTree {
            private LayoutLine parentLine;
            /// <summary>
            /// The owner box's position in the parent line's sorted array.
            /// </summary>
            int index;
            /// <summary>
            /// Keeps lines in ascending layerKey order, which sets which lines count as later in
            /// PropagateFrom.
            /// </summary>
            SortedList<int, LayoutLine> lineMap = new SortedList<int, LayoutLine>();
            LayoutLine[] lines;

            public LayoutTree(HtmlBox root)
            {
                this.Collect (root);
            }

            private void Collect (HtmlBox box) {
                HtmlBox[] kids = box.children;
                foreach (HtmlBox kid in kids) {
                    if (kid.HasTagName) this.AddBox (kid);
                }
            }

            private void AddBox (HtmlBox box) {
                LayoutLine list = null;
                // A line is created even for an invisible box, so a line may be empty.
                if (!lineMap.TryGetValue (box.layerKey, out list)) {
                    list = new LayoutLine (box.layerKey);
                    lineMap.Add (box.layerKey, list);
                }

                // Only visible boxes take part in overlap checks, but the descendants of invisible
                // boxes are still collected.
                if (box.isVisible)
                    list.Add (box);

                if (box.hasOwnLayer)
                    box.layoutTree = new LayoutTree (box);
                else
                    this.Collect (box);

            }



            /// <summary>
            /// The root tree receives a null parent, which stops upward propagation at the root.
            /// </summary>
            public void AssignLayout (LayoutLine parent, int index) {
                parentLine = parent;
                this.index = index;
                lines = new LayoutLine[lineMap.Count];
                lineMap.Values.CopyTo (lines, 0);

                for (int i = 0; i < lines.Length; i++) {
                    lines[i].AssignLayout (this, i);
                }
            }

            public void Propagate () {
                foreach (LayoutLine list in lines) {
                    list.ResolveIntersections ();
                }
            }




            /// <summary>
            /// Checks the box against every line from startIndex onward; with goUp, it also checks
            /// later boxes in the owner's line.
            /// </summary>
            public void PropagateFrom (HtmlBox box, int startIndex, bool goUp) {
                for (int i = startIndex; i < lines.Length; i++) {
                    this.lines[i].CollectIntersecting (box, 0);
                }

                if (goUp && null != parentLine)
                    parentLine.CollectIntersecting (box, index + 1);
            }

            /// <summary>
            /// Must run after Propagate, because clip regions use the completed overlap lists.
            /// </summary>
            public void ComputeClip () {
                // Calculated the overlapping regions.
                foreach (LayoutLine list in lines)
                    list.ComputeClip ();
            }
        }
    }
}
