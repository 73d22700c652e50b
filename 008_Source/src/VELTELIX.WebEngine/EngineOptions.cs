using System;
using System.Collections.Generic;
using System.Text;
using VELTELIX.Base;
using Host.Internal;
namespace VELTELIX.WebEngine
{
    public class EngineOptions
    {
        internal Engine engine;
        string _customSchemes = "cs.eo|";
        private string _cachepath;
        private int _remotedebugport;
        private Dictionary<EngineFeature, bool> _feature_record = new Dictionary<EngineFeature, bool>();
        private string _preinstalledpluginsdir;
        private ProxyInfo _proxyoptions;
        private WebViewOptions _defaultwebviewoptions;
        private string _uilanguage;
        private string _googleapikey;
        private string _googleclientid;
        private string _googleclientsecret;
        private string _extracommandlineargs;
        private string _spellcheckerlangs;
        private string _customUserAgent;

        private string _eoapivarname;
        private EOAPILevel _eoapilevel;

        /// <summary>
        /// Gets the default instance of the EngineOptions.
        /// </summary>
        public static EngineOptions Default
        {
            get { return _defaultInstance; }
        }

        /// <summary>
        /// Configures the engine.
        /// </summary>
        public EngineOptions()
        {
        }

        /// <summary>
        /// Gets or sets the folder where the cached web data is stored.
        /// </summary>
        public string CachePath
        {
            get { return _cachepath; }
            set { _cachepath = value; }
        }

        /// <summary>
        /// Gets or sets the remote debug port for this engine instance.
        /// </summary>
        public int RemoteDebugPort
        {
            get { return _remotedebugport; }
            set { _remotedebugport = value; }
        }

        /// <summary>
        /// Please uses SetFeatureState instead.
        /// </summary>
        [Obsolete("Please uses SetFeatureState instead.")]
        public bool RemoteDebugAnyAddress
        {
            get { return this.IsFeatureEnabled(EngineFeature.RemoteDebugAnyAddress, false); }
            set
            {
                if (value)
                    this.SetFeatureState(EngineFeature.RemoteDebugAnyAddress, EngineFeatureState.Enabled);
                else
                    this.SetFeatureState(EngineFeature.RemoteDebugAnyAddress, EngineFeatureState.Default);
            }
        }

        /// <summary>
        /// Please uses SetFeatureState instead.
        /// </summary>
        [Obsolete("Please uses SetFeatureState instead.")]
        public bool DisableGPU
        {
            get { return !this.IsFeatureEnabled(EngineFeature.GPU, true); }
            set
            {
                if (value)
                    this.SetFeatureState(EngineFeature.GPU, EngineFeatureState.Disabled);
                else
                    this.SetFeatureState(EngineFeature.GPU, EngineFeatureState.Default);
            }
        }

        /// <summary>
        /// Gets or sets the folder where the preinstalled CRX plugins are located. In EO.Pdf and EO.Word, please don't change the default value.
        /// </summary>
        public string PreinstalledPluginsDir
        {
            get { return _preinstalledpluginsdir; }
            set { _preinstalledpluginsdir = value; }
        }


        /// <summary>
        /// Please uses SetFeatureState instead.
        /// </summary>
        [Obsolete("Please uses SetFeatureState instead.")]
        public bool DisableBuiltInPlugIns
        {
            get { return !this.IsFeatureEnabled(EngineFeature.BuiltInPlugIns, true); }
            set
            {
                if (value)
                    this.SetFeatureState(EngineFeature.BuiltInPlugIns, EngineFeatureState.Disabled);
                else
                    this.SetFeatureState(EngineFeature.BuiltInPlugIns, EngineFeatureState.Default);
            }
        }

        /// <summary>
        /// Sets the proxy server.
        /// </summary>
        public ProxyInfo Proxy
        {
            get { return _proxyoptions; }
            set { this.SetProxyEx(value, null); }
        }

        void SetProxyEx(ProxyInfo value, System.Action<RecordEnvelope> callback)
        {
            _proxyoptions = value;
            if (engine == null)
            {
                if (callback != null) callback(null);
            }
            else
            {
                engine.SendRequest(ObjectKind.SetOption, (m) =>
                {
                    m.WriteInt((int)MutableField.PXY);
                    ApplyProxy(m, value);
                }, callback);
            }
        }

        /// <summary>
        /// Gets or sets the language code for the built-in context menu (E.g. "en-US").
        /// <para>Default: null, uses the engine's UI language.</para>
        /// </summary>
        public string UILanguage
        {
            get { return _uilanguage; }
            set { _uilanguage = value; }
        }

        /// <summary>
        /// Gets or sets the Google API key required to use Google-based features (E.g. "https://maps.google.com". 
        /// <para>Default: null, uses the default key defined on the ecosystem.</para>
        /// </summary>
        public string GoogleAPIKey
        {
            get { return _googleapikey; }
            set { _googleapikey = value; }
        }

        /// <summary>
        /// For web apps that use more advanced Google services the relevant Google client id can be provided here.
        /// <para>Default: null.</para>
        /// </summary>
        public string GoogleClientID
        {
            get { return _googleclientid; }
            set { _googleclientid = value; }
        }

        /// <summary>
        /// For web apps that use more advanced Google services the relevant Google client secret can be provided here.
        /// <para>Default: null.</para>
        /// </summary>
        public string GoogleClientSecret
        {
            get { return _googleclientsecret; }
            set { _googleclientsecret = value; }
        }

        /// <summary>
        /// Gets or sets a string containing extra command line arguments that will be added when EO.WebEngine initializes the Chromium process. EO.WebEngine uses a custom command line options that can be used here. You can search for "switches::kM" in content_switches.cc and "kM" in switches.cc in the Chromium source code for those options.
        /// </summary>
        public string ExtraCommandLineArgs
        {
            get { return _extracommandlineargs; }
            set { _extracommandlineargs = value; }
        }

        /// <summary>
        /// Gets or sets the languages spell-checked by the spell checker, separated by semicolons (E.g. "en-US;en-GB;de-DE").
        /// <para>Default: null, uses the recommended spell check language set.</para>
        /// </summary>
        public string SpellCheckLanguages
        {
            get { return _spellcheckerlangs; }
            set { _spellcheckerlangs = value; }
        }

        /// <summary>
        /// Please uses SetFeatureState instead.
        /// </summary>
        [Obsolete("Please uses SetFeatureState instead.")]
        public bool DisableSpellChecker
        {
            get { return !this.IsFeatureEnabled(EngineFeature.SpellChecker, true); }
            set
            {
                if (value)
                    this.SetFeatureState(EngineFeature.SpellChecker, EngineFeatureState.Disabled);
                else
                    this.SetFeatureState(EngineFeature.SpellChecker, EngineFeatureState.Default);
            }
        }

        /// <summary>
        /// Please uses SetFeatureState instead.
        /// </summary>
        [Obsolete("Please uses SetFeatureState instead.")]
        public bool BypassUserGestureCheck
        {
            get { return !this.IsFeatureEnabled(EngineFeature.UserGestureCheck, true); }
            set
            {
                if (value)
                    this.SetFeatureState(EngineFeature.UserGestureCheck, EngineFeatureState.Disabled);
                else
                    this.SetFeatureState(EngineFeature.UserGestureCheck, EngineFeatureState.Default);
            }
        }

        /// <summary>
        /// Gets or sets the custom user agent.
        /// <para>Default: null.</para>
        /// </summary>
        public string CustomUserAgent
        {
            get { return _customUserAgent; }
            set { _customUserAgent = value; }
        }

        /// <summary>
        /// Registers one or more custom schemes.
        /// </summary>
        /// <param name="schemes"></param>
        public void RegisterCustomSchemes(params string[] schemes)
        {
            for (int i = 0; i < schemes.Length; i++)
            {
                string s = schemes[i].Trim();
                if (i == 0 && !_customSchemes.EndsWith("|")) _customSchemes += '|';
                _customSchemes +=s;
                if (i < schemes.Length - 1) _customSchemes += '|';
            }

            //According to ecosystem docs, maximum length of scheme name is 200.
            if (_customSchemes.Length > 200) 
                throw new Exception("Too many custom schemes.");
        }

        internal string GetCustomSchemes()
        {
            return _customSchemes;
        }

        /// <summary>
        /// Sets the default options for creating WebView instances.
        /// </summary>
        /// <param name="options"></param>
        public void SetDefaultWebViewOptions(WebViewOptions options)
        {
            _defaultwebviewoptions = options != null ? options.Clone() : null;
        }

        internal WebViewOptions GetDefaultWebViewOptions()
        {
            return _defaultwebviewoptions != null ? _defaultwebviewoptions.Clone() : null;
        }

        /// <summary>
        /// Please uses SetFeatureState instead.
        /// </summary>
        [Obsolete("Please uses SetFeatureState instead.")]
        public void AllowProprietaryMediaFormats()
        {
            this.SetFeatureState(EngineFeature.ProprietaryMediaFormats, EngineFeatureState.Enabled);
        }

        /// <summary>
        /// Gets or sets the "EOAPI" variable name in renderer process. It can't be null or empty with the default value 'eoapi'. It can't start with numbers, and can only contains letters, numbers and '_'.
        /// </summary>
        public string EOAPIVarName
        {
            get { return string.IsNullOrEmpty(_eoapivarname) ? "eoapi" : _eoapivarname; }
            set
            {
                if (!IsValidEOAPIVarName(value))
                    throw new Exception("Invalid EOAPIVarName '" + value + "'.");
                _eoapivarname = value;
            }
        }

        static bool IsValidEOAPIVarName(string varname)
        {
            if (string.IsNullOrEmpty(varname)) return true;
            char c0 = varname[0];
            if (!char.IsLetter(c0) && c0 != '_') return false;
            for (int i = 1; i < varname.Length; i++)
            {
                char ci = varname[i];
                if (!char.IsLetter(ci) && !char.IsDigit(ci) && ci != '_')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Randomize EOAPIVarName. Returns null if randomize failed, otherwise returns a string after replacing the EOAPIVarName.
        /// </summary>
        /// <returns></returns>
        public string RandomizeEOAPIVarName()
        {
            //NOTE: eoapi must have enough variety to avoid conflict.
            Random random = new Random();
            StringBuilder sb = new StringBuilder();
            sb.Append("_");
            while (sb.Length < 10)
            {
                char c;
                int n = random.Next(62);
                if (n < 26) c = (char)('a'+n);
                else if (n < 52) c = (char)('A' + (n-26));
                else c = (char)('0' + (n - 52));
                if (char.IsLetterOrDigit(c))
                    sb.Append(c);
            }
            this.EOAPIVarName = sb.ToString();
            return EOAPIVarName;
        }

        /// <summary>
        /// Gets or sets the EOAPI level.
        /// </summary>
        public EOAPILevel EOAPILevel
        {
            get { return _eoapilevel; }
            set { _eoapilevel = value; }
        }

        /// <summary>
        /// Set the feature state (enabled, disabled, default).
        /// </summary>
        /// <param name="feature">PLease refer to EO.WebEngine.EngineFeature for predefined values.</param>
        /// <param name="state">The state</param>
        public void SetFeatureState(EngineFeature feature,EngineFeatureState state)
        {
            switch (state)
            {
                case EngineFeatureState.Enabled:
                    _feature_record[feature] = true;
                    break;
                case EngineFeatureState.Disabled:
                    _feature_record[feature] = false;
                    break;
                default:
                    if(_feature_record.ContainsKey(feature))
                        _feature_record.Remove(feature);
                    break;
            }
        }

        /// <summary>
        /// Set the feature state with convenient bool.
        /// </summary>
        /// <param name="feature">PLease refer to EO.WebEngine.EngineFeature for predefined values.</param>
        /// <param name="enabled">Enabled or disabled.</param>
        public void SetFeatureState(EngineFeature feature, bool enabled)
        {
            this.SetFeatureState(feature,enabled ? EngineFeatureState.Enabled:EngineFeatureState.Disabled);
        }

        internal bool IsFeatureEnabled(EngineFeature feature,bool defaultValue)
        {
            bool r = false;
            if (_feature_record.TryGetValue(feature, out r))
                return r;
            return defaultValue;
        }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        /// <returns></returns>
        public EngineOptions Clone()
        {
            EngineOptions opt = new EngineOptions();
            if (_defaultwebviewoptions != null)
                opt._defaultwebviewoptions = _defaultwebviewoptions.Clone();
            opt.CachePath = this.CachePath;
            opt.RemoteDebugPort = this.RemoteDebugPort;
            opt._feature_record = new Dictionary<EngineFeature, bool>();
            foreach (KeyValuePair<EngineFeature, bool> pair in _feature_record)
            {
                opt._feature_record[pair.Key] = pair.Value;
            }
            opt.PreinstalledPluginsDir = this.PreinstalledPluginsDir;
            if (this.Proxy != null) opt.Proxy = this.Proxy.Clone();
            opt.UILanguage = this.UILanguage;
            opt.GoogleAPIKey = this.GoogleAPIKey;
            opt.GoogleClientID = this.GoogleClientID;
            opt.GoogleClientSecret = this.GoogleClientSecret;
            opt.ExtraCommandLineArgs = this.ExtraCommandLineArgs;
            opt._customSchemes = _customSchemes;
            opt.SpellCheckLanguages = this.SpellCheckLanguages;
            opt.CustomUserAgent = this.CustomUserAgent;
            opt.EOAPIVarName = this.EOAPIVarName;
            opt.EOAPILevel = this.EOAPILevel;
            return opt;        
        }

        internal static void ApplyProxy(TypedRecordHandle c, ProxyInfo options)
        {
            if (options != null)
            {
                c.WriteBool(true);
                if (options.UseDirect)
                {
                    c.WriteBool(true);
                    return;
                }
                c.WriteBool(false);
                string type = options.Type.ToString().ToLower();
                string proxy_uri = string.Format("{0}://{1}:{2}", type, options.HostName, options.Port);
                c.WriteString(proxy_uri, false);
                string proxy_overrides = options.Bypass;
                if (!string.IsNullOrEmpty(proxy_overrides))
                {
                    foreach (var item in proxy_overrides.Split(' ', ',', ';'))
                    {
                        string s = item.Trim();
                        if (!string.IsNullOrEmpty(s))
                        {
                            c.WriteBool(true);
                            c.WriteString(s, false);
                        }
                    }
                }
                c.WriteBool(false);
                return;
            }
            c.WriteBool(false);
        }

        internal void WriteFeatures(ConfigNode element, string nameOfList)
        {
            List<ConfigNode.ConfigValue> list = new List<ConfigNode.ConfigValue>();
            foreach (KeyValuePair<EngineFeature, bool> pair in _feature_record)
            {
                ConfigNode item = new ConfigNode();
                item.SetAttribute("feature", new ConfigNode.ConfigValue((int)pair.Key));
                item.SetAttribute("enabled", new ConfigNode.ConfigValue(pair.Value ? 1 : 0));
                list.Add(new ConfigNode.ConfigValue(item));
            }
            element.SetAttribute("features", list.ToArray());
        }

        static EngineOptions _defaultInstance = new EngineOptions();

        enum MutableField
        {
            PXY
        }

    }
}
