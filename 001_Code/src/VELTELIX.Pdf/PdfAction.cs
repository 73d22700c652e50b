using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// An action a PDF reader performs, e.g. when a link is clicked.
    /// </summary>
    public abstract class PdfAction
    {
        // Reads an action dictionary (null for action types this library does not handle).
        internal static PdfAction Load(FormDocument ctx, PdfDictionary dict)
        {
            switch (dict.GetString("S"))
            {
                case "URI":
                    return new PdfUriAction(dict.GetString("URI"));
                case "Launch":
                    PdfObject2 file = dict["F"].Resolved;
                    if (file is PdfDictionary) file = ((PdfDictionary)file)["F"].Resolved;
                    return new PdfLaunchAction(file == null ? null : file.ToString(), dict.GetBool("NewWindow", false));
                default:
                    return null;
            }
        }

        // The action dictionary as PDF writes it.
        internal abstract PdfObject2 ToPdfObject();
    }

    /// <summary>
    /// Opens a URI (e.g. a web address).
    /// </summary>
    public class PdfUriAction : PdfAction
    {
        public PdfUriAction(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; set; }

        internal override PdfObject2 ToPdfObject()
        {
            PdfDictionary dict = PdfDictionary.Create("Action", null);
            dict["S"] = new PdfName("URI");
            dict["URI"] = new PdfString(Uri ?? string.Empty);
            return dict;
        }
    }

    /// <summary>
    /// Opens a file (a document or an application).
    /// </summary>
    public class PdfLaunchAction : PdfAction
    {
        public PdfLaunchAction(string fileName, bool newWindow)
        {
            FileName = fileName;
            NewWindow = newWindow;
        }

        public string FileName { get; set; }

        public bool NewWindow { get; set; }

        internal override PdfObject2 ToPdfObject()
        {
            PdfDictionary dict = PdfDictionary.Create("Action", null);
            dict["S"] = new PdfName("Launch");
            dict["F"] = new PdfString(FileName ?? string.Empty);
            if (NewWindow) dict.SetBool("NewWindow", true);
            return dict;
        }
    }
}
