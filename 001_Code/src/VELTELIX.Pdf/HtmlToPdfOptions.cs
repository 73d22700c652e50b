using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using Host.Internal;
using Pdf.Internal;
using VELTELIX.WebBrowser;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// How the converter produces the PDF pages.
    /// </summary>
    public enum HtmlToPdfAutoFitMode
    {
        None = 0,
        ShrinkToFit = 1,
        ScaleToFit = 2
    }

    /// <summary>
    /// When the converter starts: once the page is loaded (Auto), when the page calls eopdf.convert()
    /// (Manual), or both.
    /// </summary>
    public enum HtmlToPdfTriggerMode
    {
        Auto = 0,
        Manual = 1,
        Dual = 2
    }

    /// <summary>
    /// How server certificates are checked.
    /// </summary>
    public enum SSLVerificationMode
    {
        None = 0,
        VerifyCertificate = 1,
        VerifyHost = 2
    }

    /// <summary>
    /// Page break of an element.
    /// </summary>
    public enum PageBreakMode
    {
        None = 0,
        Before = 1,
        After = 2,
        Avoid = 3
    }

    public delegate void PdfPageEventHandler(object sender, PdfPageEventArgs e);

    /// <summary>
    /// Arguments of the BeforeRenderPage and AfterRenderPage events.
    /// </summary>
    public class PdfPageEventArgs : EventArgs
    {
        public PdfPageEventArgs(PdfPage page)
        {
            Page = page;
        }

        public PdfPage Page { get; private set; }
    }

    /// <summary>
    /// A client certificate given to the server when it asks for one.
    /// </summary>
    public class ClientCertificate
    {
        private readonly string fileName;
        private readonly string password;

        public ClientCertificate(string fileName, string password)
        {
            this.fileName = fileName;
            this.password = password;
        }

        // The certificate file.
        internal string GetFileName() { return fileName; }

        // Its password.
        internal string GetPassword() { return password; }
    }

    /// <summary>
    /// Options of HTML to PDF conversions. All lengths are in inches.
    /// </summary>
    public partial class HtmlToPdfOptions : ICloneable
    {
        private const float DefaultColumnGap = 0.25f;
        private NameValueCollection formData;
        private CookieCollection cookies = new CookieCollection();

        public HtmlToPdfOptions()
        {
            ZoomLevel = 1f;
            MaxLoadWaitTime = 60000;
            HeaderHtmlPosition = float.NaN;
            FooterHtmlPosition = float.NaN;
            FirstPageNumber = 1;
            StartPageIndex = -1;
            ColumnCount = -1;
            AutoFitX = HtmlToPdfAutoFitMode.ShrinkToFit;
            AutoFitY = HtmlToPdfAutoFitMode.None;
            SSLVerificationMode = SSLVerificationMode.VerifyHost;
        }

        /// <summary>Page size; empty = the page's own @page size, else Letter.</summary>
        public SizeF PageSize { get; set; }

        /// <summary>Where the content goes on the page; empty = one inch margins.</summary>
        public RectangleF OutputArea { get; set; }

        public VELTELIX.Base.Orientation Orientation { get; set; }

        /// <summary>Zoom of the content (1 = 96 CSS pixels per inch).</summary>
        public float ZoomLevel { get; set; }

        public HtmlToPdfAutoFitMode AutoFitX { get; set; }

        public HtmlToPdfAutoFitMode AutoFitY { get; set; }

        public bool AutoAdjustForDPI { get; set; }

        public HtmlToPdfMode Mode { get; set; }

        /// <summary>Longest wait for the page to load, in milliseconds.</summary>
        public int MaxLoadWaitTime { get; set; }

        /// <summary>Shortest wait after the page has loaded, in milliseconds.</summary>
        public int MinLoadWaitTime { get; set; }

        public HtmlToPdfTriggerMode TriggerMode { get; set; }

        /// <summary>Base URL of the HTML given to ConvertHtml (relative links resolve against it).</summary>
        public string BaseUrl { get; set; }

        public string HeaderHtmlFormat { get; set; }

        public string FooterHtmlFormat { get; set; }

        /// <summary>Top of the header, from the top of the page (NaN = 0.2 inch).</summary>
        public float HeaderHtmlPosition { get; set; }

        /// <summary>Top of the footer, from the top of the page (NaN = half an inch above the bottom).</summary>
        public float FooterHtmlPosition { get; set; }

        public string[] HeaderHtmls { get; set; }

        public string[] FooterHtmls { get; set; }

        public int FirstPageNumber { get; set; }

        public int FirstHeaderFooterPageIndex { get; set; }

        /// <summary>Page of the output document to start on (-1 = a new page).</summary>
        public int StartPageIndex { get; set; }

        /// <summary>Vertical position on the start page to start at.</summary>
        public float StartPosition { get; set; }

        public int ColumnCount { get; set; }

        public int StartColumnIndex { get; set; }

        public bool UsePrintMedia { get; set; }

        public bool GeneratePageImages { get; set; }

        public bool GenerateTags { get; set; }

        public bool RepeatTableHeaderAndFooter { get; set; }

        public bool RetrieveNodeText { get; set; }

        public bool NoLink { get; set; }

        public bool AutoBookmark { get; set; }

        public bool NoCache { get; set; }

        public bool ThrowOnHttpError { get; set; }

        /// <summary>Ids (separated by ';') of the only elements to show.</summary>
        public string VisibleElementIds { get; set; }

        /// <summary>Ids (separated by ';') of elements to hide.</summary>
        public string InvisibleElementIds { get; set; }

        public string UserStyleSheet { get; set; }

        public string JSInitCode { get; set; }

        /// <summary>Headers ("Name: value") added to the request of the main page.</summary>
        public string[] AdditionalHeaders { get; set; }

        /// <summary>Cookies sent with every request.</summary>
        public CookieCollection Cookies
        {
            get { return cookies; }
        }

        /// <summary>Data posted to the URL (ConvertUrl).</summary>
        public byte[] PostData { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public ClientCertificate ClientCertificate { get; set; }

        public SSLVerificationMode SSLVerificationMode { get; set; }

        public CertificateErrorHandler CertificateError { get; set; }

        public PdfPageEventHandler BeforeRenderPage { get; set; }

        public PdfPageEventHandler AfterRenderPage { get; set; }

        // Skips the first layout pass at a short view height.
        internal bool SkipShortViewPass;

        // Keeps whole fonts (no subset): used when a font file is extracted from the output.
        internal bool KeepWholeFonts;

        /// <summary>
        /// Continues the next conversion where result ended (page, position, column, page number).
        /// </summary>
        public void Follow(HtmlToPdfResult result)
        {
            if (result == null) throw new ArgumentNullException("result");
            StartPageIndex = result.EndPageIndex;
            StartPosition = result.EndPosition;
            StartColumnIndex = result.EndColumnIndex;
            FirstPageNumber = result.NextPageNumber;
        }

        internal bool HasHeader()
        {
            return HeaderHtmls != null || !string.IsNullOrEmpty(HeaderHtmlFormat);
        }

        internal bool HasFooter()
        {
            return FooterHtmls != null || !string.IsNullOrEmpty(FooterHtmlFormat);
        }

        /// <summary>
        /// The ratio of CSS pixels to device pixels at dpi: the zoom level (at least 0.01), adjusted so that a
        /// CSS inch stays an inch at any dpi.
        /// </summary>
        internal float _GetValidzoomlevel(double dpi)
        {
            float zoom = ZoomLevel < 0.01f ? 1f : ZoomLevel;
            if (dpi > 0) zoom = (float)(zoom * dpi / 96.0);
            return zoom;
        }

        internal float GetZoomRatio(float dpi)
        {
            return _GetValidzoomlevel(dpi);
        }

        internal float GetZoomRatio(double dpi)
        {
            return _GetValidzoomlevel(dpi);
        }

        /// <summary>
        /// Column layout: columns per page, the start column on its page, column width and gap (inches);
        /// returns how many whole pages StartColumnIndex passes.
        /// </summary>
        internal int GetColumnLayout(out int columnCount, out int startColumn, out float columnWidth, out float columnGap)
        {
            columnCount = ColumnCount < 1 ? 1 : ColumnCount;
            columnGap = columnCount > 1 ? DefaultColumnGap : 0f;
            columnWidth = (OutputArea.Width - columnGap * (columnCount - 1)) / columnCount;
            int start = StartColumnIndex < 0 ? 0 : StartColumnIndex;
            startColumn = start % columnCount;
            return start / columnCount;
        }

        internal void GetPageMetrics(out int columnCount, out int startColumn, out float columnWidth, out float columnGap)
        {
            GetColumnLayout(out columnCount, out startColumn, out columnWidth, out columnGap);
        }

        /// <summary>
        /// The form fields to submit (created on first use).
        /// </summary>
        internal NameValueCollection GetFormData()
        {
            if (formData == null) formData = new NameValueCollection();
            return formData;
        }

        /// <summary>
        /// The form fields, URL-encoded (null when there are none).
        /// </summary>
        internal string GetEncodedFormData()
        {
            if (formData == null || formData.Count == 0) return null;
            StringBuilder sb = new StringBuilder();
            foreach (string key in formData.AllKeys)
            {
                foreach (string value in formData.GetValues(key) ?? new string[] { string.Empty })
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(value));
                }
            }
            return sb.ToString();
        }

        object ICloneable.Clone()
        {
            HtmlToPdfOptions copy = (HtmlToPdfOptions)MemberwiseClone();
            copy.cookies = CookieUtil.CopyCookies(cookies);
            if (formData != null) copy.formData = new NameValueCollection(formData);
            if (AdditionalHeaders != null) copy.AdditionalHeaders = (string[])AdditionalHeaders.Clone();
            if (HeaderHtmls != null) copy.HeaderHtmls = (string[])HeaderHtmls.Clone();
            if (FooterHtmls != null) copy.FooterHtmls = (string[])FooterHtmls.Clone();
            return copy;
        }

        private const int SerialVersion = 1;

        /// <summary>
        /// Saves the options that can travel (no event handlers or certificates) as bytes; Deserialize
        /// restores them into an options object (ASPXToPDF takes them across requests).
        /// </summary>
        public byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            IStringSink sink = new BinaryWriterAdapter(w);
            w.Write(SerialVersion);
            w.Write(PageSize.Width); w.Write(PageSize.Height);
            w.Write(OutputArea.X); w.Write(OutputArea.Y); w.Write(OutputArea.Width); w.Write(OutputArea.Height);
            w.Write((int)Orientation);
            w.Write(ZoomLevel);
            w.Write((int)AutoFitX); w.Write((int)AutoFitY);
            w.Write(AutoAdjustForDPI);
            w.Write((int)Mode);
            w.Write(MaxLoadWaitTime); w.Write(MinLoadWaitTime);
            w.Write((int)TriggerMode);
            CookieStringIO.WriteString(sink, BaseUrl);
            CookieStringIO.WriteString(sink, HeaderHtmlFormat);
            CookieStringIO.WriteString(sink, FooterHtmlFormat);
            w.Write(HeaderHtmlPosition); w.Write(FooterHtmlPosition);
            WriteStrings(sink, w, HeaderHtmls);
            WriteStrings(sink, w, FooterHtmls);
            w.Write(FirstPageNumber); w.Write(FirstHeaderFooterPageIndex);
            w.Write(StartPageIndex); w.Write(StartPosition);
            w.Write(ColumnCount); w.Write(StartColumnIndex);
            w.Write(UsePrintMedia); w.Write(GeneratePageImages); w.Write(GenerateTags);
            w.Write(RepeatTableHeaderAndFooter); w.Write(RetrieveNodeText); w.Write(NoLink); w.Write(AutoBookmark);
            w.Write(NoCache); w.Write(ThrowOnHttpError);
            CookieStringIO.WriteString(sink, VisibleElementIds);
            CookieStringIO.WriteString(sink, InvisibleElementIds);
            CookieStringIO.WriteString(sink, UserStyleSheet);
            CookieStringIO.WriteString(sink, JSInitCode);
            WriteStrings(sink, w, AdditionalHeaders);
            CookieUtil.WriteCookies(sink, cookies);
            w.Write(PostData != null);
            if (PostData != null) { w.Write(PostData.Length); w.Write(PostData); }
            CookieStringIO.WriteString(sink, UserName);
            CookieStringIO.WriteString(sink, Password);
            w.Write((int)SSLVerificationMode);
            w.Write(JpegQualityLevel);
            w.Flush();
            return stream.ToArray();
        }

        /// <summary>
        /// Restores options saved by Serialize into options.
        /// </summary>
        public static void Deserialize(byte[] data, HtmlToPdfOptions options)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (options == null) throw new ArgumentNullException("options");
            BinaryReader r = new BinaryReader(new MemoryStream(data, false));
            if (r.ReadInt32() != SerialVersion) throw new ArgumentException("The data are no serialized HtmlToPdfOptions.");
            options.PageSize = new SizeF(r.ReadSingle(), r.ReadSingle());
            options.OutputArea = new RectangleF(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            options.Orientation = (VELTELIX.Base.Orientation)r.ReadInt32();
            options.ZoomLevel = r.ReadSingle();
            options.AutoFitX = (HtmlToPdfAutoFitMode)r.ReadInt32();
            options.AutoFitY = (HtmlToPdfAutoFitMode)r.ReadInt32();
            options.AutoAdjustForDPI = r.ReadBoolean();
            options.Mode = (HtmlToPdfMode)r.ReadInt32();
            options.MaxLoadWaitTime = r.ReadInt32();
            options.MinLoadWaitTime = r.ReadInt32();
            options.TriggerMode = (HtmlToPdfTriggerMode)r.ReadInt32();
            options.BaseUrl = CookieStringIO.ReadString(r);
            options.HeaderHtmlFormat = CookieStringIO.ReadString(r);
            options.FooterHtmlFormat = CookieStringIO.ReadString(r);
            options.HeaderHtmlPosition = r.ReadSingle();
            options.FooterHtmlPosition = r.ReadSingle();
            options.HeaderHtmls = ReadStrings(r);
            options.FooterHtmls = ReadStrings(r);
            options.FirstPageNumber = r.ReadInt32();
            options.FirstHeaderFooterPageIndex = r.ReadInt32();
            options.StartPageIndex = r.ReadInt32();
            options.StartPosition = r.ReadSingle();
            options.ColumnCount = r.ReadInt32();
            options.StartColumnIndex = r.ReadInt32();
            options.UsePrintMedia = r.ReadBoolean();
            options.GeneratePageImages = r.ReadBoolean();
            options.GenerateTags = r.ReadBoolean();
            options.RepeatTableHeaderAndFooter = r.ReadBoolean();
            options.RetrieveNodeText = r.ReadBoolean();
            options.NoLink = r.ReadBoolean();
            options.AutoBookmark = r.ReadBoolean();
            options.NoCache = r.ReadBoolean();
            options.ThrowOnHttpError = r.ReadBoolean();
            options.VisibleElementIds = CookieStringIO.ReadString(r);
            options.InvisibleElementIds = CookieStringIO.ReadString(r);
            options.UserStyleSheet = CookieStringIO.ReadString(r);
            options.JSInitCode = CookieStringIO.ReadString(r);
            options.AdditionalHeaders = ReadStrings(r);
            options.cookies = CookieUtil.ReadCookies(r) ?? new CookieCollection();
            options.PostData = r.ReadBoolean() ? r.ReadBytes(r.ReadInt32()) : null;
            options.UserName = CookieStringIO.ReadString(r);
            options.Password = CookieStringIO.ReadString(r);
            options.SSLVerificationMode = (SSLVerificationMode)r.ReadInt32();
            options.JpegQualityLevel = r.ReadInt32();
        }

        private static void WriteStrings(IStringSink sink, BinaryWriter w, string[] values)
        {
            w.Write(values == null ? -1 : values.Length);
            if (values != null)
                foreach (string s in values) CookieStringIO.WriteString(sink, s);
        }

        private static string[] ReadStrings(BinaryReader r)
        {
            int count = r.ReadInt32();
            if (count < 0) return null;
            string[] values = new string[count];
            for (int i = 0; i < count; i++) values[i] = CookieStringIO.ReadString(r);
            return values;
        }
    }
}
