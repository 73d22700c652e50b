using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// An entry of the document's outline (bookmarks): a title that goes to a place in the document when clicked,
    /// with entries below it in <see cref="ChildNodes"/>.
    /// </summary>
    public class PdfBookmark : PdfObject
    {
        private PdfBookmarkCollection childNodes;

        public PdfBookmark(string text)
            : this(text, null)
        {
        }

        public PdfBookmark(string text, PdfDestination destination)
            : base(new PdfDictionary(), null)
        {
            Text = text;
            Destination = destination;
        }

        /// <summary>
        /// Gets or sets the title of the bookmark.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the place the bookmark goes to.
        /// </summary>
        public PdfDestination Destination { get; set; }

        /// <summary>
        /// Gets the bookmarks below this one.
        /// </summary>
        public PdfBookmarkCollection ChildNodes
        {
            get
            {
                if (childNodes == null) childNodes = new PdfBookmarkCollection(this);
                return childNodes;
            }
        }

        // Writes the outline item dictionaries of the children (Title, Dest, Parent, Prev, Next, First, Last,
        // Count) and returns the number of items below this one.
        internal int WriteOutline()
        {
            int count = 0;
            PdfDictionary dictionary = GetDictionary();
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                PdfBookmark child = ChildNodes[i];
                PdfDictionary item = child.GetDictionary();
                item.Clear();
                item["Title"] = new PdfString(child.Text ?? string.Empty);
                item["Parent"] = new PdfReference(dictionary);
                if (child.Destination != null) item["Dest"] = child.Destination.ToPdfObject();
                if (i > 0) item["Prev"] = new PdfReference(ChildNodes[i - 1].GetDictionary());
                if (i < ChildNodes.Count - 1) item["Next"] = new PdfReference(ChildNodes[i + 1].GetDictionary());
                int below = child.WriteOutline();
                if (below > 0) item["Count"] = new PdfNumber(below);
                count += 1 + below;
            }
            if (ChildNodes.Count > 0)
            {
                dictionary["First"] = new PdfReference(ChildNodes[0].GetDictionary());
                dictionary["Last"] = new PdfReference(ChildNodes[ChildNodes.Count - 1].GetDictionary());
            }
            return count;
        }
    }
}
