/*
 * Starts, talks to and stops an out-of-process Chromium broker for one engine instance, and
 * manages that engine's on-disk cache folder. StartEngine runs OnInit on the worker. OnInit builds
 * the command line and prepares a cache folder locked by a version file. It then launches the
 * broker, waits for it to signal a named event, and runs a version and enum handshake over the
 * control channel. Cookie calls and other requests go over that same channel, and only while the
 * engine is running. ShutdownEngine closes the channel, waits for or kills the process, releases
 * the cache lock and queues release of the native host. Static helpers delete stale cache folders
 * by their recorded or encoded version.
 */
namespace Host.Internal {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using VELTELIX.Base;
    using VELTELIX.WebEngine;

    /// <summary>
    /// Defines the in-proc chromium engine
    /// </summary>
    internal class ChromiumEngine : VELTELIX.WebEngine.Engine {
        /// <summary>
        /// When true, OnInit starts the broker with the Sandboxed flag; otherwise it appends
        /// --no-sandbox to the Chromium arguments.
        /// </summary>
        bool _sandboxed;
        /// <summary>
        /// Used by GetCacheFolderVersion to parse folder names; SetupCachePath and
        /// CleanUpCacheFolders2 spell the same text as literals, so all three must stay in step.
        /// </summary>
        private const string EO_WEBBROWSER_CACHE_PREFIX = "eo.webbrowser.cache.";
        /// <summary>
        /// Static counter shared by every instance; each constructor increments it atomically to
        /// give the instance a distinct _id.
        /// </summary>
        static int _idgen;
        /// <summary>
        /// Per-instance number that ends the default cache folder name, so engines in one process
        /// get different folders, e.g. "...1.2.3.4.1" and "...1.2.3.4.2".
        /// </summary>
        int _id;

        /// <summary>
        /// Custom engine ID
        /// </summary>
        static int _iddgen;

        /// <summary>
        /// The build output folder used on a development machine
        /// </summary>
        internal static string BuildOutputDir;

        /// <summary>
        /// The broker module host
        /// </summary>
        NativeModuleHost _sharedObject;

        /// <summary>
        /// The cache path
        /// </summary>
        string _cachePath;

        /// <summary>
        /// The cache folder version file
        /// </summary>
        CacheVersionFile _cacheFolder;

        /// <summary>
        /// The pipe name
        /// </summary>
        string _pipeName;

        /// <summary>
        /// The control channel
        /// </summary>
        ControlChannel _controlChannel;

        /// <summary>
        /// The process
        /// </summary>
        Process _process;

        /// <summary>
        /// Process ID
        /// </summary>
        int _pid;

        /// <summary>
        /// The broker event handle
        /// </summary>
        BrokerChannel _pipe;

        /// <summary>
        /// Created in the constructor with this engine as owner; supplies the --lang value and
        /// receives the agent process from the version answer.
        /// </summary>
        LocaleProvider _providerBridge;

        /// <summary>
        /// Seconds passed to the queued call result cache when it is created.
        /// </summary>
        private const int CALL_TIMEOUT_S = 300;

        /// <summary>
        /// The eoapi var name
        /// </summary>
        string _eoapiVarName;

        /// <summary>
        /// When set, the broker is started with the Isolated flag, and ShutdownEngine kills a
        /// broker that does not exit in time instead of throwing.
        /// </summary>
        internal bool terminateOnStop;

        /// <summary>
        /// The default session
        /// </summary>
        IdentityCache _defaultOptions;

        /// <summary>
        /// Identity used for the broker; starts equal to _defaultOptions, may be replaced in
        /// StartEngine, and is reset to _defaultOptions at shutdown so the next start decides
        /// again.
        /// </summary>
        IdentityCache _sessionOptions;

        /// <summary>
        /// The cookie manager
        /// </summary>
        VELTELIX.WebEngine.CookieManager _cookieManager;

        /// <summary>
        /// The queued call result, key - handle, value -result
        /// </summary>
        BoundedCache<long> _queuedCallResult
            = new BoundedCache<long>(CALL_TIMEOUT_S);

        /// <summary>
        /// Sequence the engine must report after its four version numbers in the version answer;
        /// OnInit compares every entry in order and throws on the first difference, so this table
        /// must change together with the engine.
        /// </summary>
        private static int[] _engineEnumValues = new int[] { 7, 8, 2, 0, 1, 2, 3, 4, 5, 7, 8, 12, 13, 0, 1, 3, 0, 1, 2, 3 };

        /// <summary>
        /// options may be null; for a non-default instance StartEngine then creates an identity
        /// cache, and for the default instance the broker runs without a token.
        /// </summary>
        public ChromiumEngine(IdentityCache options, bool isDefaultInstance)
            : base(isDefaultInstance) {

            // Set the dev path
            if (!BuildFlags.IsPackaged) {
                // BuildOutputDir is static, so every instance overwrites it; it is set only for
                // unpackaged builds and makes NativeModuleHost load the broker from the matching
                // x64 or x86 output folder.
                if (Runtime.IsX64) {
                    BuildOutputDir = string.Format("{0}\\src\\out\\Release_GN_x64", PathResolver.GetDirectory(PathRoot.ModuleFolder));
                } else {
                    BuildOutputDir = string.Format("{0}\\src\\out\\Release_GN_x86", PathResolver.GetDirectory(PathRoot.ModuleFolder));
                }
            } 

            // Created before anything else uses it, because OnInit reads the language from it and
            // the version handshake hands it the agent process.
            _providerBridge = new LocaleProvider(this);

            // Interlocked keeps the id unique even when several engines are constructed on
            // different threads at once.
            _id = Interlocked.Increment(ref _idgen);

            // Both fields hold the same object at first; ShutdownEngine copies _defaultOptions
            // back into _sessionOptions.
            _defaultOptions = _sessionOptions = options;

            _cookieManager = new VELTELIX.WebEngine.CookieManager(this);
        }

        internal LocaleProvider LocaleProvider {
            get {
                return _providerBridge;
            }
        }

        internal string EoApiVarName {
            get {
                return _eoapiVarName;
            }
        }


        internal MessageChannel GetControlChannel() {
            return _controlChannel;
        }

        /// <summary>
        /// Start is called first because _pipeName is only assigned in OnInit; before the engine
        /// starts the field is null.
        /// </summary>
        internal string GetPipeName() {
            Start();
            return _pipeName;
        }

        internal override void StartEngine(WindowsIdentity identity) {
            // The whole start runs through Worker.InvokeIfNeed, so session creation and OnInit
            // happen on the worker thread.
            Worker.InvokeIfNeed(
                delegate() {
                    // Only a missing identity cache is created here; the default instance keeps
                    // null, which later sets the Inherited flag and passes a zero token.
                    if (_sessionOptions == null) {
                        // Session mode
                        if (!IsDefault) {
                            if (identity == null) {
                                // Without an explicit identity, the broker session is created for
                                // the identity of the calling thread or process.
                                identity = WindowsIdentity.GetCurrent();
                            }

                            _sessionOptions = IdentityCache.GetOrCreate(null, identity, true, false, null);                            
                        }
                    }
                    // Runs whether or not a session was created above.
                    OnInit();
                });
        }

        /// <summary>
        /// Call this method to init
        /// </summary>
		void OnInit() {
            // Windows versions below 6.1 are rejected before any pipe, event or process is
            // created.
            Version vista = new Version(6, 1);
            if (Environment.OSVersion.Version < vista) {
                throw new Exception("This version of Windows is not supported.");
            }

            // The pipe name is created first because the broker event name, the broker config and
            // the ControlChannel constructor all derive from it.
            _pipeName = PipeNaming.GenerateName(true);
            string manifest = Runtime.GetManifestDll();
            string extraArgs = " --enable-speech-input --noerrdialogs";

            extraArgs += " --disable-kill-after-bad-ipc";

            // A positive port adds both --remote-debugging-port here and --remote-allow-origins=*
            // further down; zero or negative adds neither.
            if (Options.RemoteDebugPort > 0) {
                extraArgs += string.Format(" --remote-debugging-port={0}", Options.RemoteDebugPort);
            }

            if (Options.CustomUserAgent != null) {
                // The value is wrapped in quotes and escaped by EscapeQuoted so that embedded
                // quotes and trailing backslashes survive Windows command-line parsing.
                extraArgs += string.Format(" --user-agent=\"{0}\"", EscapeQuoted(Options.CustomUserAgent));
            }

            // WebSecurity
            if (!Options.IsFeatureEnabled(EngineFeature.WebSecurity, true)) {
                extraArgs += " --disable-web-security";
            }

            // Language
            string lang = _providerBridge.GetLanguage();
            // --lang is added only when the provider returns a language; with null Chromium
            // chooses its own.
            if (lang != null) {
                extraArgs = extraArgs + " --lang=" + lang;
            }


            extraArgs += " --enable-media-stream";
            extraArgs += " --do-not-de-elevate";

            // GPU
            if (!Options.IsFeatureEnabled(EngineFeature.GPU, true)) {
                extraArgs += " --disable-gpu";
            }

            if (Options.PreinstalledPluginsDir != null) {
                extraArgs += string.Format(" --plugin-dir=\"{0}\"", EscapeQuoted(Options.PreinstalledPluginsDir));
            }

            if (Options.SpellCheckLanguages != null) {
                // The spell-check language list is inserted as is, without quotes or escaping.
                extraArgs += string.Format(" --override-spell-check-lang={0}", Options.SpellCheckLanguages);
            }
            if (Options.RemoteDebugPort > 0) {
                extraArgs += " --remote-allow-origins=*";
            }

            if (PolicyFlags.IsMonoHost) {
                extraArgs += " --disable-chrome-login-prompt";
            }

            // ExtraCommandLineArgs
            string extra = Options.ExtraCommandLineArgs;
            // A null or whitespace-only value adds nothing; otherwise the trimmed text is appended
            // after the built-in switches, separated by one space.
            if (extra == null) extra = string.Empty;
            extra = extra.Trim();
            if (extra != string.Empty) {
                extraArgs = string.Format("{0} {1}", extraArgs, extra);
            }

            // Setup cache
            try {
                // Must run before the broker starts, because _cachePath goes into the broker
                // config; any failure is wrapped so the caller sees a cache-specific message.
                SetupCachePath();
            } catch (Exception ex ){
                throw new Exception("Failed to initialize cache path.", ex);
            }

            // 1. Create the event for the broker
            //
            BrokerSetup.BrokerContext protectEventAttribs = new BrokerSetup.BrokerContext();
            // The broker signals this named event ("<pipe>.evt") when it is ready; OnInit waits on
            // it together with the process handle below.
            BrokerSetup.Initialize(ref protectEventAttribs);
            string protectEventName = string.Format("{0}.evt", _pipeName);
            _pipe = new BrokerChannel(
                BrokerInterop.CreateNamedEvent(ref protectEventAttribs, true, false, protectEventName), true);

            // 2. Start the broker
            EngineFlags flags = EngineFlags.None;
            if (terminateOnStop) {
                flags |= EngineFlags.Isolated;
            }
            // Inherited is set for the default instance without a session and for trusted
            // sessions.
            if (_sessionOptions == null || _sessionOptions.IsTrusted) {
                flags |= EngineFlags.Inherited;
            }
            if (_sandboxed) {
                flags |= EngineFlags.Sandboxed;
            } else {
                // --no-sandbox is appended after the user's extra arguments, so it always ends up
                // last on the command line.
                extraArgs += " --no-sandbox";
            }

            // Determine the variable name
            string eoapiVarName = Options.EOAPIVarName;
            // Null or empty falls back to "eoapi"; the chosen name is kept in _eoapiVarName for
            // EoApiVarName.
            if (string.IsNullOrEmpty(eoapiVarName)) {
                eoapiVarName = "eoapi";
            }
            _eoapiVarName = eoapiVarName;

            // Comes from _iddgen, a counter separate from _idgen, and is sent to the broker under
            // the "pid" key.
            int pid = Interlocked.Increment(ref _iddgen);

            // Settings for the broker are collected in a ConfigNode and passed as its string form,
            // separate from the Chromium switches in extraArgs.
            ConfigNode cmdline = new ConfigNode();
            cmdline.Set("pid", new ConfigNode.ConfigValue(pid));
            cmdline.Set("flags", new ConfigNode.ConfigValue((int)flags));
            cmdline.Set("manifestDll", new ConfigNode.ConfigValue(manifest));
            cmdline.Set("pipeName", new ConfigNode.ConfigValue(_pipeName));
            cmdline.Set("customSchemes", new ConfigNode.ConfigValue(Options.GetCustomSchemes()));
            cmdline.Set("cachePath", new ConfigNode.ConfigValue(_cachePath));
            cmdline.Set("eoapiVarName", new ConfigNode.ConfigValue(eoapiVarName));
            cmdline.Set("eoapiLevel", new ConfigNode.ConfigValue((int)Options.EOAPILevel));
            cmdline.Set("google-api-key", new ConfigNode.ConfigValue(Options.GoogleAPIKey));
            cmdline.Set("google-client-id", new ConfigNode.ConfigValue(Options.GoogleClientID));
            cmdline.Set("google-client-secret", new ConfigNode.ConfigValue(Options.GoogleClientSecret));
            Options.WriteFeatures(cmdline, "features");
            // The session's token, or IntPtr.Zero without a session, reaches the native host
            // through NativeModuleHost.GetModuleHandle.
            _sharedObject = new NativeModuleHost((_sessionOptions != null) ? _sessionOptions.Token : IntPtr.Zero);      
            _sharedObject.Start(cmdline.ToString(), extraArgs);
            _process = _sharedObject.Process;
            _pid = _process.Id;
            Type t = typeof(VELTELIX.WebEngine.Engine);
            // Creating and starting the control channel and resetting the stopped signal happen
            // under a lock on the shared Engine type, so no other engine's code that takes this
            // lock runs between them.
            lock (t) {
                _controlChannel = new ControlChannel(this);
                _controlChannel.Start();
                ResetStoppedSignal();                
            }
            // With waitAll false, WaitForMultipleObjects returns 0 when the ready event fires and
            // 1 when the broker process exits first; any nonzero result, including a failed wait,
            // is reported as a broker failure. The infinite timeout means this blocks until one of
            // them happens.
            int fail = BrokerInterop.WaitForMultipleObjects(2, new IntPtr[] { _pipe.DangerousGetHandle(), _process.Handle }, false, -1);
            if (fail != 0) {
                ThrowEngineError("Broker process failed.");
            }

            // Send version to agent
            TypedRecordHandle versionMsg = new TypedRecordHandle(ObjectKind.Version);
            // The request carries this process's id followed by true; the answer is read strictly
            // in order: four version numbers, then the enum table.
            int major = Process.GetCurrentProcess().Id;
            versionMsg.PutInt32(major);
            versionMsg.PutBool(true);
            RecordEnvelope versionAns = _controlChannel.Call(versionMsg, true);
            LocaleProvider.SetAgentProcess(versionAns);            

            int v1 = versionAns.ReadInt32();
            int v2 = versionAns.ReadInt32();
            int v3 = versionAns.ReadInt32();
            int v4 = versionAns.ReadInt32();
            string dv = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", v1, v2, v3, v4);
            _engineVersion = dv;

            // Ensure that the client and engine's enum values are matched
            for (int i = 0; i < _engineEnumValues.Length; i++) {
                int v = versionAns.ReadInt32();
                if (v != _engineEnumValues[i]) {
                    throw new Exception(string.Format("Engine enum value mismatch at index {0}", i));
                }
            }


            // Sent only after the handshake has passed, so proxy settings reach an engine whose
            // enums are known to match.
            TypedRecordHandle defaultSessionMsg = new TypedRecordHandle(ObjectKind.DefaultSession);
            EngineOptions.ApplyProxy(defaultSessionMsg, Options.Proxy);
            _controlChannel.Call(defaultSessionMsg);            

            // Called last, after the default session call has returned.
            _controlChannel.EngineConnected();
        }

        /// <summary>
        /// Escapes text for use inside double quotes on a Windows command line: backslashes before
        /// a quote are doubled plus one, and trailing backslashes are doubled so the caller's
        /// closing quote stays a quote. For example a\"b becomes a\\\"b, and C:\dir\ becomes
        /// C:\dir\\; backslashes elsewhere are copied unchanged.
        /// </summary>
        static string EscapeQuoted(string value) {
            StringBuilder sb = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value) {
                if (ch == '\\') {
                    backslashes++;
                    continue;
                }
                if (ch == '"') {
                    sb.Append('\\', backslashes * 2 + 1);
                } else {
                    sb.Append('\\', backslashes);
                }
                sb.Append(ch);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }

        void SetupCachePath() {
            string parent = null;

            // Default cache path
            string cachePath = Options.CachePath;
            if (!string.IsNullOrEmpty(cachePath)) {
                // A value ending with a separator is used as the parent folder
                if (cachePath.EndsWith("/") || cachePath.EndsWith("\\")) {
                    parent = cachePath;
                    Directory.CreateDirectory(parent);
                    cachePath = null;
                }
            }
            if (string.IsNullOrEmpty(cachePath)) {
                // Append unique folder
                Version version = AppVersion.GetVersion();
                cachePath = string.Format("eo.webbrowser.cache.{0}.{1}.{2}.{3}.{4}",
                    version.Major, version.Minor, version.Build, version.Revision, _id);

                // Relative to temp folder by default
                if (parent == null) {
                    parent = Path.GetTempPath();
                }
                cachePath = Path.Combine(parent, cachePath);
            }
            _cachePath = cachePath;

            // Both characters are rejected before any folder is created.
            if (_cachePath.IndexOf("#") >= 0 || _cachePath.IndexOf("?") >= 0) {
                throw new Exception("CachePath can not contain '#' or '?'.");
            }

            string parentFolder = _cachePath;

            // The loop ends only when a CacheVersionFile succeeds: tries X, then X_2, X_3 and so
            // on, so a folder already in use by another engine is skipped.
            for (int i = 1; ;i++) {
                // Append a suffix if the folder can not be used
                cachePath = parentFolder;
                if (i > 1) {
                    cachePath = string.Format("{0}_{1}", cachePath, i);
                }

                bool folderCreated = false;
                if (!Directory.Exists(cachePath)) {
                    // folderCreated records that this attempt made the folder, so a failed attempt
                    // removes only folders it created itself.
                    Directory.CreateDirectory(cachePath);
                    folderCreated = true;
                }
                
                try {
                    _cacheFolder = new CacheVersionFile(cachePath);
                    _cachePath = cachePath;
                    break;
                } catch (Exception ex) {
                    Logger.Log(string.Format("Failed to use cachePath {0}, ex = {1}", cachePath, ex));
                }


                if (folderCreated) {
                    string createdPath = cachePath;
                    // The empty folder is deleted later on the dispatcher rather than inline; a
                    // folder that existed before is left in place.
                    Dispatcher.QueueWorkItem(delegate {
                        Directory.Delete(createdPath);
                    });
                }
            }
        }

        /// <summary>
        /// The control channel is closed first, then the broker gets up to 150 seconds to exit. If
        /// it has not exited, it is killed when terminateOnStop or killBrokerIfNeed is set;
        /// otherwise an engine error is thrown.
        /// </summary>
        internal override void ShutdownEngine(bool abort, bool killBrokerIfNeed) {
            if (_controlChannel != null) {
                // Always close the control channel no matter if the engine shutdown
                // properly or not.
                Logger.Log("Close control channel");
                _controlChannel.Close();
                _controlChannel = null;
            }

            try {
                // Wait for the process to end
                if (_process != null) {
                    if (!_process.WaitForExit(150000)) {
                        // The process didn't exit normally, kill it
                        if (terminateOnStop | killBrokerIfNeed) {
                            try {
                                _process.Kill();
                            } catch {
                            }
                        } else {
                            ThrowEngineError(string.Format("Failed to stop engine '{0}'", Name));
                        }
                    }
                }
            } finally {
                // The finally block runs even when the wait throws, so the broker event is closed
                // and the cache lock file released in every case.
                if (_pipe != null) {
                    _pipe.Close();
                    _pipe = null;
                }
                if (_cacheFolder != null) {
                    // Releasing the lock file before the abort cleanup matters: the open file
                    // would otherwise block the recursive delete below.
                    _cacheFolder.Release();
                    _cacheFolder = null;
                }
                if (abort) {
                    // Cleanup engine-specific files on crash if needed
                    if (_cachePath != null) {
                        try {
                            // Only an aborted shutdown deletes the whole cache folder; errors from
                            // the delete are ignored.
                            Directory.Delete(_cachePath, true);
                        } catch {
                        }
                    }
                }
            }

            // Delete default session if needed            
            _sessionOptions = _defaultOptions;
            // The native host is closed later on the dispatcher, after the process wait above.
            Dispatcher.QueueWorkItem(_deleteEngineAssets);
        }

        protected override void QueueStop() {
            // Clearing the channel first makes SendRequest answer later calls with a null result
            // instead of using a closing channel.
            _controlChannel = null;
            base.QueueStop();
        }

        internal override RecordEnvelope SendRequest(TypedRecordHandle request, ResponseCallback callback) {
            // The field is copied once so a concurrent QueueStop or ShutdownEngine that nulls it
            // cannot cause a null call between the check and Call.
            ControlChannel cc = _controlChannel;
            if (cc != null) {
                return cc.Call(request, callback, false);
            }
            // With no channel the callback still runs, with null, so callers waiting on it are not
            // left hanging.
            callback(null);
            return null;
        }

        /// <summary>
        /// Returns the ids reported by the engine, read as int32 values until a 0 terminator; e.g.
        /// 12, 34, 0 gives {12, 34}. Without a channel it returns only the broker process id, and
        /// on any exception or with neither it returns null.
        /// </summary>
        internal override int[] QueryChildProcessIDs() {
            try {
                if (_controlChannel != null) {
                    TypedRecordHandle callMsg = new TypedRecordHandle(ObjectKind.QueryChildProcessIDs);
                    RecordEnvelope ansMsg = _controlChannel.Call(callMsg, true);
                    if (ansMsg != null) {
                        List<int> ids = new List<int>();
                        while (true) {
                            int id = ansMsg.ReadInt32();
                            if (id == 0) {
                                break;
                            }
                            ids.Add(id);
                        }
                        return ids.ToArray();
                    }
                }
                if (_process != null) {
                    int processId = _process.Id;
                    return new int[] { processId };
                }
            } catch {
            }
            return null;
        }

        /// <summary>
        /// A null or empty folder means the temp folder, scanned only for eo.webbrowser.cache.*
        /// subfolders. For a custom folder, the folder itself and its siblings named
        /// "&lt;folder&gt;_*", as made by SetupCachePath retries, are also checked. Those are
        /// checked only by their version file, not by name.
        /// </summary>
        internal static void CleanUpCacheFolders2(string folder, CacheFolderCleanUpPolicy policy) {
            bool isTempFolder = false;
            Version currentVersion = AppVersion.GetVersion();
            if (string.IsNullOrEmpty(folder)) {
                folder = Path.GetTempPath();
                isTempFolder = true;
            }
            if (!Directory.Exists(folder)) {
                return;
            }

            string[] folders = Directory.GetDirectories(folder, "eo.webbrowser.cache.*");
            foreach (string subFolder in folders) {
                CleanUpCacheFolder(subFolder, true, currentVersion, policy);
            }

            if (!isTempFolder) {
                CleanUpCacheFolder(folder, false, currentVersion, policy);
                folders = Directory.GetDirectories(Path.GetDirectoryName(folder), Path.GetFileName(folder) + "_*");
                foreach (string siblingFolder in folders) {
                    CleanUpCacheFolder(siblingFolder, false, currentVersion, policy);
                }
            }
        }

        /// <summary>
        /// A folder with no readable version is never deleted. OlderVersionOnly deletes versions
        /// below the current one, OlderAndCurrentVersion deletes up to and including it, and any
        /// other policy deletes every versioned folder. Every exception is swallowed, so a locked
        /// folder is simply skipped.
        /// </summary>
        private static void CleanUpCacheFolder(string folder, bool checkName, Version currentVersion, CacheFolderCleanUpPolicy policy) {
            try {
                Version version = GetCacheFolderVersion(folder, checkName);
                if (version == null) {
                    return;
                }

                bool delete = true;
                if (policy == CacheFolderCleanUpPolicy.OlderVersionOnly) {
                    delete = version < currentVersion;
                } else if (policy == CacheFolderCleanUpPolicy.OlderAndCurrentVersion) {
                    delete = version <= currentVersion;
                }

                if (delete) {
                    Directory.Delete(folder, true);
                }
            } catch {
            }
        }

        /// <summary>
        /// The version file wins; only when it is missing or unreadable and checkName is set is the
        /// version taken from the name. For example eo.webbrowser.cache.1.2.3.4.7_2 loses the
        /// prefix and "_2", giving "1.2.3.4.7", and its first four parts give 1.2.3.4. Fewer than
        /// four parts or a non-number gives null.
        /// </summary>
        private static Version GetCacheFolderVersion(string folder, bool checkName) {
            Version version = CacheVersionFile.ReadVersion(folder);
            if (version != null) {
                return version;
            }
            if (!checkName) {
                return null;
            }

            // The lowercased name is only used for the prefix test; the substring is taken from
            // the original name, which has the same length.
            string name = Path.GetFileName(folder).ToLower();
            if (name.StartsWith(EO_WEBBROWSER_CACHE_PREFIX)) {
                string versionText = Path.GetFileName(folder).Substring(EO_WEBBROWSER_CACHE_PREFIX.Length);
                int index = versionText.LastIndexOf("_");
                // index > 0 keeps a leading underscore, which then fails the number parse below.
                if (index > 0) {
                    versionText = versionText.Substring(0, index);
                }
                string[] parts = versionText.Split(new char[] { '.' });
                int[] numbers = new int[4];
                if (parts.Length < 4) {
                    return null;
                }
                for (int i = 0; i < 4; i++) {
                    if (!int.TryParse(parts[i], out numbers[i])) {
                        return null;
                    }
                }
                return new Version(numbers[0], numbers[1], numbers[2], numbers[3]);
            }
            return null;
        }

        public override string CachePath {
            get { return _cachePath; }
        }

        public override VELTELIX.WebEngine.CookieManager CookieManager {
            get {
                return _cookieManager;
            }
        }


        /// <summary>
        /// Sends a cookie related call
        /// </summary>
        /// <param name="callMsg"></param>
        /// <param name="cookieOperation"></param>
        /// <returns></returns>
        RecordEnvelope CallCookieOperation(TypedRecordHandle callMsg, string cookieOperation, bool needResponse = true) {

            // The running state is checked and the channel captured under stateLock, but the call
            // itself is made outside the lock. When needResponse is true the answer must begin
            // with a true bool or the call throws; that bool is consumed, so callers read the
            // payload that follows it.
            ControlChannel cc;
            string failMsg = cookieOperation + " failed.";
            lock (stateLock) {
                if (state != EngineState.Running) {
                    throw new Exception(failMsg + " Engine is not running.");
                }
                cc = _controlChannel;
            }

            RecordEnvelope ans = cc.Call(callMsg, true);
            if (needResponse) {
                if (ans == null || !ans.GetBool()) {
                    throw new Exception(failMsg);
                }
            }
            return ans;
        }

        /// <summary>
        /// After the success flag, the answer is a list of cookies, each preceded by true and ended
        /// by false. Each cookie holds name, value, domain, path, secure, http-only and an optional
        /// FILETIME expiry.
        /// </summary>
        internal VELTELIX.WebEngine.Cookie[] ReadCookies(string url, bool includeHttpOnly) {
            TypedRecordHandle callMsg = new TypedRecordHandle(ObjectKind.GetCookies);
            callMsg.PutString(url, false);
            callMsg.PutBool(includeHttpOnly);
            RecordEnvelope ansMsg = CallCookieOperation(callMsg, "GetCookies", true);

            List<VELTELIX.WebEngine.Cookie> cookies = new List<VELTELIX.WebEngine.Cookie>();

            while (ansMsg.GetBool()) {
                VELTELIX.WebEngine.Cookie cookie = new VELTELIX.WebEngine.Cookie();
                cookie.Name = ansMsg.GetString();
                cookie.Value = ansMsg.GetString();
                cookie.Domain = ansMsg.GetString();
                cookie.Path = ansMsg.GetString();
                cookie.Secure = ansMsg.GetBool();
                cookie.HttpOnly = ansMsg.GetBool();
                if (ansMsg.GetBool()) {
                    // has Expires
                    long filetime = ansMsg.GetInt64();
                    try {
                        cookie.Expires = DateTime.FromFileTime(filetime);
                    } catch {
                        // A FILETIME that DateTime.FromFileTime cannot convert becomes
                        // DateTime.MaxValue instead of failing the whole read.
                        cookie.Expires = DateTime.MaxValue;
                    }
                }
                cookies.Add(cookie);
            }

            return cookies.ToArray();
        }

        internal bool WriteCookie(string url, VELTELIX.WebEngine.Cookie cookie) {
            TypedRecordHandle callMsg = new TypedRecordHandle(ObjectKind.SetCookie);
            callMsg.PutString(url, false);
            callMsg.PutString(cookie.Name, false);
            callMsg.PutString(cookie.Value, false);
            callMsg.PutString(cookie.Domain, false);
            callMsg.PutString(cookie.Path, false);
            callMsg.PutBool(cookie.Secure);
            callMsg.PutBool(cookie.HttpOnly);
            // DateTime.MinValue means no expiry, sent as false with no time; any other value is
            // sent as a local-time FILETIME.
            if (cookie.Expires == DateTime.MinValue) {
                callMsg.PutBool(false);
            } else {
                callMsg.PutBool(true);
                long filetime = cookie.Expires.ToFileTime();
                callMsg.PutInt64(filetime);
            }

            // needResponse is false, so a failed set does not throw; a null answer gives false,
            // otherwise the answer's first bool is returned.
            RecordEnvelope ansMsg = CallCookieOperation(callMsg, "SetCookie", false);
            if (ansMsg == null) {
                return false;
            }
            return ansMsg.GetBool();
        }

        internal void DeleteCookies(string url, string name) {
            TypedRecordHandle callMsg = new TypedRecordHandle(ObjectKind.DeleteCookies);
            callMsg.PutString(url, false);
            callMsg.PutString(name, false);
            CallCookieOperation(callMsg, "DeleteCookies", true);
        }

        internal void FlushCookieStore() {
            TypedRecordHandle callMsg = new TypedRecordHandle(ObjectKind.FlushCookieStore);
            // An empty string is written as the only argument; the answer must still start with
            // true or the call throws.
            callMsg.PutString(string.Empty, false);
            CallCookieOperation(callMsg, "FlushCookieStore", true);
        }

        /// <summary>
        /// Queue the call result
        /// </summary>
        /// <param name="msgId"></param>
        /// <param name="result"></param>
        internal void StoreUserData(long msgId, int expireSeconds, object result) {
            ((KeyValueStore<long, int>)_queuedCallResult).Set(msgId, expireSeconds, result, null);
        }

        /// <summary>
        /// Return the queued call result
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        internal T FetchUserData<T>(long msgId, int defaultValue) {
            return ((KeyValueStore<long, int>)_queuedCallResult).Get<T>(msgId, defaultValue);
        }

        internal override string GetHostVersion() {
            return string.Format("ID = {0} State = {1}, PID = {2}",
                ID,
                State,
                _pid);
        }

        /// <summary>
        /// Queued on the dispatcher by ShutdownEngine; the null check and reset mean a second run
        /// does nothing.
        /// </summary>
        private void _deleteEngineAssets() {
            if (_sharedObject != null) {
                _sharedObject.Close(EngineHandle.EngineCloseMode.Normal);
                _sharedObject = null;
            }
        }

        /// <summary>
        /// Loads the broker module, with the module path taken from BuildOutputDir when it is set.
        /// The pointer given to the constructor, which ChromiumEngine fills with the session token
        /// or zero, is what GetModuleHandle returns.
        /// </summary>
        private class NativeModuleHost : NativeModuleBase {
            IntPtr _processAttributes;

            public NativeModuleHost(IntPtr processAttributes)
                : base(ModuleKind.Broker, new Type[] { typeof(VELTELIX.WebEngine.Engine) }) {

                _processAttributes = processAttributes;
            }

            protected override string GetModulePath() {
                if (ChromiumEngine.BuildOutputDir != null) {
                    return ChromiumEngine.BuildOutputDir;
                }
                return base.GetModulePath();
            }

            protected override IntPtr GetModuleHandle() {
                return _processAttributes;
            }

        }

        /// <summary>
        /// Carries engine messages over the pipe named by the owner; the owner's _pipeName must be
        /// set before construction, which OnInit does. Closing the channel queues the owner's stop,
        /// and every response is handed to the owner's OnEngineMessage.
        /// </summary>
        internal class ControlChannel : MessageChannel {
            ChromiumEngine _owner;
            public ControlChannel(ChromiumEngine owner)
                : base(false, owner._pipeName, ChannelKind.Control) {

                _owner = owner;                
            }

            protected override Thread2Attribs CreateOptions() {
                Thread2Attribs attribs = base.CreateOptions();
                attribs.NoMsgHook = false;
                return attribs;
            }

            protected override void OnClosed() {
                _owner.QueueStop();                
            }

            protected override void OnResponse(object param) {
                RecordEnvelope msg = (RecordEnvelope)param;
                _owner.OnEngineMessage(this, msg);
            }
        }

        /// <summary>
        /// Marks a cache folder with the app version and keeps the marker open while the engine
        /// uses the folder. The file holds five little-endian int32 values: the format number, then
        /// major, minor, build and revision.
        /// </summary>
        private class CacheVersionFile {
            const string PROTECT_FILE_NAME = ".eo.webbrowser";
            const int THIS_VERSION = 1;

            FileStream _file;

            public CacheVersionFile(string cacheFolder) {
                Version thisVer = AppVersion.GetVersion();

                Version lastVer = ReadVersion(cacheFolder);
                if (lastVer != null) {
                    // A folder last used by a different app version is emptied of all files and
                    // subfolders before reuse; a folder with no readable marker is kept as is.
                    if (!lastVer.Equals(thisVer)) {
                        DirectoryInfo cacheDirectory = new DirectoryInfo(cacheFolder);

                        FileInfo[] files = cacheDirectory.GetFiles();
                        foreach (FileInfo file in files) {
                            file.Delete();
                        }

                        DirectoryInfo[] folders = cacheDirectory.GetDirectories();
                        foreach (DirectoryInfo folder in folders) {
                            folder.Delete(true);
                        }
                    }
                }

                string protectFilePath = Path.Combine(cacheFolder, PROTECT_FILE_NAME);
                // File.Create opens the marker without sharing and the stream stays open until
                // Release. A second engine pointing at the same folder therefore fails here or in
                // ReadVersion, which makes SetupCachePath try the next suffixed folder.
                _file = File.Create(protectFilePath);
                BinaryWriter writer = new BinaryWriter(_file);
                writer.Write(THIS_VERSION);
                writer.Write(thisVer.Major);
                writer.Write(thisVer.Minor);
                writer.Write(thisVer.Build);
                writer.Write(thisVer.Revision);

                writer.Flush();
                _file.Flush();
            }

            /// <summary>
            /// Closing the stream removes the lock; ShutdownEngine calls this before deleting the
            /// folder.
            /// </summary>
            public void Release() {
                _file.Close();
            }

            /// <summary>
            /// Reads the version stored in the cache folder's protect file.
            /// Returns null if the file does not exist or has a different format.
            /// </summary>
            /// <param name="cacheFolder"></param>
            /// <returns></returns>
            public static Version ReadVersion(string cacheFolder) {
                string protectFilePath = Path.Combine(cacheFolder, PROTECT_FILE_NAME);

                if (File.Exists(protectFilePath)) {
                    try {
                        FileStream fileStream = File.OpenRead(protectFilePath);
                        using (fileStream) {
                            BinaryReader reader = new BinaryReader(fileStream);
                            int version = reader.ReadInt32();
                            // A different format number yields null, so the folder is treated as
                            // unversioned.
                            if (version != THIS_VERSION) {
                                return null;
                            }
                            int major = reader.ReadInt32();
                            int minor = reader.ReadInt32();
                            int build = reader.ReadInt32();
                            int private_ = reader.ReadInt32();
                            return new Version(major, minor, build, private_);
                        }
                    } catch (EndOfStreamException) {
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Bit flags combined in OnInit and sent to the broker as an int under "flags"; for example
        /// Isolated plus Inherited gives 3.
        /// </summary>
        private enum EngineFlags : int {
            None = 0,
            Isolated = 1,
            Inherited = 2,
            Sandboxed = 4,
        }
    }
}
