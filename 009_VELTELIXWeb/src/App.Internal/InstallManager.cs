/*
 * Checks component licences during ASP.NET requests. ShouldValidate decides per request and per
 * control whether a check is needed: it skips code outside an HttpContext, requests to localhost
 * and a fixed set of control types, refreshes a static blacklist of keys from a licence server on
 * a timer, and throws once the static invalidLicense flag is set. Initialize loads .licx files
 * into the licence manager. ValidateLicense then matches licence features against a component code
 * and the request host. BlacklistHandler is a virtual-URL resource that reports loaded keys or the
 * blacklist and can set invalidLicense. The blacklist and the flag are static, so every instance
 * shares them.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Globalization;
using App.Internal;
using Host.Internal;

namespace App.Internal
{
    class LicenseException : Exception
    {
    }

    /// <summary>
    /// Overrides the provider hooks of LicenseProviderBase. Per instance it keeps only the refresh
    /// schedule; the blacklist and the invalid-licence flag are shared statics.
    /// </summary>
    class LicenseChecker: LicenseProviderBase
    {
        #region fields and constructors
        /// <summary>
        /// The time of the last refresh attempt. It starts backdated by a random amount so that
        /// refreshes are staggered.
        /// </summary>
        System.DateTime lastUpdate;
        const string BlacklistName = "blacklist";
        // Virtual URL id of the blacklist resource (the product id of the original was not kept in the tree).
        const string BlacklistId = "87AE8028-BBE6-4D0A-9B71-C2CC92980B36";
        /// <summary>
        /// While one refresh is running, this makes further calls to UpdateBlacklist return at
        /// once.
        /// </summary>
        volatile bool updating = false;
        /// <summary>
        /// Once this is set, ShouldValidate throws for every later request it checks; nothing in
        /// this class clears it.
        /// </summary>
        static bool invalidLicense = false;
        /// <summary>
        /// The refresh interval is maxUpdateMinutes (14,400 minutes, ten days). minUpdateMinutes
        /// (2,880, two days) only narrows the random start offset.
        /// </summary>
        int minUpdateMinutes = 2880;
        int maxUpdateMinutes = 1440 * 10;

        /// <summary>Licence server base URL: appSetting "VELTELIX.Web.LicenseServer"; by default this machine (a stand-in that always refuses).</summary>
        static string LicenseServerUrl { get { return System.Configuration.ConfigurationManager.AppSettings["VELTELIX.Web.LicenseServer"] ?? "http://127.0.0.1:8089/"; } }

        public LicenseChecker()
        {
            VirtualUrlRegistry.RegisterHandler(new BlacklistHandler());
            VirtualUrlRegistry.GetUrl(BlacklistName, string.Empty, BlacklistId);
            // Next(11520) gives 0–11,519 minutes of backdating. Against the 14,400-minute
            // interval, the first refresh therefore falls due after 2,881 to 14,400 minutes.
            int i = new System.Random().Next(maxUpdateMinutes - minUpdateMinutes);
            this.lastUpdate = System.DateTime.Now - new System.TimeSpan(0, 0, i, 0, 0);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Updates the blacklist when the update interval has elapsed.
        /// </summary>
        void UpdateBlacklist()
        {
            // A call made while a refresh is in progress returns at once rather than waiting.
            if (updating)
            {
                return;
            }
            try
            {
                updating = true;
                System.TimeSpan interval = new System.TimeSpan(0, 0, this.maxUpdateMinutes, 0, 0);
                if (System.DateTime.Now - this.lastUpdate > interval)
                {
                    // The timestamp is moved before the download, so a failed download still waits
                    // a full interval before the next try.
                    this.lastUpdate = System.DateTime.Now;
                    String[] entries = DownloadBlacklist();
                    // The hashtable acts as a set: the result is the union of the current and
                    // downloaded keys, with duplicates collapsed and empty strings dropped. The
                    // new array follows the hashtable's order, not the original order.
                    Hashtable merged = new System.Collections.Hashtable();
                    foreach (String existing in blacklist)
                    {
                        if (existing != string.Empty)
                        {
                            merged[existing] = string.Empty;
                        }
                    }
                    foreach (String downloaded in entries)
                    {
                        if (downloaded != string.Empty)
                        {
                            merged[downloaded] = string.Empty;
                        }
                    }
                    entries = new string[merged.Count];
                    merged.Keys.CopyTo(entries, 0);
                    // The static field is replaced with a single reference assignment, so readers
                    // see either the whole old array or the whole new one.
                    blacklist = entries;
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Any download or decode error is swallowed above, which leaves the blacklist
                // unchanged. The flag is cleared here on every path.
                updating = false;
            }
        }

        System.IO.Stream OpenServerStream(string data)
        {
            // The setting is concatenated directly, so a configured base URL must end with "/".
            string url = LicenseServerUrl;
            url += "eo_web.ashx?id=" + BlacklistId;
            if (data != null)
            {
                // The payload is encoded with TextCodec first and then URL-encoded so that it fits
                // in the query string.
                url += "&data=" + System.Web.HttpUtility.UrlEncode(TextCodec.Encode(data));
            }

            // GetResponse throws on network errors and HTTP error statuses. Callers reach this
            // either inside UpdateBlacklist's catch or through SetKey, which has no handler.
            System.Net.WebRequest request = System.Net.HttpWebRequest.Create(url);
            System.Net.WebResponse response = request.GetResponse();
            System.IO.Stream stream = response.GetResponseStream();

            return stream;
        }

        /// <summary>
        /// Loads blacklisted keys from the server.
        /// </summary>
        String[] DownloadBlacklist()
        {
            // Reads 8 KB chunks until Read returns 0. Decoding each chunk as ASCII separately is
            // safe because ASCII uses one byte per character.
            System.IO.Stream stream = OpenServerStream(null);

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            byte[] buffer = new byte[8192];

            String chunk = null;
            int i = 0;
            do
            {
                i = stream.Read(buffer, 0, buffer.Length);
                if (i != 0)
                {
                    chunk = System.Text.Encoding.ASCII.GetString(buffer, 0, i);
                    builder.Append(chunk);
                }
            }
            while (i > 0);

            String decoded = TextCodec.Decode(builder.ToString());

            // A trailing '|' in the decoded text yields an empty last entry; UpdateBlacklist drops
            // it.
            return decoded.Split(new char[] { '|' });
        }	
		
        #endregion

        #region IStartupTask members

        /// <summary>
        /// The checks run in a fixed order: web context, then localhost, then blacklist refresh,
        /// then the invalid-licence flag, then control-type exemptions. The refresh and the throw
        /// happen only for requests that pass the first two checks.
        /// </summary>
        internal override bool ShouldValidate(object control)
        {
            // Don't start the process if not in the web context.
            if (System.Web.HttpContext.Current == null || System.Web.HttpContext.Current.Server == null || System.Web.HttpContext.Current.Request == null)
            {
                return false;
            }
            System.Web.HttpRequest request = System.Web.HttpContext.Current.Request;

            // Don't load trial license if host is localhost.
            if(request.Url != null && request.Url.Host != null)
            {
                string host = request.Url.Host.ToUpper();
                if(host == "LOCALHOST")
                {
                    return false;
                }
            }

            UpdateBlacklist();	// May update blacklist

            if (invalidLicense)
            {
                throw new Exception("Invalid license data.");
            }

            // A null control skips the exemptions and needs validation. The type comparisons are
            // exact, so subclasses of the listed types are still validated.
            if (control != null)
            {
                System.Type type = control.GetType();
                if (type == typeof(VELTELIX.Web.ProgressBar))
                {
                    return false;
                }
                if (type == typeof(VELTELIX.Web.ToolBar))
                {
                    return false;
                }
                if (type == typeof(VELTELIX.Web.ScriptManager))
                {
                    return false;
                }
                if (type == typeof(VELTELIX.Web.ControlFrame))
                {
                    return false;
                }
                if (type == typeof(VELTELIX.Web.FileExplorer))
                {
                    return false;
                }
                if (type == typeof(VELTELIX.Web.FileExplorerHolder))
                {
                    return false;
                }
                if (type == typeof(VELTELIX.Web.ScriptEvent))
                {
                    return false;
                }
            }
            
            return true;
        }

        internal override void Initialize()
        {
            // Requires HttpContext.Current, because the file search maps virtual paths through the
            // current request's Server.
            LoadLicenseFiles();
        }

        internal override bool ValidateLicense(object control, string componentCode, LicenseFeature[] features, bool includeAll, out bool hostMismatch)
        {
            hostMismatch = false;
            // The host is upper-cased, but the feature host is compared case-sensitively below. A
            // feature host therefore matches only if it is stored in upper case.
            string host = System.Web.HttpContext.Current.Request.Url.Host.ToUpper();
            if(host == "LOCALHOST")
            {
                return true;
            }
            for (int i = 0; i < features.Length; i++)
            {
                // Expired features are skipped unless includeAll asks for them.
                if (features[i].IsExpired && !includeAll)
                {
                    continue;
                }
                if (features[i].Version == componentCode)
                {
                    // No host restriction: a matching component code is enough.
                    if (features[i].Host == null)
                    {
                        return true;
                    }
                    string hostString = features[i].Host;
                    // The first occurrence of the licensed host must end exactly at the end of the
                    // request host; otherwise the feature is a mismatch.
                    int j = host.IndexOf(hostString);
                    if (j < 0 || j + hostString.Length != host.Length)
                    {
                        // A mismatch only sets the flag; the loop goes on, so a later feature can
                        // still return true with hostMismatch left true.
                        hostMismatch = true;
                    }
                    else
                    {
                        int dotNum = 0;
                        string x = host.Substring(0, j);
                        char[] cs = x.ToCharArray();
                        for (int k = 0; k < cs.Length; ++k)
                        {
                            if (cs[k] == '.')
                            {
                                ++dotNum;
                            }
                        }
                        if (dotNum > 1)
                        {
                            hostMismatch = true; 
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            // No feature matched, so the result is false. hostMismatch tells the caller whether a
            // component match failed only on its host.
            return false;
        }

        internal override System.Type GetLicenseType(string name)
        {
            if (name == "VELTELIX.Web")
            {
                return typeof(VELTELIX.Web.Runtime);                
            }
            if (name != null && name.StartsWith("VELTELIX.Web"))
            {
                name = name.Substring(6).Trim();
            }
            if (name != null)
            {
                // Names are sorted by length and then by one character before the full comparison.
                // For length 8 the sixth character is used, because the first letters collide:
                // "TreeView" gives 'i', "TabStrip" gives 'r', "Calendar" gives 'd', "Callback"
                // gives 'a', "Splitter" gives 't' and "ComboBox" gives 'B'. Matching is
                // case-sensitive, and any unknown name returns null.
                switch (name.Length)
                {
                    case 4:
                        switch (name[0])
                        {
                            case 'M':
                                if (name == "Menu")
                                {
                                    return typeof(VELTELIX.Web.Menu);                                    
                                }
                                break;
                            case 'G':
                                if (name == "Grid")
                                {
                                    return typeof(VELTELIX.Web.Grid);                                    
                                }
                                break;
                        }
                        break;
                    case 9:
                        switch (name[0])
                        {
                            case 'S':
                                if (name == "SlideMenu")
                                {
                                    return typeof(VELTELIX.Web.SlideMenu);                                    
                                }
                                break;
                            case 'M':
                                if (name == "MultiPage")
                                {
                                    return typeof(VELTELIX.Web.MultiPage);                                    
                                }
                                break;
                            case 'I':
                                if (name == "ImageZoom")
                                {
                                    return typeof(VELTELIX.Web.ImageZoom);                                    
                                }
                                break;
                        }
                        break;
                    case 10:
                        switch (name[0])
                        {
                            case 'S':
                                // "Slide Menu" with a space is accepted as a second spelling of
                                // "SlideMenu".
                                if (name == "Slide Menu")
                                {
                                    return typeof(VELTELIX.Web.SlideMenu);                                    
                                }
                                break;
                            case 'M':
                                if (name == "MaskedEdit")
                                {
                                    return typeof(VELTELIX.Web.MaskedEdit);                                    
                                }
                                break;
                            case 'D':
                                if (name == "Downloader")
                                {
                                    return typeof(VELTELIX.Web.Downloader);                                    
                                }
                                break;
                        }
                        break;
                    case 8:
                        switch (name[5])
                        {
                            case 'r':
                                if (name == "TabStrip")
                                {
                                    return typeof(VELTELIX.Web.TabStrip);                                    
                                }
                                break;
                            case 'i':
                                if (name == "TreeView")
                                {
                                    return typeof(VELTELIX.Web.TreeView);                                    
                                }
                                break;
                            case 'd':
                                if (name == "Calendar")
                                {
                                    return typeof(VELTELIX.Web.Calendar);                                    
                                }
                                break;
                            case 'a':
                                if (name == "Callback")
                                {
                                    return typeof(VELTELIX.Web.Callback);                                    
                                }
                                break;
                            case 't':
                                if (name == "Splitter")
                                {
                                    return typeof(VELTELIX.Web.Splitter);                                    
                                }
                                break;
                            case 'B':
                                if (name == "ComboBox")
                                {
                                    return typeof(VELTELIX.Web.ComboBox);                                    
                                }
                                break;
                        }
                        break;
                    case 11:
                        switch (name[0])
                        {
                            case 'P':
                                if (name == "ProgressBar")
                                {
                                    return typeof(VELTELIX.Web.ProgressBar);                                    
                                }
                                break;
                            case 'C':
                                if (name == "ColorPicker")
                                {
                                    return typeof(VELTELIX.Web.ColorPicker);                                    
                                }
                                break;
                        }
                        break;
                    case 12:
                        switch (name[0])
                        {
                            case 'A':
                                if (name == "AJAXUploader")
                                {
                                    return typeof(VELTELIX.Web.AJAXUploader);                                    
                                }
                                break;
                            case 'S':
                                if (name == "SpellChecker")
                                {
                                    return typeof(VELTELIX.Web.SpellChecker);                                   
                                }
                                break;
                            case 'F':
                                if (name == "FileExplorer")
                                {
                                    return typeof(VELTELIX.Web.FileExplorer);                                    
                                }
                                break;
                            case 'C':
                                if (name == "ControlFrame")
                                {
                                    return typeof(VELTELIX.Web.ControlFrame);                                    
                                }
                                break;
                        }
                        break;
                    case 6:
                        switch (name[0])
                        {
                            case 'D':
                                if (name == "Dialog")
                                {
                                    return typeof(VELTELIX.Web.Dialog);                                    
                                }
                                break;
                            case 'E':
                                if (name == "Editor")
                                {
                                    return typeof(VELTELIX.Web.Editor);                                   
                                }
                                break;
                            case 'F':
                                if (name == "Flyout")
                                {
                                    return typeof(VELTELIX.Web.Flyout);                                    
                                }
                                break;
                            case 'R':
                                if (name == "Rating")
                                {
                                    return typeof(VELTELIX.Web.Rating);                                    
                                }
                                break;
                            case 'S':
                                // The name "Slider" maps to the base slider type.
                                if (name == "Slider")
                                {
                                    return typeof(VELTELIX.Web.SliderBase);                                    
                                }
                                break;
                        }
                        break;
                    case 7:
                        switch (name[0])
                        {
                            case 'C':
                                if (name == "Captcha")
                                {
                                    return typeof(VELTELIX.Web.Captcha);                                    
                                }
                                break;
                            case 'F':
                                if (name == "Floater")
                                {
                                    return typeof(VELTELIX.Web.Floater);                                   
                                }
                                break;
                            case 'T':
                                if (name == "ToolTip")
                                {
                                    return typeof(VELTELIX.Web.ToolTip);                                    
                                }
                                break;
                        }
                        break;
                    case 18:
                        if (name == "FileExplorerHolder")
                        {
                            return typeof(VELTELIX.Web.FileExplorerHolder);                            
                        }
                        break;
                    case 5:
                        if (name == "Slide")
                        {
                            return typeof(VELTELIX.Web.Slide);                            
                        }
                        break;
                    case 13:
                        if (name == "EditableLabel")
                        {
                            return typeof(VELTELIX.Web.EditableLabel);                            
                        }
                        break;
                }
            }
            return null;
        }

        internal override String[] GetKeys()
        {
            // Returns the shared static array itself, so every caller sees the same instance that
            // UpdateBlacklist later replaces.
            return blacklist;
        }

        internal override void Reset()
        {
            // For security reasons, blacklist will be updated if blacklist load check is failed.
            blacklist = new string[0];

            // These settings shorten this instance's interval to 5 minutes. Next(3) backdates by
            // 0–2 minutes, so the next refresh falls due 3–5 minutes later, on the next
            // ShouldValidate call.
            minUpdateMinutes = 2;
            maxUpdateMinutes = 5;
            int i = new System.Random().Next(maxUpdateMinutes - minUpdateMinutes);
            this.lastUpdate = System.DateTime.Now - new System.TimeSpan(0, 0, i, 0, 0);
        }

        void LoadLicenseFiles()
        {
            Logger.sijx("Enter LoadLicenseFiles");
            // Files matching eo*.licx are searched in ~\bin first; the site root is searched only
            // when bin has none.
            String path = System.Web.HttpContext.Current.Server.MapPath("~\\bin");
            string[] licenseFiles = System.IO.Directory.GetFiles(path, "eo*.licx");
            if (licenseFiles.Length == 0)
            {
                path = System.Web.HttpContext.Current.Server.MapPath("~\\");
                licenseFiles = System.IO.Directory.GetFiles(path, "eo*.licx");
            }
            foreach (string fileName in licenseFiles)
            {
                Logger.sijx("Try load license file: " + fileName);
                System.IO.StreamReader sr = new System.IO.StreamReader(fileName);
                try
                {
                    string content = sr.ReadToEnd();
                    LicenseInfo licenseFile = LicenseInfo.LoadFromXml(content);
                    if (licenseFile == null)
                    {
                        // A file that does not parse throws here, which stops the loop, so later
                        // files are not loaded. The finally block below still closes the reader.
                        throw new System.Exception("License file '" + fileName + "' is invalid.");
                    }
                    Host.Internal.LicenseManager.Standard.AddLicense(licenseFile, false);
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }
            Logger.sijx("Leave LoadLicenseFiles");
        }

        internal override void SetKey(String data)
        {
            // The data is sent as a query parameter of a server request; the response stream is
            // not read.
            OpenServerStream(data);
        }

        /// <summary>
        /// This resource is registered under the blacklist name in the constructor and serves
        /// requests that reach that virtual URL.
        /// </summary>
        private class BlacklistHandler : CachedResource
        {
            public BlacklistHandler()
                : base(BlacklistName)
            {
            }

            public override bool IsEnabled()
            {
                return false;
            }

            protected override void WriteContent(StyleRequest request, System.Web.HttpResponse response, object state)
            {
                StringBuilder testString;
                String key;
                byte[] bytes;
                string value;

                // The handler path is searched for "data", "key" and "idq" in that order, and each
                // branch ends the response. A match at position 0 is ignored, because each test
                // requires an index greater than 0.
                int i = request.HandlerPath.IndexOf("data");
                if (i > 0)
                {
                    // Skips the four letters of "data" plus one separator character, so
                    // ".../data=abc" yields "abc". The value is URL-decoded and then
                    // TextCodec-decoded, the reverse of OpenServerStream's encoding.
                    value = request.HandlerPath.Substring(i + 5);
                    value = System.Web.HttpUtility.UrlDecode(value);
                    value = TextCodec.Decode(value);
                    WebControlsModule.FormatServiceValue(value);
                    response.End();
                    return;
                }

                i = request.HandlerPath.IndexOf("key");
                if (i > 0)
                {
                    // Skips "key" plus one separator. If the value does not match, the request
                    // falls through to the later checks.
                    value = request.HandlerPath.Substring(i + 4);
                    value = System.Web.HttpUtility.UrlDecode(value);
                    if (value.ToUpper() == "REVOCATION-KEY-PLACEHOLDER")
                    {
                        // Sets the static flag for the whole process, so every later validated
                        // request throws in ShouldValidate.
                        invalidLicense = true;
                        response.End();
                        return;
                    }
                }

                i = request.HandlerPath.IndexOf("idq");
                if (i > 0)
                {
                    // Writes the loaded licence keys separated by ", ", or "None" when the manager
                    // returns null.
                    String[] licenseIds = Host.Internal.LicenseManager.Standard.GetLicenseKeys();
                    if (licenseIds != null)
                    {
                        for(int j = 0 ; j < licenseIds.Length; j++)
                        {
                            if (j > 0)
                            {
                                response.Write(", ");
                            }
                            response.Write(licenseIds[j]);
                        }
                    }
                    else
                    {
                        response.Write("None");
                    }
                    response.End();
                    return;
                }

                // By default the response is the blacklist, each entry followed by '|' and encoded
                // with TextCodec. This is the same form that DownloadBlacklist decodes and splits.
                testString = new System.Text.StringBuilder();
                foreach (String x in blacklist)
                {
                    testString.Append(x);
                    testString.Append("|");
                }
                VirtualUrlRegistry.SetResponseHeaders(response, "text/plain", false);
                key = TextCodec.Encode(testString.ToString());
                bytes = new System.Text.ASCIIEncoding().GetBytes(key);
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.End();
            }
        }
        #endregion

        /// <summary>
        /// The starting contents of the shared blacklist. Refreshes merge downloaded keys into it,
        /// and Reset replaces it with an empty array.
        /// </summary>
        static String[] blacklist = { "513786227211541", "106348025973304", "103590095-1", "101069355-1", "913026380873461", "348135874361472", "2ML968242H275472H", "700059408359267", "161110574972745", "466193600912319", "5KC735095W1674147", "0EH37689TM4869934", "2610283540", "2641437402", "2716528900", "2880695791", "2906230730", "3067754913", "97D694481D0869410", "3088493169", "3425556005", "3647299620", "2525647559", "4214259751", "3AW13350AU058200E", "4289850747", "5326566389", "6015409156", "253574546644645", "6063082667", "9WP060970E845873H" };
    }
}
