/*
 * Keeps an ordered list of uploaded files, each with a client name, content type, length and final
 * file name, and removes duplicate final names without regard to case. The list is stored as one
 * text string, with records split by carriage returns and fields split by '|'. That string goes
 * into view state on every save, and also into the session variable named by SessionVarName
 * whenever one is set. On load, a stored session copy replaces whatever view state restored.
 * Render throws unless at least one of the two stores is active.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using VELTELIX;
using App.Internal;


namespace VELTELIX.Web {
    [ToolboxData("<{0}:AJAXPostedFileList runat=\"server\"></{0}:AJAXPostedFileList>")]
    [Description("AJAXPostedFileList maintains the final file list for an AJAXUploader control.")]
    [ToolboxBitmap(typeof(AJAXPostedFileList), "AJAXPostedFileList.bmp")]
    [Designer(typeof(PlaceholderOnlyDesigner))]
    public class AJAXPostedFileList : System.Web.UI.Control {
        /// <summary>
        /// files keeps insertion order for Items and Delete, while fileNames holds only lowercased
        /// final names as a lookup set; both must change together or duplicate detection drifts
        /// from the list.
        /// </summary>
        ArrayList files = new ArrayList();
        Hashtable fileNames = new Hashtable();
        /// <summary>
        /// Set only by SaveViewState, which ASP.NET calls before Render only when view state is
        /// enabled, so Render can tell whether the list will survive a postback.
        /// </summary>
        bool viewStateSaved;

        ///<summary>
        /// Gets or sets the name of the session variable used to store the file list.
        ///</summary>
        [DefaultValue((string)null)]
        [Description("Gets or sets the name of the session variable used to store the file list.")]
        public string SessionVarName {
            get {
                // Kept in ViewState under "sid", so by OnLoad the name is already restored from
                // the previous request.
                return (string)this.ViewState["sid"];
            }
            set {
                this.ViewState["sid"] = value;
            }
        }

        ///<summary>
        /// Gets the file list.
        ///</summary>
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Description("Gets the file list.")]
        public AJAXPostedFile[] Items {
            get {
                // Returns a new array each call, so removing or replacing its elements does not
                // change the list; use Delete for that.
                return (AJAXPostedFile[])(this.files.ToArray(typeof(AJAXPostedFile)));
            }
        }

        void AddFile(AJAXPostedFile postedFile) {
            // Duplicates are matched on the lowercased final name, so "Up\A.TXT" after "up\a.txt"
            // is ignored; FinalFileName must be non-null or ToLower throws.
            string vt = postedFile.FinalFileName.ToLower();
            if (this.fileNames.Contains(vt)) {
                return;
            }
            this.fileNames[vt] = string.Empty;
            this.files.Add(postedFile);
        }

        internal void AddFiles(AJAXPostedFile[] postedFiles) {
            foreach (AJAXPostedFile file in postedFiles) {
                this.AddFile(file);
            }
            // Mirrors the whole list into session after each batch so another request reading that
            // variable sees the same files.
            string sessionVarName = this.SessionVarName;
            if (StringHelpers.IsNonEmpty(sessionVarName)) {
                if (this.Page != null) {
                    if (this.Page.Session != null) {
                        this.Page.Session[sessionVarName] = this.SaveToString();
                    }
                }
            }
        }

        ///<summary>
        /// Deletes an existing file based on its index.
        ///<param name="index">The 0 based index</param>
        ///</summary>
        public void Delete(int index) {
            // An out-of-range index throws here, before anything is changed; after this the entry
            // leaves both collections before the disk file is deleted, so a failing File.Delete
            // leaves the entry removed but the session copy not updated.
            AJAXPostedFile postedFile = (AJAXPostedFile)this.files[index];
            this.fileNames.Remove(postedFile.FinalFileName.ToLower());
            this.files.RemoveAt(index);
            File.Delete(postedFile.FinalFileName);
            string sessionVarName = this.SessionVarName;
            if (StringHelpers.IsNonEmpty(sessionVarName)) {
                if (this.Page != null) {
                    if (this.Page.Session != null) {
                        this.Page.Session[sessionVarName] = this.SaveToString();
                    }
                }
            }
        }

        protected override void OnLoad(System.EventArgs e) {
            string sessionVarName = this.SessionVarName;
            // LoadViewState has already run on a postback, so a session copy read here overrides
            // the view-state list rather than being overridden by it.
            if (StringHelpers.IsNonEmpty(sessionVarName)) {
                if (this.Page != null) {
                    if (this.Page.Session != null) {
                        this.LoadFromString((string)(this.Page.Session[sessionVarName]));
                    }
                }
            }
            base.OnLoad(e);
        }

        protected override object SaveViewState() {
            this.viewStateSaved = true;
            // Bundles the base state with the serialized list; LoadViewState unpacks the same Pair
            // order.
            Pair p = new Pair(base.SaveViewState(), this.SaveToString());
            return p;
        }

        protected override void LoadViewState(object savedState) {
            Pair p = (Pair)savedState;
            if (p != null) {
                base.LoadViewState(p.First);
                this.LoadFromString((string)(p.Second));
            }
        }

        void LoadFromString(string saved) {
            // A null input, such as an unset session variable, keeps the current list instead of
            // clearing it.
            if (saved == null) {
                return;
            }
            this.files.Clear();
            this.fileNames.Clear();
            // Example: "a.txt|text/plain|12|up/a.txt" yields one file of length 12; records
            // without exactly four fields, such as the single empty piece of an empty list, are
            // skipped, and a non-numeric third field makes int.Parse throw.
            foreach (string st in saved.Split('\r')) {
                string[] sections = st.Split('|');
                if (sections.Length == 4) {
                    AJAXPostedFile file = new AJAXPostedFile();
                    ((IAnimationHost)file).Animate(null, sections[0], sections[1], int.Parse(sections[2]));
                    // Animate was given a null temp file, so TempFileName returns null for
                    // restored entries; Animate also strips ':', '*', '?', '"', '<', '>' and '|'
                    // from the client name.
                    file.finalFileName = sections[3];
                    this.AddFile(file);
                }
            }
        }

        string SaveToString() {
            StringBuilder sb = new StringBuilder();
            foreach (AJAXPostedFile file in this.files) {
                if (sb.Length != 0) {
                    sb.Append("\r");
                }
                // Two files give "a.txt|text/plain|12|up/a.txt\rb.png|image/png|40|up/b.png"; the
                // separator goes in only before the second and later records.
                string section = string.Format("{0}|{1}|{2}|{3}", file.FullClientFileName, file.ContentType, file.Length, file.FinalFileName);
                sb.Append(section);
            }
            return sb.ToString();
        }

        protected override void Render(HtmlTextWriter writer) {
            // The check is skipped when PropertyFilterHost reports the control as attached, the
            // same test WebControlBase uses to set its designMode flag.
            if (!DesignerServices.PropertyFilterHost.IsAttached(this)) {
                if (!this.viewStateSaved) {
                    if (!StringHelpers.IsNonEmpty(this.SessionVarName)) {
                        throw new Exception(string.Format("ViewState is not enabled on AJAXPostedFileList '{0}' or one of its parent control. AJAXPostedFileList requires ViewState to be enabled, or SessionVarName to be set to function properly.", this.ID));
                    }
                }
            }
            base.Render(writer);
        }
    }
}
