/*
 * Holds the PDF conversion settings (page size and margins, zoom, a load wait time, and an
 * optional HTML header and footer) with built-in defaults, and persists them to config.xml inside
 * a given folder. The constructor sets the defaults and the file path, Load overwrites properties
 * from the file, and Save writes every property back. Save produces the element layout Load reads:
 * page size and margins nested under Settings/PageLayout, and everything else directly under
 * Settings.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows;
using System.Xml;
using System.IO;

namespace VELTELIX.Pdf.Tools
{
    public class AppConfiguration
    {
        public string PageSize { get; set; }  //Letter;
        public float PageMarginLeft { get; set; } // = "1.0f";
        public float PageMarginTop { get; set; } // = "1.0f";
        public float PageMarginRight { get; set; } // = "1.0f";
        public float PageMarginBottom { get; set; } // = "1.0f";

        public float ZoomLevel { get; set; } // = "1.0f";
        public int MaxLoadWaitTime { get; set; } // = "0";

        public bool HasPageHeader { get; set; } // = "False";
        public string PageHeader { get; set; }
        public bool HasPageFooter { get; set; } // = "False";
        public string PageFooter { get; set; }

        /// <summary>
        /// The subFolder only decides where config.xml lives; the defaults set here stay in effect
        /// until Load succeeds.
        /// </summary>
        public AppConfiguration(String subFolder)
        {
            PageSize = "Letter";
            PageMarginLeft = 1.0f;
            PageMarginTop = 1.0f;
            PageMarginRight = 1.0f;
            PageMarginBottom = 1.0f;

            ZoomLevel = 1.0f;
            MaxLoadWaitTime = 0;

            HasPageHeader = false;
            // The braced tokens are kept as literal text; nothing in this class replaces them.
            PageHeader = "PDF converted from {url} <hr/>";
            HasPageFooter = false;
            PageFooter = "<div style=\"text-align:center\">Page {page_number}/{total_pages}</div>";

            // The field initializer has already run, so this combines with "config.xml". For
            // example, subFolder "html2pdf" gives "html2pdf\config.xml" on Windows.
            m_SettingFile = System.IO.Path.Combine(subFolder, m_SettingFile);
        }

        private string m_SettingFile = "config.xml";

        public void Load()
        {
            // Any failure, such as a missing file, a missing element or an unparsable number, is
            // swallowed. Properties assigned before the failing line keep their loaded values, and
            // the rest keep their earlier ones. A file without PageLayout fails on its first
            // lookup and so leaves every default untouched.
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(m_SettingFile);

                XmlNode pageLayout = doc.SelectSingleNode("Settings/PageLayout");
                PageSize = pageLayout["PageSize"].InnerText;
                // Parsing uses the current culture, as do the ToString calls in Save, so a file
                // round-trips while the machine's culture stays the same.
                PageMarginLeft = float.Parse(pageLayout["PageMarginLeft"].InnerText);
                PageMarginTop = float.Parse(pageLayout["PageMarginTop"].InnerText);
                PageMarginRight = float.Parse(pageLayout["PageMarginRight"].InnerText);
                PageMarginBottom = float.Parse(pageLayout["PageMarginBottom"].InnerText);

                XmlNode setting = doc.SelectSingleNode("Settings");
                ZoomLevel = float.Parse(setting["ZoomLevel"].InnerText);
                MaxLoadWaitTime = int.Parse(setting["MaxLoadWaitTime"].InnerText);

                HasPageHeader = bool.Parse(setting["HasPageHeader"].InnerText);
                HasPageFooter = bool.Parse(setting["HasPageFooter"].InnerText);
                PageHeader = setting["PageHeader"].InnerText;
                PageFooter = setting["PageFooter"].InnerText;
            }
            catch (Exception)
            {
            }
        }
        public void Save()
        {
            StringBuilder strBuilder = new StringBuilder();
            System.Xml.XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            // Writing into a StringBuilder makes the XML declaration name UTF-16, which matches
            // the Encoding.Unicode used when the file is written.
            XmlWriter xmlWriter = XmlWriter.Create(strBuilder, settings);
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("Settings");

            xmlWriter.WriteStartElement("PageLayout");
            xmlWriter.WriteStartElement("PageSize");
            xmlWriter.WriteString(this.PageSize);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("PageMarginLeft");
            xmlWriter.WriteString(this.PageMarginLeft.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("PageMarginTop");
            xmlWriter.WriteString(this.PageMarginTop.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("PageMarginRight");
            xmlWriter.WriteString(this.PageMarginRight.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("PageMarginBottom");
            xmlWriter.WriteString(this.PageMarginBottom.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("ZoomLevel");
            xmlWriter.WriteString(this.ZoomLevel.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("MaxLoadWaitTime");
            xmlWriter.WriteString(this.MaxLoadWaitTime.ToString());
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("HasPageHeader");
            xmlWriter.WriteString(this.HasPageHeader.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("PageHeader");
            // WriteString escapes markup, so the default header's "<hr/>" is stored as
            // "&lt;hr/&gt;", and InnerText in Load turns it back into "<hr/>".
            xmlWriter.WriteString(this.PageHeader);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("HasPageFooter");
            xmlWriter.WriteString(this.HasPageFooter.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("PageFooter");
            xmlWriter.WriteString(this.PageFooter);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndDocument();
            // Flush pushes the writer's buffered output into strBuilder before strBuilder is read
            // below.
            xmlWriter.Flush();

            Directory.CreateDirectory(Path.GetDirectoryName(m_SettingFile)); // html2pdf/ is not there on the first run
            System.IO.File.WriteAllText(m_SettingFile, strBuilder.ToString(), Encoding.Unicode);
        }
    }
}
