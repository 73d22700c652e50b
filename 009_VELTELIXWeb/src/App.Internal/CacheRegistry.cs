/*
 * Generates images on request and writes them to the HTTP response as GIF data. CacheRegistry
 * registers itself as a virtual-URL handler and parses the handler URL's query (type, img1, img2,
 * edge, depth, reverse). It loads the source bitmaps from nested handler URLs, embedded resources,
 * same-host URLs or files under the application root. It then builds an overlaid, cropped or
 * greyed IndexedBitmap, which ImageResponseWriter sends, and its last-modified time is the newer
 * of the two source times. DesignerServices lazily fills shared static services under a lock on
 * first access, NavigatorControlCollection limits child-control changes, and IndexedState keeps an
 * index per ResultKind in a StateNode.
 */
namespace App.Internal {
    using System;
    using System.Drawing;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;
    using System.IO;
    using System.Net;
    using System.Reflection;


#region [File ImageResponseWriter.cs]

    internal class ImageResponseWriter {
        /// <summary>
        /// With a response, clears it, sets headers from the extension's content type, writes the
        /// bytes and ends the response; with a null response, the bytes go to the output stream of
        /// an OutputContext taken from DesignerServices.DataBindingHost instead.
        /// </summary>
        public static void WriteImage(HttpResponse response, byte[]data, string extension) {
            OutputContext context=null;
            // True only when response is null, so the binder context is created just for that
            // case.
            if((response==null?false:true) == false){
                context=DesignerServices.DataBindingHost.CreateBinder();
            }else{
                response.Clear();
            }
            string contentType=GetContentType(extension);
            VirtualUrlRegistry.SetResponseHeaders(response, contentType, true);
            if(response!=null){
                response.OutputStream.Write(data, 0, data.Length);
                // End stops further processing of the request, so nothing after this call adds to
                // the output.
                response.End();
            }else{
                context.OutputStream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Scans the palette in order and returns the first entry whose alpha is 0, rebuilt as an
        /// opaque color with the same RGB; with no such entry (or an empty palette, as for
        /// non-indexed images) the result is Color.Empty.
        /// </summary>
        static public Color GetTransparentColor(Image image) {
            System.Drawing.Imaging.ColorPalette palette=image.Palette;
            for(int z=0; z < palette.Entries.Length; z ++){
                Color color=palette.Entries[z];
                if((color.A==0?false:true) == false){
                    return Color.FromArgb(color.R, color.G, color.B);
                }
            }
            return Color.Empty;
        }

        /// <summary>
        /// Comparison is case-insensitive because of ToLower; ".cur" and ".jpg" both map to
        /// image/jpeg, and null or any other extension falls back to image/gif.
        /// </summary>
        static public string GetContentType(string extension) {
            if(extension!=null){
                string ext=extension.ToLower();
				if (ext == ".gif") 
					return "image/gif";
					
				if (ext== ".cur" || ext== ".jpg") 
					return "image/jpeg";
					
				if (ext == ".png")
					return "image/png";
                
            }
            return "image/gif";
        }
    }
#endregion

#region [File CacheRegistry.cs]

    /// <summary>
    /// Handler that builds images from query parameters; the base class supplies caching keyed on
    /// GetLastModified and calls WriteContent to produce the body.
    /// </summary>
    internal class CacheRegistry: CachedResource {
        /// <summary>
        /// Shared by all instances through Url and set at most once by Initialize.
        /// </summary>
        static string imageUrl;
        private const string HandlerName = "overlap_image_generator";
        static Regex queryPattern;
        /// <summary>
        /// The pattern matches "&amp;name=value", with a non-blank name taken as short as possible
        /// and a value running up to the next '&amp;'; ParseQuery relies on each parameter being
        /// preceded by '&amp;'.
        /// </summary>
        static CacheRegistry(){
			queryPattern=new Regex("&(\\S+?)=([^&]+)",RegexOptions.Compiled); 
        }

        private enum ImageType {
            Overlay, Crop, Disabled
        }

        /// <summary>
        /// Each new instance registers itself with VirtualUrlRegistry under HandlerName, so the
        /// registry can route handler URLs to it.
        /// </summary>
        public CacheRegistry():base(HandlerName) {
            VirtualUrlRegistry.RegisterHandler(this);
        }

        public override bool IsEnabled() {
            return true;
        }

        public static void Initialize() {
            // Builds the URL only when none is stored yet; later calls keep the first value.
            if((imageUrl==null?false:true) == false){
                imageUrl=VirtualUrlRegistry.GetUrl(HandlerName, string.Empty, "477ED26A-2FF3-44e9-8659-87854008F167");
            }
        }

        public string Url{
            get{
                return imageUrl;
            }
        }

        /// <summary>
        /// Turning '?' into '&amp;' lets the first parameter match as well, e.g.
        /// "/h?type=2&amp;img1=a%2Egif" becomes "/h&amp;type=2&amp;img1=a%2Egif" and yields type=2
        /// and img1=a.gif. Keys are lower-cased and both parts URL-decoded; a repeated key is
        /// appended, so the indexer returns the values joined by commas.
        /// </summary>
        static NameValueCollection ParseQuery(string url) {
            NameValueCollection values=new NameValueCollection();
            url=url.Replace('?', '&');
            MatchCollection matches=queryPattern.Matches(url);
            IEnumerator enumerator=matches.GetEnumerator();
            try{
                while(enumerator.MoveNext()){
                    Match match=(Match)enumerator.Current;
                    if(match.Success){
                        string key= HttpUtility.UrlDecode(match.Groups[1].Value).ToLower();
                        string value= HttpUtility.UrlDecode(match.Groups[2].Value);
                        values.Add(key, value);
                    }
                }
            }finally{
                // Disposes the enumerator if it supports it, the same cleanup a foreach loop
                // performs.
                IDisposable disposable=enumerator as IDisposable;
                if(disposable != null){
                    disposable.Dispose();
                }
            }
            return values;
        }

        /// <summary>
        /// A null path gives DateTime.MinValue so it loses the later comparison; handler URLs take
        /// the base timestamp, other paths are mapped to disk and read; any exception returns
        /// DateTime.Now, treating the source as just changed.
        /// </summary>
        DateTime GetFileTime(HttpServerUtility server, StyleRequest request, string path) {
            try{
                if((path==null?false:true) == false){
                    return DateTime.MinValue;
                }
                if(StyleRequest.IsHandlerUrl(path)){
                    return base.GetLastModified(server, request);
                }
                path=server.MapPath(path);
                return File.GetLastWriteTime(path);
            }
            catch{
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Uses the base timestamp when there is no server or when both img1 and img2 are missing
        /// or empty; otherwise returns the later of the two source times.
        /// </summary>
        protected override DateTime GetLastModified(HttpServerUtility server, StyleRequest request) {
            HttpRequest httpRequest=request.Request;
            string image1Url=httpRequest.QueryString["img1"];
            string image2Url=httpRequest.QueryString["img2"];
            if(server!=null){
                // Reads as "img1 is null or empty"; the inner test does the same for img2.
                if(((image1Url==null?false:true) == false)||(image1Url !=string.Empty) == false){
                    if(((image2Url==null?false:true) == false)||(image2Url !=string.Empty) == false){
                        return base.GetLastModified(server, request);
                    }
                }
            }else{
                return base.GetLastModified(server, request);
            }
            // When only one of the two is given, the other is null and contributes MinValue, so
            // the given one's time wins.
            DateTime time1=GetFileTime(server, request, image1Url);
            DateTime time2=GetFileTime(server, request, image2Url);
            if(time2 > time1){
                time1=time2;
            }
            return time1;
        }

        /// <summary>
        /// Reads parameters from the url argument rather than the request's own query, which lets
        /// LoadImage call this recursively for nested handler URLs. An absent or unknown type keeps
        /// Overlay, and an absent or unknown edge keeps the same value as "right".
        /// </summary>
        static byte[] GenerateImage(HttpRequest request, string url) {
            NameValueCollection query=ParseQuery(url);
			CacheRegistry.ImageType type = ImageType.Overlay;
            switch(query["type"]){
                case "1":{
                        type=ImageType.Overlay;
                        break;
                    }
                case "2":{
                        type=ImageType.Crop;
                        break;
                    }
                case "3":{
                        type=ImageType.Disabled;
                        break;
                    }
            }
            string image1Url=query["img1"];
            string image2Url=query["img2"];
            ReadPhase edge=ReadPhase.ReadWrite;
            switch(query["edge"]){
                case "left":{
                        edge=ReadPhase.Readable;
                        break;
                    }
                case "right":{
                        edge=ReadPhase.ReadWrite;
                        break;
                    }
                case "top":{
                        edge=ReadPhase.Top;
                        break;
                    }
                case "bottom":{
                        edge=ReadPhase.Bottom;
                        break;
                    }
            }
            // Only the exact text "1" turns reverse on.
            bool reverse=query["reverse"]=="1";
            Bitmap image1=null;
            Bitmap image2=null;
            IndexedBitmap result=null;
            try{
                int depth=0;
                try{
                    // A missing or non-numeric depth makes Parse throw, which leaves depth at 0;
                    // negative values are raised to 0 just below.
                    depth=int.Parse(query["depth"], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch{
                }
                if(depth < 0){
                    depth=0;
                }
                image1=LoadImage(request, image1Url);
                // Without a first image nothing is generated; WriteContent then writes no body.
                if((image1==null?false:true) == false){
                    return null;
                }
                if(type== ImageType.Crop){
                    // Cropping happens only when the palette has a transparent entry; otherwise
                    // the image is copied unchanged.
                    if((IndexedPalette.HasTransparency(image1.Palette) == false)){
                        result=new IndexedBitmap(image1);
                    }else{
                        result=Crop(image1, edge, depth);
                    }
                }else if(type== ImageType.Overlay){
                    image2=LoadImage(request, image2Url);
                    // Overlaying needs a second image and transparency in both palettes; failing
                    // that, reverse with a second image returns that image alone, and every other
                    // case returns the first image.
                    if(IndexedPalette.HasTransparency(image1.Palette) && image2!=null && IndexedPalette.HasTransparency(image2.Palette)){
                        result=Overlap(image1, image2, edge, depth, reverse);
                    }else if(image2!=null &&  reverse){
                        result=new IndexedBitmap(image2);
                    }else{
                        result=new IndexedBitmap(image1);
                    }
                }else if(type== ImageType.Disabled){
                    result=CreateDisabledImage(image1);
                }
                // result is assigned in every branch because type is always one of the three enum
                // values set above.
                MemoryStream stream=new MemoryStream();
                result.Save(stream);
                stream.Flush();
                return stream.ToArray();
            }
            finally{
                // Runs on every path, including the early null return, so the GDI+ bitmaps are
                // always released.
                if(image1!=null){
                    image1.Dispose();
                }
                if(image2!=null){
                    image2.Dispose();
                }
            }
        }

        /// <summary>
        /// Takes the URL from RawUrl, or, with no HttpRequest, from a binder context's Url; it
        /// returns silently when neither is available or generation gives null. Output is always
        /// sent as ".gif", so the content type is image/gif.
        /// </summary>
        protected override void  WriteContent(StyleRequest request, HttpResponse response, object state) {
            HttpRequest httpRequest=request.Request;
            string url;
            if(httpRequest!=null){
                url=httpRequest.RawUrl;
            }else{
                OutputContext context=null;
                if(DesignerServices.DataBindingHost!=null){
                    context=DesignerServices.DataBindingHost.CreateBinder();
                }
                if((context==null?false:true) == false){
                    return;
                }
                url=context.Url;
            }
            // httpRequest may be null here and is passed on unchanged to LoadImage.
            byte[] data=GenerateImage(httpRequest, url);
            if(data==null){
                return;
            }
            ImageResponseWriter.WriteImage(response, data, ".gif");
        }

        /// <summary>
        /// URLs that contain the handler path with an id are parsed: the id this handler registered
        /// with is regenerated recursively and decoded into a Bitmap, any other id is looked up as
        /// an embedded resource, and all remaining URLs go to LoadExternalImage. Any exception,
        /// such as an invalid GUID, yields null.
        /// </summary>
        static Bitmap LoadImage(HttpRequest request, string url) {
            try{
                if((url==null?false:true) == false){
                    return null;
                }
                string lowerUrl=url.ToLower();
                // Searching the lower-cased copy makes the match case-insensitive while the
                // original url keeps its case for parsing.
                int index=lowerUrl.IndexOf("eo_web.ashx?id=");
                if(index>=0){
                    NameValueCollection query=ParseQuery(url);
                    string id=query["id"];
                    Guid guid=new Guid(id);
                    if(guid==new Guid("477ED26A-2FF3-44e9-8659-87854008F167")){
                        byte[] data=GenerateImage(request, url);
                        MemoryStream stream=new MemoryStream(data);
                        return new Bitmap(stream);
                    }
                    return LoadResourceImage(id);
                }
                return LoadExternalImage(request, url);
            }
            catch{
                return null;
            }
        }

        static bool IsAbsoluteUrl(string url) {
            return url.IndexOf("://") > 0 || url.IndexOf(":\\\\") > 0;
        }

        /// <summary>
        /// Absolute URLs and web resource URLs are fetched over HTTP, while everything else is read
        /// as a file.
        /// </summary>
        static Bitmap LoadExternalImage(HttpRequest request, string url) {
            bool isAbsolute=IsAbsoluteUrl(url);
            // Greater than 0, so the text must not sit at the very start of the url.
            bool isWebResource=url.ToLower().IndexOf("webresource.axd") > 0;
            if(isAbsolute||isWebResource){
                if(isWebResource){
                    if(!isAbsolute){
                        url=string.Format("{0}://{1}{2}", request.Url.Scheme, request.Url.Authority, url);
                    }
                }
                // The scheme, host and port of the target are compared case-insensitively with the
                // current request's; any difference returns null instead of fetching.
                if(request!=null && string.Compare(new Uri(url).GetLeftPart(UriPartial.Authority), request.Url.GetLeftPart(UriPartial.Authority), true)!=0){
                    return null;
                }
                WebRequest webRequest= WebRequest.Create(url);
                using(WebResponse webResponse=webRequest.GetResponse()){
                     Stream stream=webResponse.GetResponseStream();
                    // GDI+ needs a Bitmap's stream to stay readable for the bitmap's lifetime, so
                    // the response is copied into memory before the using block disposes the
                    // response.
                    MemoryStream memory=new MemoryStream();
                    stream.CopyTo(memory);
                    memory.Position=0;
                    return new Bitmap(memory);
                }
            }else{
                // Relative paths are mapped through the request into physical paths.
                if ((!PathHelper.IsRooted(url))) {
                     url=request.MapPath(url);
                }
                // Both paths are made full before comparison; a negative MatchLength result
                // returns null without opening the file.
                if(request!=null && VELTELIX.Web.PathMapping.MatchLength(Path.GetFullPath(request.PhysicalApplicationPath), Path.GetFullPath(url)) < 0){
                    return null;
                }
                using(FileStream file=new FileStream(url, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)){
                     // The whole file is read into a MemoryStream for the same reason as above, so
                     // the file handle closes when the using block ends.
                     byte[] data=new byte[file.Length];
                    file.Read(data, 0, data.Length);
                    return new Bitmap(new MemoryStream(data));
                }
            }
        }

        /// <summary>
        /// Looks up the resource name stored for the GUID; names with the images prefix are read
        /// from the control library's assembly and all others from the executing assembly. A
        /// missing name or stream gives null, and a malformed id throws to LoadImage's catch.
        /// </summary>
        static Bitmap LoadResourceImage(string id) {
            Guid guid=new Guid(id);
             string resourceName=(string)VirtualUrlRegistry.GetEntryData(guid);
            if((resourceName==null?false:true) == false){
                return null;
            }
            Assembly assembly=null;
            if(resourceName.StartsWith("VELTELIX.Web.Images.")){
                assembly=typeof(VELTELIX.Web.Control).Assembly;
            }else{
                assembly=Assembly.GetExecutingAssembly();
            }
             Stream stream=assembly.GetManifestResourceStream(resourceName);
            if(stream!=null){
                return new Bitmap(stream);
            }
            return null;
        }

        /// <summary>
        /// Left and right shrink the width by depth, top and bottom shrink the height, and depth is
        /// clamped so one row or column always remains: width 20 with depth 25 becomes depth 19 and
        /// width 1. Depth 0 yields an unchanged copy.
        /// </summary>
        static IndexedBitmap Crop(Bitmap image, ReadPhase edge, int depth) {
            System.Drawing.Size size=image.Size;
            switch(edge){
                case ReadPhase.Readable:
                case ReadPhase.ReadWrite: {
                         if(depth >= size.Width - 1){
                             depth=size.Width - 1;
                         }
                        size=new Size(size.Width - depth, size.Height);
                        break;
                    }
                case ReadPhase.Top:
                case ReadPhase.Bottom: {
                         if(depth >= size.Height - 1){
                             depth=size.Height - 1;
                         }
                        size=new Size(size.Width, size.Height - depth);
                        break;
                    }
            }
            IndexedBitmap source=new IndexedBitmap(image);
             // The target reuses the source palette, so pixel indexes copy across without
             // remapping.
             IndexedBitmap target=new IndexedBitmap(size.Width, size.Height, source.Palette);
            switch(edge){
                case ReadPhase.Readable: {
                        // Left starts the copy at x = depth, dropping the leftmost columns; top
                        // below does the same with rows.
                        IndexedBitmap.Copy(source, new Rectangle(depth, 0, size.Width, size.Height), target);
                        break;
                    }
                case ReadPhase.Top: {
                        IndexedBitmap.Copy(source, new Rectangle(0, depth, size.Width, size.Height), target);
                        break;
                    }
                case ReadPhase.ReadWrite:
                case ReadPhase.Bottom: {
                        // Right and bottom copy from the origin, so the cropped-off strip is on
                        // the far side.
                        IndexedBitmap.Copy(source, new Rectangle(0, 0, size.Width, size.Height), target);
                        break;
                    }
            }
            return target;
        }

        /// <summary>
        /// The overlay's palette is appended after the base's, so overlay pixel indexes are shifted
        /// by overlayOffset: with a 10-entry base palette, overlay index 3 becomes 13. Without
        /// reverse, the base is drawn first and the overlay strip on top; with reverse, the strip
        /// goes first and the base is copied over it with offset 0.
        /// </summary>
        static IndexedBitmap Overlap(Bitmap baseImage, Bitmap overlayImage, ReadPhase edge, int depth, bool reverse) {
            IndexedBitmap baseBitmap=new IndexedBitmap(baseImage);
             IndexedBitmap overlayBitmap=new IndexedBitmap(overlayImage);
             IndexedPalette palette=new IndexedPalette(baseImage.Palette);
             int overlayOffset=palette.Count;
            palette.Merge(overlayImage.Palette);
             IndexedBitmap result=new IndexedBitmap(baseImage.Size.Width, baseImage.Size.Height, palette);
             if(reverse==false){
                IndexedBitmap.Copy(baseBitmap, new Rectangle(0, 0, baseImage.Width, baseImage.Height), result);
            }
            switch(edge){
                case ReadPhase.Readable: {
                         if(depth >= overlayImage.Width){
                             depth=overlayImage.Width;
                         }
                        // Left places the overlay's rightmost depth columns at the result's left
                        // edge: overlay width 8 and depth 3 copy source x 5 to 7 to result x 0 to
                        // 2.
                        IndexedBitmap.Copy(overlayBitmap, new Rectangle(overlayImage.Width - depth, 0, depth, overlayImage.Height), result, new Point(0, 0), overlayOffset);
                        break;
                    }
                case ReadPhase.ReadWrite: {
                        // Right places the overlay's leftmost depth columns against the base's
                        // right edge: base width 30 and depth 4 put them at x 26 to 29.
                        IndexedBitmap.Copy(overlayBitmap, new Rectangle(0, 0, depth, overlayImage.Height), result, new Point(baseImage.Width - depth, 0), overlayOffset);
                        break;
                    }
                case ReadPhase.Top: {
                         if(depth >= overlayImage.Height){
                             depth=overlayImage.Height;
                         }
                        // Top takes the overlay's bottom depth rows, clamped to its height, and
                        // puts them at the result's top.
                        IndexedBitmap.Copy(overlayBitmap, new Rectangle(0, overlayImage.Height - depth, overlayImage.Width, depth), result, new Point(0, 0), overlayOffset);
                        break;
                    }
                case ReadPhase.Bottom: {
                        // Bottom takes the overlay's top depth rows and places them so they end at
                        // the base's bottom edge.
                        IndexedBitmap.Copy(overlayBitmap, new Rectangle(0, 0, overlayImage.Width, depth), result, new Point(0, baseImage.Height - depth), overlayOffset);
                        break;
                    }
            }
             if(reverse){
                IndexedBitmap.Copy(baseBitmap, new Rectangle(0, 0, baseImage.Width, baseImage.Height), result, new Point(0, 0), 0);
            }

            return result;
        }

        /// <summary>
        /// Builds a 128-entry palette: index 0 is fully transparent, 1 to 126 are grays of value
        /// 2×index, and 127 is white. An opaque pixel is averaged to gray, raised by 60 unless that
        /// passes 255, halved, capped at 126 and incremented, giving an index of 1 to 127. For
        /// example (90,120,150) gives 120, then 180, then 90, and index 91, which is gray 182;
        /// white gives 255, then 127, capped to 126, and index 127, which is white.
        /// </summary>
        static IndexedBitmap CreateDisabledImage(Bitmap image) {
            Color[] colors=new Color[128];
            colors[0]=Color.FromArgb(0, Color.Red);
            for(int z=1; z < 128; z ++){
                if(z==127){
                    colors[z]=Color.White;
                }else{
                    colors[z]=Color.FromArgb(z * 2, z * 2, z * 2);
                }
            }
             IndexedPalette palette=new IndexedPalette(colors);
             IndexedBitmap result=new IndexedBitmap(image.Width, image.Height, palette);
            for(int y=0; y < image.Height; y ++){
                for(int x=0; x < image.Width; x ++){
                     Color pixel=image.GetPixel(x, y);
                     if(pixel.A==255){
                         int gray=(pixel.R+pixel.G+pixel.B) / 3;
                         int level=(gray + 60 > 255) ? gray : gray + 60;
                        level=level / 2;
                        if(level > 126){
                            level=126;
                        }
                        level++;
                        result.SetPixel(x, y, level);
                    }else{
                        // Any pixel with alpha below 255, including partly transparent ones, maps
                        // to the transparent entry.
                        result.SetPixel(x, y, 0);
                    }
                }
            }

            return result;
        }
    }
#endregion

#region [File DesignerServices.cs]

    internal partial class DesignerServices {
        public DesignerServices() {
        }

        /// <summary>
        /// Guarded by double-checked locking in EnsureInitialized so Initialize runs once.
        /// </summary>
        static bool initialized;
        static ServiceRegistry services;
        static IWebPageHost webPageHost;
        static IDataBindingHost dataBindingHost;
        static IStringResolver stringResolver;
        static ITextFormatter textFormatter;
        static IPropertyResolver propertyResolver;
        static IDesignerEditor designerEditor;
        static IRemoteStore remoteStore;
        static IStateSerializer stateSerializer;
        static ResourceLoader resources;

        /// <summary>
        /// The lock is taken only while uninitialized; the inner check stops a second thread from
        /// repeating the work. If Initialize throws, the flag stays false and the next access tries
        /// again.
        /// </summary>
        static void EnsureInitialized() {
            if((initialized==false)){
                lock(typeof(DesignerServices)) {
                    if(initialized==false){
                        Initialize();
                        initialized=true;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the resource loader and service registry, then resolves each service interface
        /// from it; the page host is configured with the posted-file provider before Stop is
        /// called. Any exception is logged and rethrown.
        /// </summary>
        static void Initialize() {
            Logger.Write("Impl.DoInit");
            try {
                resources=new ResourceLoader(typeof(DesignerServices), "VELTELIX.Web.Loading.gif");
                services=new ServiceRegistry();
                webPageHost=(IWebPageHost)services.GetService(typeof(IWebPageHost));
                stringResolver=(IStringResolver)services.GetService(typeof(IStringResolver));
                textFormatter=(ITextFormatter)services.GetService(typeof(ITextFormatter));
                propertyResolver=(IPropertyResolver)services.GetService(typeof(IPropertyResolver));
				stateSerializer = (IStateSerializer) services.GetService(typeof(IStateSerializer));
                remoteStore=(IRemoteStore)services.GetService(typeof(IRemoteStore));
                dataBindingHost=(IDataBindingHost)services.GetService(typeof(IDataBindingHost));
                webPageHost.Configure(new PostedFileServiceProvider());
                webPageHost.Stop();
            }catch(System.Exception ex) {
                Logger.Write(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Every service getter calls EnsureInitialized first, so callers never read the static
        /// fields before they are filled.
        /// </summary>
        public static IWebPageHost WebPageHost {
            get{
                EnsureInitialized();
                return webPageHost;
            }
        }

        public static IStringResolver StringResolver {
            get{
                EnsureInitialized();
                return stringResolver;
            }
        }

        public static ITextFormatter TextFormatter {
            get{
                EnsureInitialized();
                return textFormatter;
            }
        }

        /// <summary>Built-in TreeView line images (see TreeViewLineImages).</summary>
        public static TreeImageDefaults LineImages {
            // Both image properties return the same singleton and skip initialization.
            get { return TreeImageDefaults.Instance; }
        }

        /// <summary>Built-in TreeView check box images (see TreeViewCheckBoxImages).</summary>
        public static TreeImageDefaults CheckBoxImages {
            get { return TreeImageDefaults.Instance; }
        }

        public static IPropertyResolver PropertyFilterHost {
            get{
                EnsureInitialized();
                return propertyResolver;
            }
        }

        /// <summary>
        /// Returns the IStateSerializer resolved during initialization.
        /// </summary>
        public static IStateSerializer CssHelpers {
            get{
                EnsureInitialized();
                return stateSerializer;
            }
        }

        public static IDataBindingHost DataBindingHost {
            get{
                EnsureInitialized();
                return dataBindingHost;
            }
        }

        /// <summary>
        /// The editor is not resolved by Initialize; it is created on the first access to this
        /// property, outside the lock, and reused afterwards.
        /// </summary>
        public static IDesignerEditor DesignerEditor {
            get{
                EnsureInitialized();
                if((designerEditor==null?false:true) == false){
                    designerEditor=VELTELIX.Web.Control.CreateDesignerHelper();
                }
                return designerEditor;
            }
        }

        public static IRemoteStore RemoteStore {
            get{
                EnsureInitialized();
                return remoteStore;
            }
        }

        /// <summary>
        /// Each call wraps the loader's bytes for the name in a new MemoryStream, so callers each
        /// get their own read position.
        /// </summary>
        public static Stream GetResourceStream(string name) {
            EnsureInitialized();
            byte[] data=resources[name];
            return new MemoryStream(data);
        }

        public static object GetService(Type serviceType) {
            EnsureInitialized();
            return services.GetService(serviceType);
        }

        /// <summary>
        /// Answers only requests for the posted-file type, with a fresh instance each time, and
        /// null for every other type.
        /// </summary>
        private class PostedFileServiceProvider: IServiceProvider {
            public object GetService(System.Type serviceType) {
                if(serviceType==typeof(VELTELIX.Web.AJAXPostedFile)){
                    return new VELTELIX.Web.AJAXPostedFile();
                }
                return null;
            }
        }
    }
#endregion

#region [File NavigatorControlCollection.cs]

    /// <summary>
    /// Accepts new children only when they implement IStateOwner; Clear, Remove and RemoveAt always
    /// throw.
    /// </summary>
    internal class NavigatorControlCollection : ControlCollection
    {
        public NavigatorControlCollection(System.Web.UI.Control owner):base(owner)
        {
        }

        void ThrowReadOnly()
        {
            // The message names the owning control's ID.
            throw new HttpException(string.Format("Can not modify control '{0}''s child control collection.",
                Owner.ID));
        }
        public override void Add(Control child)
        {
            // The type check runs before base.Add, so a rejected child is never inserted; AddAt
            // below follows the same rule.
            if(child is IStateOwner==false)
            {
                ThrowReadOnly();
            }
            base.Add(child);
        }

        public override void AddAt(int index, Control child)
        {
            if(child is IStateOwner==false)
            {
                ThrowReadOnly();
            }
            base.AddAt(index, child);
        }

        public override void Clear()
        {
            ThrowReadOnly();
        }

        public override void Remove(Control value)
        {
            ThrowReadOnly();
        }

        public override void RemoveAt(int index)
        {
            ThrowReadOnly();
        }
    }
#endregion

#region [File IndexedState.cs]

    /// <summary>
    /// Stores an integer index per ResultKind in a StateNode and exposes that node through
    /// IPartProvider.
    /// </summary>
    public class IndexedState:IIndexedStore, IPartProvider
    {
        private StateNode node;

        public IndexedState()
        {
            node=new StateNode(0, 4);
        }

        StateNode IPartProvider.GetPart()
        {
            return node;
        }

        int IIndexedStore.FindIndex(ResultKind kind)
        {
            // Reads through node.State with the enum's integer value as the key.
            return SerializableStateBag.GetInt(node.State,(int)kind);
        }

        void IIndexedStore.SetIndex(ResultKind kind, int index)
        {
            // Writes through EnsuredState with the same integer key that FindIndex reads.
            node.EnsuredState[(int)kind]=index;
        }
    }
#endregion
}
