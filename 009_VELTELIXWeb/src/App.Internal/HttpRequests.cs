/*
 * Runs an AJAX file-upload endpoint. WriteContent reads a serialized state string from the handler
 * path, decodes a temp folder and size limit from it, and dispatches on its command to start a
 * session, receive data, report progress, list stored files, cancel, or delete temp files. Upload
 * bodies are streamed straight from the HttpWorkerRequest, either as one raw chunk through
 * EntityBodyReader or as a multipart form parsed by MultipartParser over a 10240-byte circular
 * buffer under MultipartReader's control. Bytes read, file names and states are pushed into the
 * UploadSession for the session Guid and location, and get_progress reads them back. A new_session
 * call supplies the Guid that later calls use, and its trust check also caches the reflected field
 * that ReceiveUpload consults. A per-thread debug text is collected and drained into progress
 * replies.
 */
using VELTELIX.Base;
using VELTELIX.Web;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;

namespace App.Internal {
    /// <summary>
    /// Handles every upload command for one registered handler instance; replies are small XML
    /// documents, except the upload branch, which answers with an empty html page.
    /// </summary>
    internal class AjaxUploadHandler : CachedResource {
        /// <summary>
        /// Appends to the calling thread's pending debug text, starting it on the first call; "a"
        /// then "b" leaves "ab" until TakeDebugText clears it.
        /// </summary>
        public static void SetDebugText(string text) {
            if (debugText == null) {
                debugText = text;
            } else {
                debugText += text;
            }
        }

        /// <summary>
        /// Each thread keeps its own text, which stays on that thread across requests until taken;
        /// it starts as null on a thread that never set it.
        /// </summary>
        [ThreadStatic]
        static string debugText;
        /// <summary>
        /// Returns the calling thread's pending text and resets it to null, so each piece is
        /// delivered once; an empty string comes back when nothing was set.
        /// </summary>
        public static string TakeDebugText() {
            string text = debugText;
            debugText = null;
            if (text == null) {
                text = string.Empty;
            }
            return text;
        }

        /// <summary>
        /// The base gets "upload" as its name; the constructor then registers this instance with
        /// VirtualUrlRegistry and asks it for the URL of the upload command, discarding the result.
        /// </summary>
        public AjaxUploadHandler()
            : base("upload") {
            VirtualUrlRegistry.RegisterHandler(this);
            VirtualUrlRegistry.GetUrl(UploadCommand, string.Empty, "4EF2A06E-5171-4166-82A6-242BD1985E8A");
        }

        private const string UploadCommand = "upload";
        /// <summary>
        /// Always reports false, whatever the request.
        /// </summary>
        public override bool IsEnabled() {
            return false;
        }

        private const string DataPrefix = "uploader_data=";
        /// <summary>
        /// 0x2800 is 10240 bytes, the same size as the copy buffer in ReceiveUpload and the
        /// parser's circular buffer.
        /// </summary>
        private const int BufferSize = 0x2800;
        /// <summary>
        /// Everything after "uploader_data=" in the handler path is a serialized StateEntry whose
        /// Value names the command; its first child carries the client id as Name and the encoded
        /// file key as Value. Exceptions are traced and then propagate.
        /// </summary>
        protected override void WriteContent(StyleRequest request, HttpResponse response, object data) {
            try {
                // parse request type from query string
                int prefixIndex = request.HandlerPath.IndexOf(DataPrefix);
                // IndexOf with a plain string argument compares culture-sensitively; a path
                // without the prefix produces no output at all.
                if (prefixIndex < 0) {
                    return;
                }
                string state = request.HandlerPath.Substring(prefixIndex + DataPrefix.Length);
                // URL-encoded line feeds in either hex case are removed before parsing, so
                // "ab%0Acd" and "ab%0acd" both become "abcd"; other escapes are left to
                // ParseState.
                state = state.Replace("%0A", string.Empty);
                state = state.Replace("%0a", string.Empty);
                StateEntry entry = ObjectStateUtil.ParseState(state);
                string clientId = entry.Children[0].Name;
                string location;
                int maxSize;
                // DecodeFileKey yields the temp folder and a size limit in kilobytes.
                AjaxUploaderRenderer.DecodeFileKey(entry.Children[0].Value, out location, out maxSize);
                // Converts the limit to bytes: 4096 becomes 4194304. A value of 0 or below turns
                // the size check in the upload branch off.
                maxSize *= 1024;
                // Only app-relative paths beginning with "~" are mapped to a physical path; any
                // other value is used as given.
                if (location.StartsWith("~")) {
                    location = HttpContext.Current.Server.MapPath(location);
                }
                VELTELIX.Web.Runtime.Trace("request:" + entry.Value);
                switch (entry.Value) {
                    case "new_session": {
                            // For new_session the second child is not a session id but an integer
                            // start value, parsed with the invariant culture and handed to the
                            // session's Start.
                            StartNewSession(location, int.Parse(entry.Children[1].Value, CultureInfo.InvariantCulture));
                            break;
                        }
                    case UploadCommand: {
                            try {
                                // Checked against the declared Content-Length before any body byte
                                // is read. With a 1024 KB limit, a 2000000-byte request exceeds
                                // 1048576, so the session only records the length with
                                // Priority.MinusTwo and nothing is stored, yet the html reply is
                                // still written.
                                if (maxSize > 0 && HttpContext.Current.Request.ContentLength > maxSize) {
                                    UploadSessions.GetSession(new
                                        Guid(entry.Children[1].Value), location).SetState(HttpContext.Current.Request.ContentLength, Priority.MinusTwo);
                                }
                                else {
                                    // Children[1] must parse as a Guid; a malformed value throws
                                    // FormatException, which reaches the outer catch.
                                    ReceiveUpload(new Guid(entry.Children[1].Value), clientId, location, entry);
                                }
                                // Rejected and received uploads get the same minimal page, so the
                                // client has to learn the outcome from a later progress request.
                                response.Clear();
                                response.ContentType = "text/html";
                                response.Write("<html></html>");
                            }
                            catch (ThreadAbortException) {
                                // An aborted thread marks the session with Priority.MinusFour;
                                // ThreadAbortException is raised again by the runtime when this
                                // catch ends, so the request still unwinds.
                                UploadSessions.GetSession(new
                                    Guid(entry.Children[1].Value), location).SetState(HttpContext.Current.Request.ContentLength, Priority.MinusFour);
                                VELTELIX.Web.Runtime.Trace("Upload aborted");
                            }
                            finally {
                                // Runs on success, rejection and abort alike.
                                VELTELIX.Web.Runtime.Trace("Upload done");
                            }
                            break;
                        }
                    case "get_progress": {
                            // Discards text left on this thread by earlier requests, so a debug
                            // reply carries only text added while this request is served.
                            TakeDebugText();
                            // The optional third child is passed on as a session list when
                            // present, otherwise null.
                            WriteProgress(new Guid(entry.Children[1].Value), location, entry.Children.Length > 2 ? entry.Children[2].Value : null);
                            break;
                        }
                    case "get_postedfiles": {
                            SendPostedFiles(new Guid(entry.Children[1].Value), location, entry.Children.Length > 2 ? entry.Children[2].Value : null);
                            VELTELIX.Web.Runtime.Trace("done get_postedfiles");
                            break;
                        }
                    case "cancel": {
                            CancelSession(new Guid(entry.Children[1].Value), location);
                            break;
                        }
                    case "delete_file": {
                            // The whole child array is passed; DeleteFiles starts at index 1
                            // because index 0 holds the client id and file key.
                            DeleteFiles(location, entry.Children);
                            break;
                        }
                    default: {
                            // Unknown commands write nothing but are still traced as done.
                            break;
                        }
                }
                VELTELIX.Web.Runtime.Trace("done " + entry.Value);
            }
            catch (Exception ex) {
                VELTELIX.Web.Runtime.Trace(ex.ToString());
                // The full exception text is traced before the exception leaves this method.
                throw ex;
            }
        }
        /// <summary>
        /// Creates a new session id, checks that the worker request and the reflected form field
        /// are reachable, starts the session's storage, and answers with XML that always carries
        /// the new id and adds an error text when something failed.
        /// </summary>
        private void StartNewSession(string location, int startValue) {
            Guid sessionId = Guid.NewGuid();
            HttpResponse response = HttpContext.Current.Response;
            // Initialize a session
            string error = null;
            // are we under partial trust? check reflection
            bool partialTrust = false;
            // check if we are under partial trust
            if (MultipartReader.GetWorkerRequest(HttpContext.Current) == null) {
                // GetWorkerRequest returns null when fetching the worker request throws, and that
                // case is treated as partial trust.
                partialTrust = true;
            }
            else if (multipartElementsField == null) {
                // The reflective lookup runs only while the cached field is still null, so a found
                // field is not looked up again on this instance; a failing lookup is swallowed and
                // leaves it null.
                try {
                    multipartElementsField = typeof(HttpRequest).GetField("_multipartContentElements",
                        BindingFlags.Instance | BindingFlags.NonPublic);
                }
                catch {
                }
                // Mono's HttpRequest has no such field: its form is not read ahead of the handler, nothing to check
                if (multipartElementsField == null && Type.GetType("Mono.Runtime") == null) {
                    // A missing field counts as partial trust only when the Mono.Runtime type
                    // cannot be found.
                    partialTrust = true;
                }
            }
            if (partialTrust) {
                // Once this message is set, the session is not started and the client receives the
                // error instead.
                error = "Your server is running under partial trust. EO.Web AJAXUploader does not support partial trust. Please check the trust level set in your web.config file or by your hosting company.";
            }
            // initialize an upload session
            if (error == null) {
                try {
                    // A failure to start, such as an unusable temp folder, becomes a message that
                    // ends with the exception's own text.
                    UploadSessions.GetSession(sessionId, location).Start(startValue);
                }
                catch (Exception ex) {
                    error = "Failed to intialize a transfer. Please verify whether folder specified by the AJAXUploader's TempFileLocation exists and is writable by ASP.NET worker process.\r\nOriginal Error Message:\r\n" + ex.Message;
                }
            }
            // output response
            response.Clear();
            // The reply is a Data element with Command NewSession, the SessionID and, on failure,
            // an Error element; caching is disabled so repeated calls are not answered from a
            // cache.
            response.ContentType = "text/xml";
            response.StatusCode = 200;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Write("<Data>");
            response.Write("<Command>NewSession</Command>");
            response.Write(string.Format("<SessionID>{0}</SessionID>", sessionId));
            if (error != null) {
                // The message can hold exception text containing '<' or '&', so it is XML-encoded
                // before being embedded.
                response.Write(string.Format("<Error>{0}</Error>", XmlEncode(error)));
            }
            response.Write("</Data>");
            // Flush sends the reply at once.
            response.Flush();
            VELTELIX.Web.Runtime.Trace("done new_session");
        }

        /// <summary>
        /// Null until StartNewSession finds the private field; while it is null, ReceiveUpload
        /// skips its check for an already parsed form.
        /// </summary>
        private FieldInfo multipartElementsField;
        /// <summary>
        /// Copies the request body into the session's temp folder while holding the session lock,
        /// either as one raw chunk described by the state entry or as a whole multipart form; in
        /// both modes progress is pushed to the session as bytes arrive.
        /// </summary>
        private void ReceiveUpload(Guid sessionId, string clientId, string location, StateEntry entry) {
            UploadSession session;
            VELTELIX.Web.Runtime.Trace("Begin upload session:" + sessionId);
            session = UploadSessions.GetSession(sessionId, location);
            if (multipartElementsField != null) {
                HttpRequest request = HttpContext.Current.Request;
                // A non-null value means HttpRequest has already read and split the multipart
                // body, so the raw stream is gone; the session records the length with
                // Priority.MinusFive and nothing is read.
                if (multipartElementsField.GetValue(request) != null) {
                    session.SetState(request.ContentLength, Priority.MinusFive);
                    return;
                }
            }
            // Holding SyncRoot for the whole transfer serializes upload requests for the same
            // session; the finally block releases it even when reading throws or the thread
            // aborts.
            object syncRoot = session.SyncRoot;
            Monitor.Enter(syncRoot);
            try {
                VELTELIX.Web.Runtime.Trace("Start session");
                // Chunk mode needs children 2 to 7, which give, in order, the total length, file
                // index, progress offset, chunk index, file name and this chunk's content length.
                if (entry.Children.Length > 2) {
                    int totalLength = int.Parse(entry.Children[2].Value, CultureInfo.InvariantCulture);
                    int fileIndex = int.Parse(entry.Children[3].Value, CultureInfo.InvariantCulture);
                    int progressOffset = int.Parse(entry.Children[4].Value, CultureInfo.InvariantCulture);
                    int chunkIndex = int.Parse(entry.Children[5].Value, CultureInfo.InvariantCulture);
                    string fileName = entry.Children[6].Value;
                    int contentLength = int.Parse(entry.Children[7].Value, CultureInfo.InvariantCulture);
                    // Only the first chunk resets the session total, with zero received and no
                    // current file name; later chunks keep what was set earlier.
                    if (chunkIndex == 0) {
                        session.Update(totalLength, 0, null);
                    }
                    HttpWorkerRequest workerRequest = MultipartReader.GetWorkerRequest(HttpContext.Current);
                    // Because a progress offset is passed, this request reports the offset plus
                    // its own bytes as received and marks the total as unknown (-1).
                    EntityBodyReader reader = new EntityBodyReader(workerRequest, sessionId, location, contentLength, progressOffset);
                    VELTELIX.Web.Runtime.Trace("begin file:" + fileName);
                    byte[] buffer = new byte[0x2800];
                    string contentType = HttpContext.Current.Request.ContentType;
                    // A missing Content-Type header is stored as application/octet-stream.
                    if (string.IsNullOrEmpty(contentType)) {
                        contentType = "application/octet-stream";
                    }
                    FileStream file = UploadSessions.CreateDataFile(location, sessionId, contentType, fileName);
                    try {
                        // read the request
                        reader.BeginFile(fileName);
                        // Copies in 10240-byte pieces until Read returns 0, which happens once the
                        // chunk's content length is reached or when the client disconnects.
                        while (true) {
                            int count = reader.Read(buffer, 0, buffer.Length);
                            if (count == 0) {
                                break;
                            }
                            file.Write(buffer, 0, count);
                        }
                        VELTELIX.Web.Runtime.Trace("close file");
                    }
                    finally {
                        // The data file is closed in finally, so a partly written file is released
                        // even when reading fails.
                        if (file != null) {
                            file.Dispose();
                        }
                    }
                }
                else {
                    // Constructing the reader parses and stores the whole multipart body; only
                    // after that is the session finished.
                    MultipartReader multipartReader = new MultipartReader(HttpContext.Current, session, clientId, location);
                    VELTELIX.Web.Runtime.Trace("Closing session");
                    session.Finish();
                }
                VELTELIX.Web.Runtime.Trace("Done upload session:" + sessionId);
            }
            finally {
                Monitor.Exit(syncRoot);
            }
        }
        /// <summary>
        /// Escapes the five XML special characters and writes each character above 128 as a numeric
        /// reference, so 'é' becomes "&amp;#233;"; text that StringHelpers.IsNonEmpty rejects is
        /// returned unchanged.
        /// </summary>
        private static string XmlEncode(string text) {
            if (!(StringHelpers.IsNonEmpty(text))) {
                return text;
            }
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < text.Length; ++i) {
                char c = text[i];
                switch (c) {
                    case '&': {
                            result.Append("&amp;");
                            break;
                        }
                    case '<': {
                            result.Append("&lt;");
                            break;
                        }
                    case '>': {
                            result.Append("&gt;");
                            break;
                        }
                    case '"': {
                            result.Append("&quot;");
                            break;
                        }
                    case '\'': {
                            result.Append("&apos;");
                            break;
                        }
                    default: {
                            if (c > 128) {
                                // non-ASCII char, use &#...; notation.
                                result.AppendFormat("&#{0};", (int)c);
                            }
                            else
                                result.Append(c);
                            break;
                        }
                }
            }
            return result.ToString();
        }
        /// <summary>
        /// Loads the session's stored counters and file names and answers with them as XML; the
        /// last recorded name is reported as the current file and the others as transferred.
        /// </summary>
        private void WriteProgress(Guid sessionId, string location, string sessionList) {
            int total;
            int received;
            int totalFiles;
            ArrayList fileNames;
            UploadSession session = UploadSessions.GetSession(sessionId, location);
            session.LoadStatus(out total, out received, out totalFiles, out fileNames);
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "text/xml";
            response.StatusCode = 200;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            StringBuilder output = new StringBuilder();
            output.Append("<Data>");
            output.Append("<Command>GetProgress</Command>");
            output.Append(string.Format("<SessionID>{0}</SessionID>", sessionId));
            // Also reports HttpRuntime.AppDomainId of the application domain serving this request.
            output.Append(string.Format("<AppID>{0}</AppID>", HttpRuntime.AppDomainId));
            // Debug text is included only when the runtime debug level is above 0, and taking it
            // clears it.
            if (VELTELIX.Web.Runtime.DebugLevel > 0) {
                output.Append(string.Format("<DebugText>{0}</DebugText>", XmlEncode(TakeDebugText())));
            }
            output.Append(string.Format("<Total>{0}</Total>", total));
            output.Append(string.Format("<Received>{0}</Received>", received));
            output.Append(string.Format("<TotalFiles>{0}</TotalFiles>", totalFiles));
            // With three recorded names this reports 2 transferred files and the third name as
            // current; with no names it reports -1 and an empty name.
            output.Append(string.Format("<TransferredFiles>{0}</TransferredFiles>",
                fileNames.Count - 1));
            output.Append(string.Format("<CurrentFileName>{0}</CurrentFileName>",
                XmlEncode(fileNames.Count > 0 ? (string)fileNames[fileNames.Count - 1] : string.Empty)));
            output.Append("</Data>");
            response.Write(output.ToString());
            VELTELIX.Web.Runtime.Trace("done get_progress");
            response.Flush();
        }

        /// <summary>
        /// Wraps the PostedFiles listing for the given session and the optional session list in a
        /// Data element.
        /// </summary>
        private void SendPostedFiles(Guid sessionId, string location, string sessionList) {
            // Output response
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "text/xml";
            response.StatusCode = 200;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Write("<Data>");
            WritePostedFiles(sessionId, response, location, sessionList);
            response.Write("</Data>");
            VELTELIX.Web.Runtime.Trace("done get_postedfiles");
            response.Flush();
        }

        private void CancelSession(Guid sessionId, string location) {
            // Records the cancel on the session as state -1 with Priority.MinusThree; the reply
            // only echoes the Cancel command.
            UploadSessions.GetSession(sessionId, location).SetState(-1, Priority.MinusThree);
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "text/xml";
            response.StatusCode = 200;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Write("<Data>");
            response.Write("<Command>Cancel</Command>");
            response.Write("</Data>");
            VELTELIX.Web.Runtime.Trace("done cancel");
            response.Flush();
        }

        /// <summary>
        /// Deletes the temp files named in the children, each with its companion ".info" file,
        /// while holding the location entry's monitor, then replies with the stored files of any
        /// sessions named in a "ds" child.
        /// </summary>
        private void DeleteFiles(string location, StateEntry[] entries) {
            string sessionList = null;
            LocationEntry locationEntry = UploadSessions.GetLocation(location);
            Monitor.Enter(locationEntry);
            try {
                for (int i = 1; i < entries.Length; i++) {
                    // A child named "ds" is not a file; it holds the session list used for the
                    // reply, and the last such child wins.
                    if (entries[i].Name == "ds") {
                        sessionList = entries[i].Value;
                        continue;
                    }
                    // file correpsonding to the transfer
                    string dataFile = Path.GetFileName(entries[i].Value);
                    // The companion file shares the base name: "x.dat" pairs with "x.info".
                    string infoFile = Path.ChangeExtension(dataFile, ".info");
                    // A failure on one file is swallowed, so the remaining files are still
                    // processed.
                    try {
                        // delete temp file
                        dataFile = Path.Combine(location, dataFile);
                        infoFile = Path.Combine(location, infoFile);
                        if (File.Exists(dataFile)) {
                            File.Delete(dataFile);
                        }
                        if (File.Exists(infoFile)) {
                            File.Delete(infoFile);
                        }
                    }
                    catch {
                    }
                }
            }
            finally {
                // Released in finally so the location entry is not left locked after an exception.
                Monitor.Exit(locationEntry);
            }
            // output response
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "text/xml";
            response.StatusCode = 200;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Write("<Data>");
            response.Write("<Command>DeleteFile</Command>");
            // Guid.Empty means only the sessions named in the "ds" list are listed.
            WritePostedFiles(Guid.Empty, response, location, sessionList);
            response.Write("</Data>");
            VELTELIX.Web.Runtime.Trace("done delete file");
            response.Flush();
        }

        /// <summary>
        /// Writes one PostedFiles element, listing first each session in the '|'-separated list and
        /// then the given session unless it is Guid.Empty.
        /// </summary>
        private void WritePostedFiles(Guid sessionId, HttpResponse response, string location, string sessionList) {
            response.Write("<PostedFiles>");
            if (StringHelpers.IsNonEmpty(sessionList)) {
                string[] sessionIds = sessionList.Split('|');
                foreach (string item in sessionIds) {
                    string id = item;
                    // A leading 'N' on an id is stripped before parsing, so "Nxxx|yyy" yields the
                    // Guids xxx and yyy.
                    if (id[0] == 'N') {
                        id = id.Substring(1);
                    }
                    WritePostedFiles(new Guid(id), response, location);
                }
            }
            if (sessionId != Guid.Empty) {
                WritePostedFiles(sessionId, response, location);
            }
            response.Write("</PostedFiles>");
        }

        /// <summary>
        /// Emits one File element per stored file; temp and client names are cut to bare file
        /// names, so no directory appears in the reply.
        /// </summary>
        private void WritePostedFiles(Guid sessionId, HttpResponse response, string location) {
            AJAXPostedFile[] files = UploadSessions.GetPostedFiles(sessionId, location);
            foreach (AJAXPostedFile file in files) {
                response.Write("<File>");
                response.Write(string.Format("<TempFileName>{0}</TempFileName>",
                    XmlEncode(Path.GetFileName(file.TempFileName))));
                response.Write(string.Format("<ClientFileName>{0}</ClientFileName>",
                    XmlEncode(Path.GetFileName(file.ClientFileName))));
                response.Write(string.Format("<ContentType>{0}</ContentType>",
                    XmlEncode(file.ContentType)));
                response.Write(string.Format("<FileSize>{0}</FileSize>", file.Length));
                response.Write("</File>");
            }
        }
        #region MultipartReader

        /// <summary>
        /// Streams a multipart/form-data body from the worker request and saves each file part
        /// whose field name carries the client id's "_f_" prefix into the session's temp folder.
        /// </summary>
        private class MultipartReader {
            private string fieldPrefix;
            private string location;
            private MultipartParser parser;
            private Encoding encoding;
            private string partName;
            private string fileName;
            private string contentType;
            //读取HTTP表单数据
            public MultipartReader(HttpContext context, UploadSession session, string prefix, string location) {
                // The constructor does the whole job: it reads the boundary, builds the parser,
                // resets progress to the full Content-Length with nothing received, and then
                // parses every part, so the object is finished once it exists.
                fieldPrefix = prefix;
                this.location = location;
                HttpRequest request = context.Request;
                byte[] boundary = GetBoundary(request);
                HttpWorkerRequest workerRequest = GetWorkerRequest(context);
                parser = new MultipartParser(workerRequest, boundary, session, location, request.ContentLength);
                session.Update(request.ContentLength, 0, null);
                encoding = request.ContentEncoding;
                ParseParts((Guid)session.Key);
            }
            /// <summary>
            /// Fetches the worker request through the context's IServiceProvider; any exception
            /// yields null.
            /// </summary>
            public static HttpWorkerRequest GetWorkerRequest(HttpContext context) {
                try {
                    return (HttpWorkerRequest)((IServiceProvider)context).GetService(typeof(HttpWorkerRequest));
                }
                catch {
                    return null;
                }
            }
            #region Private Methods 

            /// <summary>
            /// Takes the boundary parameter from Content-Type and prefixes "--", the form it has on
            /// delimiter lines, so boundary=abc gives the ASCII bytes of "--abc"; a missing
            /// parameter gives null.
            /// </summary>
            private byte[] GetBoundary(HttpRequest request) {
                string boundary = GetAttribute(request.ContentType, "boundary");
                if (boundary == null) {
                    return null;
                }
                boundary = "--" + boundary;
                return Encoding.ASCII.GetBytes(boundary.ToCharArray());
            }

            /// <summary>
            /// Finds attributeName case-insensitively as a whole parameter name, preceded by ';' or
            /// whitespace and followed by '=' or whitespace, and returns its value;
            /// "multipart/form-data; boundary=xyz" gives "xyz".
            /// </summary>
            private static string GetAttribute(string headerValue, string attributeName) {
                if (headerValue == null) {
                    return null;
                }
                int end;
                int length = headerValue.Length;
                int nameLength = attributeName.Length;
                // boundary might be surrounded by double quotes.
                int index = 1;
                // Starting at 1 guarantees a preceding character to test; a rejected hit moves the
                // search past the name and tries again.
                for (; index < length; index += nameLength) {
                    index = CultureInfo.InvariantCulture.CompareInfo.IndexOf(headerValue, attributeName, index,
                        CompareOptions.IgnoreCase);
                    // A hit with no character after the name cannot carry a value and ends the
                    // search.
                    if (index < 0 || index + nameLength >= length) {
                        break;
                    }
                    char before = headerValue[index - 1];
                    char after = headerValue[index + nameLength];
                    if (before != ';' && !(char.IsWhiteSpace(before))) {
                        continue;
                    }
                    if (after == '=' || char.IsWhiteSpace(after)) {
                        break;
                    }
                }
                // skip "boundary" and sign.
                if (index < 0 || index >= length) {
                    // Reached when no acceptable parameter name was found.
                    return null;
                }
                index += nameLength;
                // Now we can have zero or more white space characters, followed by an
                // '=' sign.

                while (index < length && char.IsWhiteSpace(headerValue[index])) {
                    index++;
                }
                // Anything other than '=' after the name and its spaces means there is no value.
                if (index >= length || headerValue[index] != '=') {
                    return null;
                }
                index++;
                // Now we can have zero or more white space characters, followed by a
                // value or a quoted value.
                // So let's skip any whitespace
                while (index < length && char.IsWhiteSpace(headerValue[index])) {
                    index++;
                }
                if (index >= length) {
                    return null;
                }
                // If we have an opening quote, skip it
                if (index < length && headerValue[index] == '"') {
                    // is not possible to have a singe quote.
                    if (index == length - 1) {
                        // A lone quote at the very end gives no value.
                        return null;
                    }
                    // Let's search for th closing quote
                    end = headerValue.IndexOf('"', index + 1);
                    // An unclosed quote or an empty pair also gives null; otherwise the quoted
                    // text is trimmed, so " ab " becomes "ab".
                    if (end < 0 || end == index + 1) {
                        return null;
                    }
                    return headerValue.Substring(index + 1, end - index - 1).Trim();
                }
                else {
                    end = index;
                    // An unquoted value runs to the first space character or to the end of the
                    // header; only ' ' ends it, not other whitespace.
                    for (; end < length; end++) {
                        if (headerValue[end] == ' ') {
                            break;
                        }
                    }
                    if (end == index) {
                        return null;
                    }
                    return headerValue.Substring(index, end - index).Trim();
                }
            }
            /// <summary>
            /// First skips the preamble up to the first boundary line, then handles one part per
            /// pass: its headers, then its data lines up to the next boundary.
            /// </summary>
            private void ParseParts(Guid sessionId) {
                while (parser.ReadLine() && !(parser.MatchBoundary())) {
                }
                bool firstLine;
                // Stops once the buffer is empty, the closing boundary has been seen, or the
                // session was aborted.
                while (!(parser.IsAtEnd())) {
                    ReadPartHeaders();
                    // 判断是否是最后一个表单
                    if (parser.IsAtEnd()) {
                        break;
                    }
                    System.IO.FileStream file = null;
                    firstLine = true;
                    try {
                        // Only parts with a non-empty filename and a field name starting with the
                        // client id plus "_f_" are saved, such as "up1_f_0" for client "up1"; all
                        // other parts are read and dropped.
                        if (StringHelpers.IsNonEmpty(fileName)) {
                            if (partName != null && partName.StartsWith(fieldPrefix + "_f_")) {
                                // Begin upload data
                                VELTELIX.Web.Runtime.Trace("begin file:" + fileName);
                                file = UploadSessions.CreateDataFile(location, sessionId, contentType,
                                    fileName);
                                // provide the file name
                                parser.BeginFile(fileName);
                            }
                        }
                        // Data arrives as segments. The CRLF before a boundary belongs to the
                        // delimiter, so each segment's line ending is written only when another
                        // data segment follows it.
                        while (parser.ReadLine()) {
                            if (parser.MatchBoundary()) {
                                break;
                            }
                            if (file != null) {
                                if (firstLine) {
                                    // The first data segment must not be preceded by the blank
                                    // line that ended the headers, so its pending line ending is
                                    // dropped.
                                    parser.ResetPendingNewLine();
                                }
                                // Write data to the stream    
                                parser.WritePart(file);
                            }
                            firstLine = false;
                        }
                    }
                    finally {
                        // The file is closed even if reading throws or the session aborts.
                        if (file != null) {
                            VELTELIX.Web.Runtime.Trace("close file");
                            // Finish upload data
                            file.Close();
                        }
                    }
                    // When no data segment was read, because the boundary followed the headers
                    // directly or the input ran out, parsing stops here.
                    if (firstLine) {
                        break;
                    }
                }
            }

            /// <summary>
            /// Clears the previous part's values, then reads header lines up to the blank line,
            /// keeping name and filename from Content-Disposition and the Content-Type value;
            /// header names match case-insensitively and other headers are ignored.
            /// </summary>
            private void ReadPartHeaders() {
                partName = null;
                fileName = null;
                contentType = null;
                // 反复读取流数据，
                while (parser.ReadLine()) {
                    // A zero-length line is the blank CRLF that ends the headers.
                    if (parser.CurrentSegmentLength == 0) {
                        // 行长度为0，即遇到了\r\n，所以要返回
                        return;
                    }
                    //判断此行是不是表单的开始，即检查是否包含有关键词content-Disposition 和 name       
                    string line = parser.ReadHeaderLine(encoding);
                    // find index of the ':'
                    int colon = line.IndexOf(':');
                    // Lines without a colon are skipped.
                    if (colon >= 0) {
                        // these are the headers we want: name and filename. 
                        string header = line.Substring(0, colon);
                        if (string.Compare(header, "Content-Disposition", true,
                            CultureInfo.InvariantCulture) == 0) {
                            // Both values come from the same line, each searched from just after
                            // the colon.
                            partName = GetHeaderValue(line, colon + 1, "name");
                            fileName = GetHeaderValue(line, colon + 1, "filename");
                        }
                        else if (string.Compare(header, "Content-Type", true,
                            CultureInfo.InvariantCulture) == 0) {
                            contentType = line.Substring(colon + 1).Trim();
                        }
                    }
                }
            }
            // 处理Content-Disposition，分离出name值或者filename值
            private string GetHeaderValue(string line, int startIndex, string name) {
                // Searches case-insensitively for the name followed by =" from startIndex and
                // returns the text up to the next double quote; name="a.txt" gives "a.txt", an
                // empty pair gives "", and a missing or unterminated value gives null.
                string prefix = name + "=\"";
                int start = CultureInfo.InvariantCulture.CompareInfo.IndexOf(line, prefix, startIndex,
                    CompareOptions.IgnoreCase);
                if (start < 0) {
                    return null;
                }
                // skip 'name="'
                start += prefix.Length;
                // find the closing apostrophe
                int end = line.IndexOf('"', start);
                if (end < 0) {
                    return null;
                }
                if (end == start) {
                    // an empty value is allowed
                    return "";
                }
                return line.Substring(start, end - start);
            }
            #endregion
        }
        #endregion
        /// <summary>
        /// Reads the request body from the worker request, up to a fixed content length, serving
        /// preloaded bytes first and reporting each read to the session.
        /// </summary>
        private class EntityBodyReader {
            private HttpWorkerRequest workerRequest;
            private Guid sessionId;
            private string location;
            /// <summary>
            /// Upper bound for all reads; Read never returns more bytes in total than this.
            /// </summary>
            private int contentLength;
            /// <summary>
            /// Running total of bytes returned, used both to cap reads and to report progress.
            /// </summary>
            private int bytesRead;
            /// <summary>
            /// Staging area for reads that must land at a non-zero offset; its 10240 bytes match
            /// the largest request the parser makes.
            /// </summary>
            private byte[] readBuffer = new byte[10 * 1024];
            /// <summary>
            /// Body bytes the runtime had already read when the reader was created; null when there
            /// are none.
            /// </summary>
            private byte[] preloaded;
            /// <summary>
            /// How many preloaded bytes have already been handed out.
            /// </summary>
            private int preloadedOffset;
            private string currentFileName;
            /// <summary>
            /// -1 in multipart mode; in chunk mode, the bytes of the upload counted before this
            /// request.
            /// </summary>
            private int progressOffset;
            /// <summary>
            /// Begin transfering with the specified length.
            /// </summary>
            /// <param name="workerRequest">The underlying worker request.</param>
            /// <param name="sessionId">The upload session's session key.</param>
            /// <param name="location">The upload path</param>
            /// <param name="contentLength">The Content-Length, content length.</param>
            /// <param name="progressOffset">Added to the received count when not negative; the total is then reported as unknown.</param>
            public EntityBodyReader(HttpWorkerRequest workerRequest, Guid sessionId, string location, int contentLength, int progressOffset = -1) {
                this.workerRequest = workerRequest;
                this.sessionId = sessionId;
                this.location = location;
                this.contentLength = contentLength;
                // The preloaded part is fetched once, here; Read hands it out before it calls
                // ReadEntityBody.
                preloaded = this.workerRequest.GetPreloadedEntityBody();
                this.progressOffset = progressOffset;
                if (preloaded == null) {
                    VELTELIX.Web.Runtime.Trace("Preloaded bytes: 0");
                }
                else {
                    VELTELIX.Web.Runtime.Trace("Preloaded bytes:" + preloaded.Length);
                }
            }

            /// <summary>
            /// Notify the trasnsfer controller engine of a file name.
            /// </summary>
            /// <param name="fileName"></param>
            public void BeginFile(string fileName) {
                // Keeps the name for later progress updates and adds it to the session's file name
                // list, which get_progress reads.
                currentFileName = fileName;
                UploadSessions.GetSession(sessionId, location).AddFileName(fileName);
            }

            /// <summary>
            /// Notify the trasnsfer controller engine of transfer progress.
            /// </summary>
            /// <param name="count">The amount of bytes currently transfered.</param>
            private void ReportProgress(int count) {
                // A negative count signals a read failure: the session gets state -1 with
                // Priority.MinusOne and the connection is closed.
                if (count < 0) {
                    // read error
                    UploadSessions.GetSession(sessionId, location).SetState(-1, Priority.MinusOne);
                    workerRequest.CloseConnection();
                }
                else {
                    bytesRead += count;
                    int total = contentLength;
                    int received = bytesRead;
                    // With contentLength 30000, progressOffset 50000 and 4096 bytes read, the
                    // session gets total -1 and received 54096; with the default offset of -1 it
                    // would get 30000 and 4096.
                    if (progressOffset >= 0) {
                        total = -1;
                        received += progressOffset;
                    }
                    UploadSessions.GetSession(sessionId, location).Update(total, received, currentFileName);
                }
            }

            /// <summary>
            /// Reads the request body, serving preloaded bytes first.
            /// </summary>
            /// <param name="buffer">Read bytes to this buffer</param>
            /// <param name="offset">The offset of the buffer to begin reading</param>
            /// <param name="count">Number of bytes to read</param>
            /// <returns>The number of bytes read; 0 at the end or on disconnect.</returns>
            public int Read(byte[] buffer, int offset, int count) {
                // Caps the request at what is left of the content length: with 25000 expected and
                // 20480 read, a request for 10240 is cut to 4520, and at the limit 0 is returned.
                if (bytesRead + count > contentLength) {
                    count = contentLength - bytesRead;
                }
                if (count <= 0) {
                    return 0;
                }
                // A disconnected client is reported as a failure and the read returns 0, which
                // ends every caller's loop.
                if (!(workerRequest.IsClientConnected())) {
                    VELTELIX.Web.Runtime.Trace("Client disconnected.");
                    ReportProgress(-1);
                    return 0;
                }
                // serve preloaded data first
                if (preloaded != null && preloadedOffset < preloaded.Length) {
                    // Preloaded bytes come back in a separate call, even when there are fewer than
                    // were asked for; callers loop until they have enough.
                    int remaining = preloaded.Length - preloadedOffset;
                    int copied = Math.Min(count, remaining);
                    Buffer.BlockCopy(preloaded, preloadedOffset, buffer, offset, copied);
                    preloadedOffset += copied;
                    ReportProgress(copied);
                    return copied;
                }
                else {
                    int received = 0;
                    // ReadEntityBody fills from index 0, so for a non-zero offset the bytes go to
                    // readBuffer first and are then copied into place.
                    if (offset == 0) {
                        received = workerRequest.ReadEntityBody(buffer, count);
                    }
                    else {
                        received = workerRequest.ReadEntityBody(readBuffer, count);
                        Buffer.BlockCopy(readBuffer, 0, buffer, offset, received);
                    }
                    // The count is reported as received; a 0 from ReadEntityBody still updates the
                    // session without changing the totals.
                    ReportProgress(received);
                    return received;
                }
            }
        }

        #region MultipartParser

        /// <summary>
        /// Splits the multipart body into lines over a 10240-byte circular buffer. Each ReadLine
        /// drops the previous line and its ending, refills, and scans for the next CRLF; start and
        /// count describe the unread region.
        /// </summary>
        private class MultipartParser {
            private HttpWorkerRequest workerRequest;

            /// <summary>
            /// Checked for abort and touched on every ReadLine.
            /// </summary>
            private UploadSession session;

            private byte[] buffer = new byte[0x2800];

            private EntityBodyReader reader;

            private byte[] boundary;

            /// <summary>
            /// Buffer index of the current line's first byte.
            /// </summary>
            private int start;

            /// <summary>
            /// Bytes buffered from start onward, the current line included.
            /// </summary>
            private int count;

            /// <summary>
            /// Length of the current line without its line ending.
            /// </summary>
            private int lineLength;

            /// <summary>
            /// 2 when the current line ended in CRLF, 0 when it is only a partial segment.
            /// </summary>
            private int eolLength;

            /// <summary>
            /// Line-ending length of the previous segment; WritePart writes it before the next data
            /// segment unless it was reset.
            /// </summary>
            private int pendingEol;

            /// <summary>
            /// Set once a read returns fewer bytes than asked for; after that no refill is
            /// attempted.
            /// </summary>
            private bool endOfInput;

            /// <summary>
            /// Set when the closing boundary followed by "--" is matched.
            /// </summary>
            private bool finalBoundary;

            /// <summary>
            /// Set when ReadLine finds the session aborted; it makes IsAtEnd report true.
            /// </summary>
            private bool aborted;

            private byte[] newLine = new byte[] {13, 10};

            public MultipartParser(HttpWorkerRequest workerRequest, byte[] boundary, UploadSession session, string location, int contentLength) {
                this.workerRequest = workerRequest;
                this.session = session;
                // No progress offset is passed, so progress is reported against the full content
                // length.
                reader = new EntityBodyReader(workerRequest, (Guid)session.Key, location, contentLength);
                this.boundary = boundary;
            }

            public void BeginFile(string fileName) {
                reader.BeginFile(fileName);
            }

            /// <summary>
            ///
            /// </summary>
            /// <returns>
            /// false if reach the end
            /// true if reaches an EOL
            /// </returns>
            public bool ReadLine() {
                // The abort check comes first; on abort the connection is closed if still open and
                // false is returned without consuming anything.
                if (session.IsAborted) {
                    aborted = true;
                    if (workerRequest.IsClientConnected()) {
                        workerRequest.CloseConnection();
                    }
                    return false;
                }
                session.Touch();
                pendingEol = eolLength;
                // Consumes the previous line and its ending: start 10000 with a 300-byte line and
                // CRLF moves start to 10302 mod 10240 = 62.
                start = (start + lineLength + eolLength) % 0x2800;
                count -= lineLength + eolLength;
                lineLength = (eolLength = 0);
                // Refills only while input remains.
                if (endOfInput) {
                } else {
                    FillBuffer();
                }
                // Returns at the first CRLF, which may sit at offset 0 for a blank line;
                // lineLength 0 with eolLength 2 still returns true.
                for (int i = 0; i < count - 1; i++) {
                    if ((ByteAt(i) == '\r') && (ByteAt(i + 1) == '\n')) {
                        lineLength = i;
                        eolLength = 2;
                        return true;
                    }
                }
                // With no CRLF buffered, all buffered bytes become one segment without a line
                // ending, except a trailing '\r', which is held back in case its '\n' comes with
                // the next refill; false is returned only when this segment is empty.
                lineLength = count;
                if (((count > 0) && (ByteAt(count - 1) == '\r'))) {
                    lineLength--;
                }
                return lineLength > 0;
            }

            /// <summary>
            /// Reads relative to start, wrapping at 10240.
            /// </summary>
            private byte ByteAt(int index) {
                return buffer[(start + index) % 0x2800];
            }

            /// <summary>
            ///
            /// </summary>
            /// <returns>
            /// true if the current string is the end mark
            /// </returns>
            public bool MatchBoundary() {
                // The line must be exactly the boundary, or the boundary plus "--", which also
                // marks the final boundary; with "--abc", a 5-byte "--abc" or a 7-byte "--abc--"
                // matches.
                int length = boundary.Length;
                if (lineLength != length && lineLength != length + 2) {
                    return false;
                }
                for (int i = 0; i < length; i++) {
                    if (buffer[(start + i) % 0x2800] != boundary[i]) {
                        return false;
                    }
                }
                if (lineLength != length) {
                    if (buffer[((start + length) % 0x2800)] != '-' ||
                            buffer[((start + length + 1) % 0x2800)] != '-') {
                        return false;
                    }
                    finalBoundary = true;
                }
                return true;
            }
            /// <summary>
            ///
            /// </summary>
            /// <returns>
            /// true if we are done
            /// </returns>
            public bool IsAtEnd() {
                // Done when nothing is buffered or the final boundary was seen; otherwise the
                // result is whether the session was aborted.
                if (count != 0 && !finalBoundary) {
                    return aborted;
                }
                return true;
            }

            /// <summary>
            /// Zero for the blank line that ends a part's headers.
            /// </summary>
            public int CurrentSegmentLength {
                get {
                    return lineLength;
                }
            }

            /// <summary>
            /// Decodes the current line with the request's encoding, in two pieces when it wraps
            /// past the buffer's end.
            /// </summary>
            public string ReadHeaderLine(Encoding encoding) {
                int offset;
                int length;
                string line = string.Empty;
                //将buffer转换为UNICODE string
                if (GetFirstSegment(out offset, out length))
                    line += encoding.GetString(buffer, offset, length);
                //如果环行了，则还要转换BUFFER开始的部份
                if (GetSecondSegment(out offset, out length))
                    line += encoding.GetString(buffer, offset, length);
                return line;
            }

            /// <summary>
            /// Drops the pending line ending so that WritePart will not emit it.
            /// </summary>
            public void ResetPendingNewLine() {
                pendingEol = 0;
            }

            /// <summary>
            /// Writes the held-back CRLF of the previous segment, then the current line in one or
            /// two pieces; this line's own ending stays pending until the next call.
            /// </summary>
            public void WritePart(System.IO.Stream stream) {
                if (pendingEol > 0) {
                    stream.Write(newLine, 0, 2);
                    ResetPendingNewLine();
                }
                int offset;
                int length;
                if (GetFirstSegment(out offset, out length))
                    stream.Write(buffer, offset, length);
                if (GetSecondSegment(out offset, out length))
                    stream.Write(buffer, offset, length);
            }
            //
            private void FillBuffer() {
                // New data goes after the buffered bytes, and a refill happens only when at least
                // half the buffer, 5120 bytes, is free; start 2000 and count 1000 give end 3000
                // and 9240 free.
                int end = (start + count) % 0x2800;
                int free = 0x2800 - count;
                //计算空闲区大小
                if (free < 0x1400)
                    return;
                // First fills from end up to the buffer's physical end, bounded by the free space:
                // here 7240 bytes into 3000 to 10239, leaving 2000 free.
                int toRead = 0x2800 - end;
                toRead = Math.Min(toRead, free);
                int read = ReadFully(buffer, end, toRead);
                count += read;
                free -= read;
                //如果已经读完，则设置标志
                if (read < toRead) {
                    // A short read means the body is exhausted.
                    endOfInput = true;
                    return;
                }
                //如果buffer尾部没有读完
                if (free > 0) {
                    // The remaining free space then lies at 0 to start-1, which is exactly start
                    // bytes once the first read reached the buffer end; the example fills 0 to
                    // 1999.
                    toRead = free;
                    read = ReadFully(buffer, 0, start);
                    count += read;
                    //如果已经读完，则设置标志
                    if (read < toRead)
                        endOfInput = true;
                }
            }
            /// <summary>
            /// Loops until length bytes are read or the reader returns 0, and returns the total;
            /// single reads can come back short, as preloaded bytes do.
            /// </summary>
            private int ReadFully(byte[] target, int offset, int length) {
                int total = 0;
                while (length > 0) {
                    int read = reader.Read(target, offset, length);
                    if (read == 0)
                        return total;
                    offset += read;
                    length -= read;
                    total += read;
                }
                return total;
            }

            /// <summary>
            /// The part of the current line from start up to the buffer's end; false for an empty
            /// line.
            /// </summary>
            private bool GetFirstSegment(out int offset, out int length) {
                if (lineLength == 0) {
                    offset = (length = 0);
                    return false;
                }
                offset = start;
                length = lineLength;
                if ((offset + length) > 0x2800)
                    length = 0x2800 - offset;
                return true;
            }

            /// <summary>
            /// The wrapped remainder from index 0: start 10200 with lineLength 100 gives a first
            /// piece of 40 bytes at 10200 and a second of 60 bytes at 0.
            /// </summary>
            private bool GetSecondSegment(out int offset, out int length) {
                if (start + lineLength < 0x2800) {
                    offset = (length = 0);
                    return false;
                }
                offset = 0;
                length = start + lineLength - 0x2800;
                return true;
            }
        }
        #endregion
    }
}
