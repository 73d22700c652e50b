using System;
using System.Xml.Serialization;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using System.Windows.Forms;

using VELTELIX;
using App.Internal;


namespace VELTELIX.Web {
    public class AJAXPostedFile : IAnimationHost {
        internal string tempFileName;
        string clientFileName;
        string contentType;
        int length;
        internal string finalFileName;

        internal AJAXPostedFile() {
        }

        void IAnimationHost.Animate(string tempFile, string clientFile, string type, int size) {
            this.tempFileName = tempFile;
            this.clientFileName = clientFile;
            this.clientFileName = this.clientFileName.Replace(":", string.Empty);
            this.clientFileName = this.clientFileName.Replace("*", string.Empty);
            this.clientFileName = this.clientFileName.Replace("?", string.Empty);
            this.clientFileName = this.clientFileName.Replace("\"", string.Empty);
            this.clientFileName = this.clientFileName.Replace("<", string.Empty);
            this.clientFileName = this.clientFileName.Replace(">", string.Empty);
            this.clientFileName = this.clientFileName.Replace("|", string.Empty);
            this.contentType = type;
            this.length = size;
        }

        ///<summary>
        /// Gets the name of the temp file containing the posted file.
        ///</summary>
        public string TempFileName {
            get {
                if ((this.finalFileName) != null) {
                    return null;
                }
                return this.tempFileName;
            }
        }

        ///<summary>
        /// Gets the final file name.
        ///</summary>
        public string FinalFileName {
            get {
                return this.finalFileName;
            }
        }

        ///<summary>
        /// Gets the client side file name, such as 'Default.aspx'.
        ///</summary>
        public string ClientFileName {
            get {
                if ((this.clientFileName) == null) {
                    return null;
                }
                return Path.GetFileName(this.clientFileName);
            }
        }

        ///<summary>
        /// Gets the full client side file name, such as 'c:\temp\Default.aspx'. This value contains full path on IE, but may only be a file name in other browsers.
        ///</summary>
        public string FullClientFileName {
            get {
                return this.clientFileName;
            }
        }

        ///<summary>
        /// Gets the posted file content type.
        ///</summary>
        public string ContentType {
            get {
                return this.contentType;
            }
        }

        ///<summary>
        /// Gets the posted file size in bytes.
        ///</summary>
        public int Length {
            get {
                return this.length;
            }
        }
    }
}
