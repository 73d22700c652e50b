/*
 * Serves a JPEG thumbnail of an image that is named in the request path. WriteContent decodes the
 * p= value and maps it to a physical file. It loads the file only if it has a known image
 * extension and lies inside the application root. Images larger than 96 pixels on either side are
 * scaled so the longer side is 96 and the aspect ratio is kept; smaller images are sent as they
 * are. Any rejection or failure sends a built-in default image instead.
 */
using System;
using System.Web;
using System.IO;
using App.Internal;
using System.Drawing;
using System.Drawing.Imaging;

namespace App.Internal {
    class ThumbnailHandler : CachedResource {

        const string UrlKey = "tn";
        /// <summary>
        /// Upper limit, in pixels, for the longer side of a generated thumbnail.
        /// </summary>
        const int ThumbnailSize = 96;

        public ThumbnailHandler() : base(UrlKey) {
            VirtualUrlRegistry.RegisterHandler(this);
            VirtualUrlRegistry.GetUrl(UrlKey, string.Empty, "D8EBC38A-4237-4395-8227-8B234EC3EF12");
        }

        /// <summary>
        /// GetThumbnailImage requires an abort callback; returning false never cancels generation.
        /// </summary>
        bool AbortThumbnail() {
            return false;
        }

        static bool IsUnderApplicationRoot(string physicalPath) {
            string root = Path.GetFullPath(HttpContext.Current.Request.PhysicalApplicationPath);
            // Ending the root with a separator keeps a sibling folder whose name only starts with
            // the root's name, such as App2 beside App, from passing the prefix test.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(physicalPath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        protected override void WriteContent(StyleRequest request, HttpResponse response, object state) {
            // The image path is the text after the first "p=", which is URL-decoded, unwrapped by
            // ParseState and then cut at the first '|'.
            int i = request.HandlerPath.IndexOf("p=");
            string imagePath = request.HandlerPath.Substring(i + 2);
            imagePath = HttpUtility.UrlDecode(imagePath);
            imagePath = ObjectStateUtil.ParseState(imagePath).Value;

            imagePath = imagePath.Split(new char[] { '|' })[0];
            imagePath = HttpContext.Current.Request.MapPath(imagePath);

            Image image = null;
            Image thumb = null;
            try {
                try {
                    string ext = Path.GetExtension(imagePath).ToLower();
                    if ((ext == ".jpg" || ext == ".bmp" || ext == ".gif" || ext == ".tif" || ext == ".jpeg" || ext == ".png") && IsUnderApplicationRoot(imagePath)) {
                        image = new Bitmap(imagePath);
                        Size size = image.Size;

                        if (size.Width > ThumbnailSize || size.Height > ThumbnailSize) {
                            if (size.Width > size.Height) {
                                // The longer side becomes 96 and the other side scales by integer
                                // division: 400x200 gives 96x48, and 200x300 gives 64x96.
                                thumb = image.GetThumbnailImage(ThumbnailSize, ThumbnailSize * size.Height / size.Width, new Image.GetThumbnailImageAbort(AbortThumbnail), IntPtr.Zero);
                            } else {
                                thumb = image.GetThumbnailImage(ThumbnailSize * size.Width / size.Height, ThumbnailSize, new Image.GetThumbnailImageAbort(AbortThumbnail), IntPtr.Zero);
                            }
                        } else {
                            thumb = image;
                        }
                    }
                } catch {
                }

                // Reached when the extension or root check fails or loading throws, because the
                // catch above discards every exception.
                if (thumb == null) {
                    //Load the default image
                    thumb = new Bitmap(ResourceRegistry.Instance.OpenStream("00104001"));
                }

                response.ContentType = "image/Jpeg";
                thumb.Save(response.OutputStream, ImageFormat.Jpeg);
            } finally {
                if (thumb != null) {
                    thumb.Dispose();
                }

                if (image != null) {
                    image.Dispose();
                }
            }
        }

        public override bool IsEnabled() {
            return false;
        }
    }
}
