namespace VELTELIX.WebEngine
{
    using System;
    using System.Text;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Drawing.Imaging;
    using System.Net;

    /// <summary>
    /// Represents a cursor and its real-time state.
    /// </summary>
    public class Cursor
    {
        private CursorType type;
        private string mimeType;
        private byte[] data;
        private int hotSpotX = -1;
        private int hotSpotY = -1;

        /// <summary>
        /// Creates a cursor instance using one of the builtin types.
        /// </summary>
        /// <param name="type">The builtin cursor type. The cursor type cannot be CursorType.Custom.</param>
        public Cursor(CursorType type)
        {
            this.type = type;
            if (type == CursorType.Custom) throw new Exception("Can not use this constructor to create custom cursor.");
        }

        /// <summary>
        /// Constructs a cursor instance using a cursor image stored at the given URI location.
        /// </summary>
        /// <param name="uriString">The URI location of an image containing the cursor definition.</param>
        /// <param name="x">The value of the hot spot on the x-axis.</param>
        /// <param name="y">The value of the hot spot on the y-axis.</param>
        public Cursor(string uriString, int x, int y)
        {
            Uri uri = new Uri(uriString);

            // extract the mime type and image data
            string mimeType = null;
            byte[] data = null;
            if (uri.Scheme == "file")
            {
                string path = uri.LocalPath;

                data = File.ReadAllBytes(path);

                // get the MIME type using the extension
                Image image = Image.FromFile(path);
                try
                {
                    mimeType = "image/bmp";
                    Guid imageType = image.RawFormat.Guid;
                    foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
                    {
                        if (codec.FormatID == imageType)
                        {
                            mimeType = codec.MimeType;
                            break;
                        }
                    }
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
            else
            {
                // query the URI
                WebRequest req = WebRequest.Create(uri);
                WebResponse resp = req.GetResponse();
                try
                {
                    mimeType = resp.ContentType;
                    using (Stream respStream = resp.GetResponseStream())
                    {
                        int count;
                        byte[] buffer = new byte[10240];
                        MemoryStream dataStream = new MemoryStream();
                        while ((count = respStream.Read(buffer, 0, buffer.Length)) > 0)
                            dataStream.Write(buffer, 0, count);
                        data = dataStream.ToArray();
                    }
                }
                finally 
                {
                    if (resp != null) resp.Close();
                }
            }

            Initialize(mimeType, data, x, y);
        }

        /// <summary>
        /// Constructs a cursor instance using a cursor image stored at the given URI location.
        /// </summary>
        /// <param name="uri">The URI location of an image containing the cursor definition.</param>
        public Cursor(string uri) : this(uri, -1, -1) { }

        /// <summary>
        /// Constructs a cursor instance using the given MIME type and image data.
        /// </summary>
        /// <param name="mimeType">The MIME type.</param>
        /// <param name="data">The image data.</param>
        /// <param name="x">The value of the hot spot on the x-axis.</param>
        /// <param name="y">The value of the hot spot on the y-axis.</param>
        public Cursor(string mimeType, byte[] data, int x, int y)
        {
            Initialize(mimeType, data, x, y);
        }

        /// <summary>
        /// Constructs a cursor instance using the given MIME type and image data.
        /// </summary>
        /// <param name="mimeType">The MIME type.</param>
        /// <param name="data">The image data.</param>
        public Cursor(string mimeType, byte[] data) : this(mimeType, data, -1, -1) { }

        private void Initialize( string mimeType, byte[] data, int x, int y )
        {
            this.type = CursorType.Custom;
            this.mimeType = mimeType;
            this.data = data;
            this.hotSpotX = x;
            this.hotSpotY = y;
        }

        /// <summary>
        /// The cursor type.
        /// </summary>
        public CursorType Type { get { return type; } }

        /// <summary>
        /// Returns the hot spot.
        /// </summary>
        public Point HotSpot {
            get { return new Point(this.hotSpotX, this.hotSpotY); }
        }

        internal string ToCssString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("cursor:");
            switch (this.type)
            {
                case CursorType.Auto: sb.Append("auto"); break;
                case CursorType.Default: sb.Append("default"); break;
                case CursorType.None: sb.Append("none"); break;
                case CursorType.Help: sb.Append("help"); break;
                case CursorType.Pointer: sb.Append("pointer"); break;
                case CursorType.Progress: sb.Append("progress"); break;
                case CursorType.Wait: sb.Append("wait"); break;
                case CursorType.CrossHair: sb.Append("crosshair"); break;
                case CursorType.Text: sb.Append("text"); break;
                case CursorType.VerticalText: sb.Append("vertical-text"); break;
                case CursorType.Alias: sb.Append("alias"); break;
                case CursorType.Copy: sb.Append("copy"); break;
                case CursorType.Move: sb.Append("move"); break;
                case CursorType.NotAllowed: sb.Append("not-allowed"); break;
                case CursorType.ColResize: sb.Append("col-resize"); break;
                case CursorType.RowResize: sb.Append("row-resize"); break;
                case CursorType.EWResize: sb.Append("ew-resize"); break;
                case CursorType.NSResize: sb.Append("ns-resize"); break;
                case CursorType.NESWResize: sb.Append("nesw-resize"); break;
                case CursorType.NWSEResize: sb.Append("nwse-resize"); break;
                case CursorType.ZoomIn: sb.Append("zoom-in"); break;
                case CursorType.ZoomOut: sb.Append("zoom-out"); break;
                case CursorType.Grab: sb.Append("grab"); break;
                case CursorType.Custom:
                    string url = Host.Internal.DataUri.Create( this.mimeType, this.data );
                    sb.AppendFormat("url('{0}')", url);
                    if (this.hotSpotX >= 0 && this.hotSpotY >= 0)
                    {
                        sb.AppendFormat(CultureInfo.InvariantCulture, " {0} {1}", hotSpotX, hotSpotY);
                    }
                    sb.AppendFormat(",auto;");
                    break;
            }
            return sb.ToString();
        }
    }
}
