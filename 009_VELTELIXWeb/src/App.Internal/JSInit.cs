/*
 * Builds and serves the client-side script modules for the web controls. At registration, each
 * entry of the module table gets a virtual URL, and each entry that has an alias also gets a
 * ModuleEntry. That entry's script comes from ProcessScript, which rewrites marker bytes in the
 * packaged resource into names from shared local and global symbol maps. Per page, a ScriptLibrary
 * instance collects packages through TryRegister, and RenderModules emits namespace setup code,
 * script tags and a hidden module list. Optionally, CompileAll writes every module as a file into
 * a script directory, tracked by an index file that is rebuilt when the assembly version changes.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Resources;
using System.Collections;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;

namespace App.Internal
{
	/// <summary>
	/// Script libaries.
	/// </summary>
	internal class ScriptLibrary
	{
		/// <summary>
		/// Handler registered with VirtualUrlRegistry under the "script" kind, so requests for a
		/// module URL end in OutputScriptModule with the module name as data.
		/// </summary>
		private class ScriptHandler : CachedResource
		{
			public ScriptHandler() : base("script")
			{
			}

			public override bool IsEnabled()
			{
				return true;
			}

			/// <summary>
			/// The data object is the module name that RegisterModules registered through
			/// GetOrAddEntry.
			/// </summary>
			protected override void WriteContent(StyleRequest request, HttpResponse response, object data)
			{
				ScriptLibrary.OutputScriptModule(request.Request, response, data);
			}
		}

		/// <summary>
		/// One row of the module table: display name, GUID and alias. A null alias marks the frame
		/// and blank pages, which get no script package.
		/// </summary>
		private class ModuleInfo
		{
			private string m_name;
			private string m_guid;
			private string m_alias;

			public ModuleInfo(string name, string guid, string alias)
			{
				m_name = name;
				// Stored upper-cased so lookups in m_IDsByGuid and m_aliasesByGuid, which also
				// upper-case their keys, match whatever casing the caller passes.
				m_guid = guid.ToUpper();
				m_alias = alias;
			}

			public string Name
			{
				get { return m_name; }
			}

			public string Guid
			{
				get { return m_guid; }
			}

			public string Alias
			{
				get { return m_alias; }
			}
		}

		/// <summary>
		/// Maps symbol names from script resources to generated names drawn from a NameSequence
		/// with a fixed prefix. It is shared across all modules, so every module's symbols must be
		/// added before any script that refers to them is processed.
		/// </summary>
		private class SymbolMap
		{
			private Hashtable m_names;
			private NameSequence m_sequence;

			public SymbolMap(string prefix)
			{
				m_names = new Hashtable();
				m_sequence = new NameSequence(prefix);
			}

			/// <summary>
			/// Each name in the secondary table gets the next generated name. Adding a name again
			/// overwrites it with a newer name, so references resolved earlier would disagree with
			/// later ones.
			/// </summary>
			public void AddSymbols(StringTablePair tables)
			{
				lock (typeof(ScriptLibrary))
				{
					StringTable names = tables.Secondary;
					int count = names.Count;
					for (int i = 0; i < count; i++)
					{
						string name = names[i];
						string newName = m_sequence.Next;
						m_names[name] = newName;
					}
				}
			}

			/// <summary>
			/// Throws instead of returning null, so a script that refers to a symbol no module
			/// declared fails at build time rather than emitting an empty name.
			/// </summary>
			public string this[string oldName]
			{
				get
				{
					lock (typeof(ScriptLibrary))
					{
						string newName = (string)m_names[oldName];
						if (newName == null)
							throw new Exception(string.Format("Symbol {0} not found.", oldName));
						return newName;
					}
				}
			}
		}

		/// <summary>
		/// Cached state for one script package. It holds the processed script text and the HTML
		/// that includes it, either inline for debug packages or as a script tag pointing at a
		/// virtual URL.
		/// </summary>
		private class ModuleEntry
		{
			private ScriptPackage m_module;
			private string m_url;
			private string m_script;
			private string m_resourceName;
			private string m_html;

			/// <summary>
			/// Registering symbols in the constructor lets RegisterModules create every entry, and
			/// so fill both maps, before any BuildScript call resolves names.
			/// </summary>
			public ModuleEntry(ScriptPackage module)
			{
				m_module = module;
				localFuncTable.AddSymbols(module.First);
				globalFuncTable.AddSymbols(module.Second);
			}

			public ScriptPackage Module
			{
				get { return m_module; }
			}

			/// <summary>
			/// A comment banner with the current year and the assembly version, placed in front of
			/// module text when it is served or written to a file.
			/// </summary>
			public static string LibraryHeader
			{
				get
				{
					return string.Format("//**********************************************************************************************************\r\n// VELTELIX.Web Script Library. Copyright (C) 2006-{0} Example Vendor, Inc. All rights reserved.\r\n// Visit Us on the Web: http://www.vendor.example\r\n// Version: " + typeof(VELTELIX.Web.WebControl).Assembly.GetName().Version.ToString() + "\r\n//**********************************************************************************************************\r\n", DateTime.Now.Year);
				}
			}

			/// <summary>
			/// Double-checked under the type lock so that concurrent callers build once. Only the
			/// debug branch sets m_html here; otherwise the resource name is stored and the HTML is
			/// made lazily in EnsureUrl. A non-debug entry therefore passes the first check again
			/// on a later call and rebuilds its script.
			/// </summary>
			public void BuildScript()
			{
				if (m_html != null)
					return;

				lock (typeof(ScriptLibrary))
				{
					if (m_html != null)
						return;

					// Appends a call on the client object, using the possibly overridden name of
					// _fx_Loaded with the package Version, so the loaded script reports itself
					// when it runs.
					string loaded = string.Format("{0}.{1}(\"{2}\");", ClientObjectName, GetOverriddenName("_fx_Loaded"), m_module.Version);
					m_script = ProcessScript(m_module) + loaded;
					if (m_module.IsDebug)
					{
						// Debug packages are inlined in a CDATA-wrapped script block and get no
						// URL, so ModuleUrl stays null for them.
						m_html = string.Format("{0}{1}{2}", HTML_JS_BEG, m_script, HTML_JS_END);
						return;
					}
					m_resourceName = m_module.ResourceName;
				}
			}

			/// <summary>
			/// Resolving the URL is deferred, so the "script" entry registered in
			/// VirtualUrlRegistry is used, including any physical path set later by SetEntryPath.
			/// </summary>
			private void EnsureUrl()
			{
				if (m_url == null && m_resourceName != null)
				{
					m_url = VirtualUrlRegistry.GetUrl("script", m_resourceName);
					m_html = string.Format(SCRIPT_SRC_FORMAT, m_url);
				}
			}

			public string ModuleUrl
			{
				get
				{
					EnsureUrl();
					return m_url;
				}
			}

			public string ModuleScript
			{
				get { return m_script; }
			}

			public string ModuleHtml
			{
				get
				{
					EnsureUrl();
					return m_html;
				}
			}
		}

		/// <summary>
		/// Writes module files into the script directory and keeps an index file listing their
		/// GUIDs. The index holds the format version, the packed assembly version, 16-byte GUIDs,
		/// and then an all-zero GUID as terminator. When the index matches, nothing is rewritten
		/// and only the URLs are registered.
		/// </summary>
		private class ScriptCacheWriter : IDisposable
		{
			private FileStream m_file;
			private string m_dir;
			private string m_scriptDirPhysical;
			private bool m_upToDate;
			private BinaryWriter m_writer;
			private bool m_committed;
			private const int DESIGN_VERSION = 1;
			private Hashtable m_realNames = new Hashtable();

			public ScriptCacheWriter(string scriptDir)
			{
				m_dir = scriptDir;
				// MapPath needs a current HTTP context, which is why ResolveScriptDirectory only
				// compiles when one is present.
				m_scriptDirPhysical = HttpContext.Current.Server.MapPath(scriptDir);
				if (!Directory.Exists(m_scriptDirPhysical))
					throw new Exception(string.Format("Script directory '{0}' does not exist. Please create the directory first.", m_scriptDirPhysical));
			
				string indexFile = Path.Combine(m_scriptDirPhysical, "eo.jsfiles");
				// True means the index already existed and is open for reading. False means a new
				// write-only index was created, so it must be filled below.
				m_upToDate = ScriptLibrary.OpenOrCreateFileExclusively(indexFile, true, out m_file);

				//Version checking
				Version version = typeof(VELTELIX.Web.Control).Assembly.GetName().Version;
				int appVersion = (version.Major<<24)+(version.Minor<<16)+(version.Build<<8)+version.Revision;
				if (m_upToDate)
				{
					try
					{
						BinaryReader reader = new BinaryReader(m_file);
						int fileVersion = reader.ReadInt32();
						if (fileVersion!=DESIGN_VERSION)
							m_upToDate = false;
						else
						{
							int appVersion2 = reader.ReadInt32();
							// On an assembly version mismatch, the module files the old index
							// lists are deleted one by one until the terminator, ignoring single
							// delete failures, before the set is rebuilt.
							if (appVersion2!=appVersion)
							{
								while(true)
								{
									Guid guid = new Guid(reader.ReadBytes(16));
									if (guid==Guid.Empty)
										break;
									try
									{
										string fileName = GetPhysicalFileName(guid);
										File.Delete(fileName);
									}
									catch{}
								}
								m_upToDate = false;
							}
						}
					}
					catch
					{
						// Any read failure, such as an empty index truncated by an earlier
						// uncommitted run, counts as out of date and triggers a rebuild.
						m_upToDate = false;
					}
					if (!m_upToDate)
					{
						try
						{
							m_file.Close();
							// The index was opened read-only, so it is reopened read-write and
							// exclusive, then truncated so the new header starts at offset zero.
							m_file = new FileStream(indexFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
						}
						catch
						{
							throw new Exception(string.Format("Unable to create or update script file in folder '{0}', please make sure the folder is writable to your application or the correct script files already exist.", m_scriptDirPhysical));
						}

						m_file.Seek(0, SeekOrigin.Begin);
						m_file.SetLength(0);
					}
				}

				if (!m_upToDate)
				{
					m_writer = new BinaryWriter(m_file);
					m_writer.Write(DESIGN_VERSION);
					m_writer.Write(appVersion);
				}
			}

			/// <summary>
			/// The module file is written only when the index is being rebuilt. The GUID-to-URL
			/// mapping is registered in every case, so files from an up-to-date index are still
			/// served from the directory.
			/// </summary>
			public void WriteModule(string name, string id)
			{
				//Write real file
				Guid guid = new Guid(id);
				string realFileName = GetPhysicalFileName(guid);
				if (m_writer!=null)
				{
					StreamWriter writer = new StreamWriter(realFileName);
					try
					{
						// The content is the same text the handler would serve: HTML for frame and
						// blank, otherwise the banner plus the processed script.
						writer.Write(ScriptLibrary.GetFixedHtml(name));
					}
					finally
					{
						writer.Dispose();
					}

					//Write id
					m_writer.Write(guid.ToByteArray());
				}

				//Create file name
				realFileName = Path.GetFileName(realFileName);
				// Keyed by the GUID with just the file name. Finish hands this table back to
				// CompileAll as m_templates.
				m_realNames[guid] = realFileName;

				//Real URL
				string actualUrl = PathHelper.ResolveControlUrl(null, m_dir, realFileName);

				//Register this file for loading
				VirtualUrlRegistry.SetEntryPath(guid, actualUrl);
			}

			/// <summary>
			/// Writes the empty-GUID terminator and marks the index committed, so Dispose keeps it.
			/// </summary>
			public Hashtable Finish()
			{
				if (m_writer!=null)
				{
					m_writer.Write(Guid.Empty.ToByteArray());
				}

				m_committed = true;
				return m_realNames;
			}

			/// <summary>
			/// Without a Finish call, the index is truncated to zero length, so the next start
			/// fails to read it and rebuilds everything rather than trusting a partial list.
			/// </summary>
			public void Dispose()
			{
				if (m_writer!=null)
					m_writer.Flush();

				if (m_file!=null)
				{
					if (!m_committed)
						m_file.SetLength(0);
					m_file.Close();
				}
			}

			/// <summary>
			/// These two GUIDs are the frame and blank entries of MODULE_DEFS, which are stored as
			/// .html; every other module becomes a .js file named after its GUID.
			/// </summary>
			private string GetPhysicalFileName(Guid guid)
			{
				bool isHtml = guid == new Guid("961015B6-2ACC-4B30-9919-D0D6138E6892") ||
					guid == new Guid("B07569DF-AAB1-4833-B62F-F5D642A057B3");

				string fileName = string.Format("eo.{0}.{1}", guid, isHtml ? "html" : "js");
				return
					Path.Combine(m_scriptDirPhysical, fileName);
			}
		}

		private const string HTML_JS_BEG = "\r\n<script type=\"text/javascript\">\r\n//<![CDATA[\r\n";
		private const string HTML_JS_END = "\r\n//]]>\r\n</script>";
		private const string SCRIPT_SRC_FORMAT = "\r\n<script type=\"text/javascript\" src=\"{0}\"></script>";

		/// <summary>
		/// Set as a side effect of GetProductCode while ScriptNamespace is initialized.
		/// </summary>
		internal static int MAJOR_VERSION;
		internal static int MINOR_VERSION;

		private const string TEMP_FRAME_NAME = "frame";
		private const string TEMP_BLANK_NAME = "blank";
		private const string TEMP_EMPTY_NAME = "eo_script_modules";

		/// <summary>
		/// Set only after CompileAll succeeds. While it is null, handler URLs are used instead of
		/// files.
		/// </summary>
		private static string m_scriptDir;
		/// <summary>
		/// Volatile so ResolveScriptDirectory can check it without the lock before taking it.
		/// </summary>
		private static volatile string m_pendingScriptDir;

		/// <summary>
		/// How many entries of usings have already been rendered; RenderModules does nothing until
		/// TryRegister adds more.
		/// </summary>
		private int m_renderedCount;
		private string m_eoJSInitScript;
		private string m_eoJSResourceScript;
		/// <summary>
		/// Pipe-separated "version:url" pairs returned by ModuleList.
		/// </summary>
		private string m_usingString;

		/// <summary>
		/// Modules registered on this page.
		/// </summary>
		private ArrayList usings = new ArrayList();

		/// <summary>
		/// Gets the script namespace.
		/// </summary>
		internal static readonly string ScriptNamespace = GetProductCode();

		/// <summary>
		/// Gets the local func symbol table.
		/// </summary>
		private static SymbolMap localFuncTable = new SymbolMap(ScriptNamespace + ".f.");

		/// <summary>
		/// Gets the global func symbol table.
		/// </summary>
		private static SymbolMap globalFuncTable = new SymbolMap(ScriptNamespace + ".g.");

		/// <summary>
		/// Module dictionary.
		/// </summary>
		private static Hashtable m_cachedModules = new Hashtable();

		/// <summary>
		/// Consulted by GetOverriddenName; a missing key means the name is used unchanged.
		/// </summary>
		internal static Hashtable m_overriddenNames = new Hashtable();

		/// <summary>
		/// Functions that have been declared.
		/// </summary>
		private static Hashtable m_declaredSymbols = new Hashtable();

		private static byte[] function = new ASCIIEncoding().GetBytes("function");
		private static byte[] symbolPrototype = new ASCIIEncoding().GetBytes("prototype");

		/// <summary>
		/// Table of every known module. RegisterModules gives each a virtual URL, and CompileAll
		/// writes each to disk when a script directory is set.
		/// </summary>
		private static ModuleInfo[] MODULE_DEFS = new ModuleInfo[]
		{
			 new ModuleInfo("Loader", "9C143CEA-04A1-4C2B-8CD4-B4B9021C4F75", "ldr")
			,new ModuleInfo("Init", "32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6", "i")
			,new ModuleInfo("StdUtils", "07112A06-6CEB-4A35-B9DE-2B5621D4AC71", "u")
			,new ModuleInfo("Format", "FCB78576-04BD-4176-99E0-0719180291E0", "fmt")
			,new ModuleInfo("DragDrop", "46E80DAE-E41E-4ABE-B4C8-10D3936A5D97", "dd")
			,new ModuleInfo("EffectsIntf", "01CB1D59-08A2-48BA-8662-5BE9B0052CA8", "ei")
			,new ModuleInfo("Effects", "FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E", "e")
			,new ModuleInfo("Popup", "F6CD03FB-1FCF-4498-8B45-8D9691B13212", "pop")
			,new ModuleInfo("Dialog", "EEDAF886-DA85-4135-9A5F-A76A3C02E6EA", "dg")
			,new ModuleInfo("EditableLabel", "EF99E94C-559D-4B5C-ADF1-968FDD61E5BB", "el")
			,new ModuleInfo("MaskEdit", "4AD5CEBA-0FCB-4F63-BE9F-27A5F1AA9D65", "me")
			,new ModuleInfo("Navigator", "A06CE3E0-549A-4199-8A4B-74E053E1A20A", "nv")
			,new ModuleInfo("Menu", "5BD0BA49-6A13-485E-99D4-AD9A50836E3A", "m")
			,new ModuleInfo("CrossFrame", "8D3179D3-ED55-4CC2-A25B-152E0059BE6E", "cf")
			,new ModuleInfo("Scroll", "810919E7-A36D-4388-8090-12ED8A627831", "sr")
			,new ModuleInfo("SlideMenu", "706366A4-7638-4082-A0B3-9F086816CE31", "sm")
			,new ModuleInfo("TabStrip", "E9C18C30-A1BA-40F9-A4DA-B51AF7E7B61D", "ts")
			,new ModuleInfo("TreeView", "63EDE0CF-A549-403B-89C1-24F48CDA546A", "tv")
			,new ModuleInfo("Callback", "BE4FC493-3396-4151-BB41-B6BB20E37BCF", "c")
			,new ModuleInfo("MultiPage", "C512F7A3-5856-4B4A-AF65-B8D642BAB5E9", "mp")
			,new ModuleInfo("Calendar", "A2A2F939-8ABC-4B8F-A8E3-94C5FC3D2DA8", "cd")
			,new ModuleInfo("Grid", "32C4FB66-3CB8-412B-9AF8-290BCD5D3807", "gd")
			,new ModuleInfo("ComboBox", "CD7F9078-1AAD-471F-9A56-F7BE109CE206", "cb")
			,new ModuleInfo("ProgressBar", "5ED82841-4703-47FC-8FE7-03A321780CDA", "pb")
			,new ModuleInfo("Uploader", "FF7E7371-EA62-4D1E-B326-4030B887EE4D", "up")
			,new ModuleInfo("Splitter", "E6ADE632-4833-48B8-99E1-26AE75328072", "sp")
			,new ModuleInfo("XHTML", "2F3A4F4D-8C6F-4FB3-8162-48CF202E59D1", "xh")
			,new ModuleInfo("HTMLParser", "47519DC0-86F0-4328-ACCB-CFF0498A08D1", "hp")
			,new ModuleInfo("SpellCheck", "04B6D6AB-4703-4C64-A762-1A9D09B7077E", "sc")
			,new ModuleInfo("Editor", "1DA87E1E-F3F2-4AB2-B1DB-25FD3A8B2CA5", "ed")
			,new ModuleInfo("ColorPicker", "30D97F86-7E85-4A11-B2DF-99519A6E8F88", "cp")
			,new ModuleInfo("ToolBar", "4289668E-038C-4339-84B4-948C8EC5AD4D", "tb")
			,new ModuleInfo("FExplorer", "55479745-BE33-4ABB-B04F-E091F91BC98C", "fe")
			,new ModuleInfo("CCForm", "0914E59D-596C-4942-B067-4D5C09A6A4B3", "cc")
			,new ModuleInfo("Floater", "2B4219A6-8CCF-4CE0-85DF-D11AADFB6DBF", "fl")
			,new ModuleInfo("ImageZoom", "3AB22B1D-6951-4888-A455-14A70FBB10AE", "iz")
			,new ModuleInfo("Poll", "5AFB8C8E-D8BF-46AD-8AFB-DD63D2C9AE2E", "p")
			,new ModuleInfo("Poll_Loader", "E1AB4E02-56E4-4B52-AD8D-2327E47B5CD0", "pl")
			,new ModuleInfo("Survey_Loader", "44ED1998-9DC7-46BB-87B2-A1DE202AF80E", "sl")
			,new ModuleInfo("Survey", "2A3094E8-3D72-46F0-AD66-03004032BC20", "sv")
			,new ModuleInfo("SurveyEditor", "65F89916-5ADA-441B-BE9B-DB24417B4373", "sve")
			,new ModuleInfo("Downloader", "3B69150F-DFEA-4D6B-B5D7-48BC2D8C4AEB", "dl")
			,new ModuleInfo("Slide", "7F98365E-9DCE-4D65-A659-0DCA7D1DE208", "sd")
			,new ModuleInfo("Baloon", "3B850A9F-6DDB-4494-A85F-4E40008361DB", "bl")
			,new ModuleInfo("Flyout", "0E65DC20-9DF5-443B-BD51-A9D341852B82", "fo")
			,new ModuleInfo("ListBox", "6BD178B6-ED62-4836-9564-1342A738C5D9", "lb")
			,new ModuleInfo("Captcha", "8F266AD9-A867-49ED-8F1C-14434181994B", "cpc")
			,new ModuleInfo("ToolTip", "A867BC87-E2E4-4611-ABE8-24CC538267ED", "tp")
			,new ModuleInfo("Rating", "09925713-AE3A-404A-A35A-3EBF991BDF84", "rt")
			,new ModuleInfo("Slider", "48C02E92-B881-43A2-B8BB-2EEF13FFDD57", "sdr")
			,new ModuleInfo("frame", "961015B6-2ACC-4B30-9919-D0D6138E6892", null)
			,new ModuleInfo("blank", "B07569DF-AAB1-4833-B62F-F5D642A057B3", null)
		};

		private static Hashtable m_IDsByGuid = new Hashtable();
		private static Hashtable m_aliasesByGuid = new Hashtable();
		private static Hashtable m_shortNameToIds = new Hashtable();
		private static Hashtable m_templates = new Hashtable();

		public ScriptLibrary()
		{
		}

		/// <summary>
		/// Resolved through the global symbol map, so it throws until RegisterModules has added the
		/// symbols.
		/// </summary>
		public static string ClientObjectName
		{
			get
			{
				return GetGlobalSymbol("g_TheMM");
			}
		}

		public static string RuntimeObjectName
		{
			get
			{
				return GetGlobalSymbol("g_RT");
			}
		}

		/// <summary>
		/// For example, a version 9.1.20 gives MAJOR_VERSION 9 and MINOR_VERSION 1*100+20 = 120, so
		/// the namespace ends in "9120". It must run before the symbol maps are built, since their
		/// prefixes use ScriptNamespace and static initializers run in textual order.
		/// </summary>
		private static string GetProductCode()
		{
			Type type = typeof(VELTELIX.Web.Control);
			Version fxVersion = type.Assembly.GetName().Version;
			MAJOR_VERSION = fxVersion.Major;
			MINOR_VERSION = fxVersion.Minor*100+fxVersion.Build;
			return string.Format("VELTELIX{0}{1}", MAJOR_VERSION, MINOR_VERSION);
		}

		/// <summary>
		/// Every table entry gets a "script" URL entry, but only aliased entries get a package and
		/// a ModuleEntry. All entries are constructed before any is built, because BuildScript
		/// resolves names from symbol maps that the constructors fill.
		/// </summary>
		internal static void RegisterModules()
		{
			VirtualUrlRegistry.RegisterHandler(new ScriptHandler());

			Hashtable ignoredMethods = new Hashtable();
			lock(typeof(ScriptLibrary))
			{
				foreach(ModuleInfo file in MODULE_DEFS)
				{
					VirtualUrlRegistry.GetOrAddEntry("script", file.Name, file.Guid);
					m_IDsByGuid[file.Guid] = file.Name;
					m_aliasesByGuid[file.Guid] = file.Alias;
					if (file.Alias != null)
						ignoredMethods.Add(file.Alias, string.Empty);
				}

				//Create libraries
				ArrayList libs = new ArrayList();
				foreach(ModuleInfo file in MODULE_DEFS)
				{
					if (file.Alias!=null)
					{
						ScriptPackage package = new ScriptPackage(file.Name);
						ModuleEntry library = new ModuleEntry(package);
						m_cachedModules[package.ResourceName] = library;
						m_shortNameToIds[file.Alias] = new Guid(file.Guid);
						libs.Add(library);
					}
				}
				foreach(ModuleEntry lib in libs)
					lib.BuildScript();
			}
		}

		private static bool IsAspNet2
		{
			get
			{
				return Environment.Version.Major > 1;
			}
		}

		/// <summary>
		/// Returns null for an unknown GUID, which makes GetModuleEntry throw in
		/// RegisterModuleScripts.
		/// </summary>
		private static string GetModuleNameById(string id)
		{
			return (string)m_IDsByGuid[id.ToUpper()];
		}

		public static string GetModuleAliasById(string id)
		{
			return (string)m_aliasesByGuid[id.ToUpper()];
		}

		/// <summary>
		/// Alias to GUID to file name. Returns null when the alias is unknown or CompileAll has not
		/// filled m_templates.
		/// </summary>
		public static string GetModulePathByAlias(string alias)
		{
			if (!m_shortNameToIds.Contains(alias))
				return null;
			Guid id = (Guid)m_shortNameToIds[alias];
			if (!m_templates.Contains(id))
				return null;
			return (string)m_templates[id];
		}

		/// <summary>
		/// A null or empty directory is ignored. Otherwise the value waits as pending until a
		/// request context is available.
		/// </summary>
		public static void SetScriptDirectory(string scriptDir)
		{
			if (scriptDir == null || scriptDir == string.Empty)
				return;

			m_pendingScriptDir = scriptDir;
			ResolveScriptDirectory();
		}

		public static string ScriptDirectory
		{
			get
			{
				return m_scriptDir;
			}
		}

		/// <summary>
		/// Compiles only once, and only while an HTTP context exists. If CompileAll throws, the
		/// pending value is kept, so a later call retries. Backslashes become forward slashes for
		/// use in URLs.
		/// </summary>
		public static void ResolveScriptDirectory()
		{
			if (m_pendingScriptDir == null)
				return;

			lock (typeof(ScriptLibrary))
			{
				if (m_scriptDir == null && m_pendingScriptDir != null && HttpContext.Current != null)
				{
					if (m_pendingScriptDir[0] != '~')
						throw new ArgumentException(string.Format("Script directory '{0}' is invalid. The script directory must be a root relative (starting with '~') virtual path.", m_pendingScriptDir), "scriptDir");
					CompileAll(m_pendingScriptDir);
					m_scriptDir = m_pendingScriptDir.Replace('\\', '/');
					m_pendingScriptDir = null;
				}
			}
		}

		private static int GetCurrentProcessId()
		{
			return System.Diagnostics.Process.GetCurrentProcess().Id;
		}

		/// <summary>
		/// Retries up to 20 times with 800 to 1199 ms pauses, using a random generator seeded with
		/// the process id so competing processes spread out their retries. It returns true when the
		/// file already existed (opened exclusive for reading only if forRead) and false when it
		/// was newly created for writing. After all retries fail, it throws.
		/// </summary>
		private static bool OpenOrCreateFileExclusively(string fileName, bool forRead, out FileStream file)
		{
			file = null;
			Random rnd = new Random();
			try
			{
				int pid = GetCurrentProcessId();
				rnd = new Random(pid);
			}
			catch
			{
			}

			for(int i=0;i<20;i++)
			{
				try
				{
					if (File.Exists(fileName))
					{
						if (forRead)
						{
							file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
						}
						return true;
					}
					else
					{
						file = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.None);
						return false;
					}
				}
				catch
				{
					Thread.Sleep(800 + rnd.Next(400));
				}
			}

			throw new Exception(string.Format("Can not open or create file '{0}'.", fileName));
		}
			
		/// <summary>
		/// Disposing without Finish truncates the index, so a failure part-way leaves no half-valid
		/// index behind.
		/// </summary>
		private static void CompileAll(string scriptDir)
		{
			ScriptCacheWriter writer = new ScriptCacheWriter(scriptDir);
			try
			{
				foreach (ModuleInfo file in MODULE_DEFS)
				{
					writer.WriteModule(file.Name, file.Guid);
				}
				m_templates = writer.Finish();
			}
			finally
			{
				if (writer!=null)
					((IDisposable)writer).Dispose();
			}
		}
			
		/// <summary>
		/// Duplicate registrations are dropped by ResourceName and the first order is kept, which
		/// decides the order modules are emitted in.
		/// </summary>
		private bool TryRegister(ScriptResourceBase library)
		{
			foreach (ScriptResourceBase current in this.usings)
			{
				if (current.ResourceName==library.ResourceName) return false;
			}
			usings.Add(library);
			return true;
		}

		public void RegisterModuleScripts(string libraryID, Page page, bool deferred)
		{
			string name = GetModuleNameById(libraryID);
			ModuleEntry lib = GetModuleEntry(name, false);
			TryRegister(lib.Module);
			RenderModules(page, deferred);
		}

		public string SerializeValue(object value)
		{
			return ObjectScripter.SerializeValue(this, value);
		}

		/// <summary>
		/// The handler access check only runs for the first module of a page, so it happens at most
		/// once per render.
		/// </summary>
		private static void AppendExternalScript(ScriptPackage module, TextWriter writer, bool first)
		{
			ModuleEntry entry = GetModuleEntry(module.ResourceName, false);
			writer.Write(entry.ModuleHtml);
			if (first && HttpContext.Current != null)
				CheckHandlerAccess(writer, entry.ModuleUrl);
		}

		/// <summary>
		/// Defines the namespace object only when it is undefined, so repeated inclusion is
		/// harmless. It creates the f, g and r sub-objects, aliases r to the runtime object name,
		/// and reports the version as "major.minor". Braces are doubled because the text is a
		/// format string.
		/// </summary>
		internal static string GetNamespaceInitScript()
		{
			return string.Format("if (typeof({0})=='undefined'){{{0}=new Object();{0}.f=new Object();{0}.g=new Object();{0}.r=new Object();{1}={0}.r;{0}.r.getVersion=function(){{return \"{2}.{3}\";}};{0}.r.getLoader=function(){{return typeof({4})!='undefined'?{4}:null;}};{0}.r.getNS=function(){{return \"{0}\";}};}};", 
				ScriptNamespace, RuntimeObjectName, MAJOR_VERSION, MINOR_VERSION, ClientObjectName);
		}

		internal static void WriteNamespaceInit(TextWriter writer)
		{
			writer.WriteLine(GetNamespaceInitScript());
		}
			
		/// <summary>
		/// A page without a form gets no setup block, since the form client ID is one of the values
		/// written.
		/// </summary>
		private void RenderGlobalInitScript(Page page, StringWriter target)
		{
			HtmlForm form = ControlSearch.FindForm(page);
			if (form == null)
				return;

			target.Write(HTML_JS_BEG);
			WriteNamespaceInit(target);

			string r = ScriptNamespace + ".r";
			target.WriteLine("{0}.product='VELTELIX.Web';", r);
			target.WriteLine("{0}.form='{1}';", r, form.ClientID);
			target.WriteLine("{0}.autoInit={1};", r, DesignerServices.Options.SuppressAutoInit() ? "false":"true");
			if (DesignerServices.Options.UsesHandler)
				target.WriteLine("{0}.handlerUrl='{1}';", r, DesignerServices.Options.GetHandlerUrl());
			target.Write(HTML_JS_END);
		}

		/// <summary>
		/// Three output paths. With a designer context, only the next unrendered module is written
		/// straight out. On runtime 2 or later outside include mode, each new module becomes its
		/// own registered script block named by count, such as "eo_script_modules0", with global
		/// setup only in the first. Otherwise everything goes into m_eoJSInitScript for
		/// RenderModules(HtmlTextWriter, false).
		/// </summary>
		public void RenderModules(Page page, bool deferred)
		{
			if (m_renderedCount == this.usings.Count)
				return;

			//Create text writer
			StringBuilder builder = new StringBuilder();
			StringWriter writer = new StringWriter(builder);

			OutputContext context = null;
			if (DesignerServices.ContextProvider != null)
				context = DesignerServices.ContextProvider.GetCurrentContext();

			if (context != null)
			{
				AppendExternalScript((ScriptPackage)this.usings[m_renderedCount], writer, false);
				writer.Flush();
				context.Writer.Write(builder.ToString());
			}
			else if (IsAspNet2 && !VELTELIX.Web.Runtime.IncludeMode)
			{
				if (m_renderedCount == 0)
					RenderGlobalInitScript(page, writer);
				AppendExternalScript((ScriptPackage)this.usings[m_renderedCount], writer, m_renderedCount == 0);
				writer.Flush();
				if (!deferred)
					ClientScripts.RegisterScriptBlock(page, TEMP_EMPTY_NAME + m_renderedCount.ToString(), builder.ToString());
			}
			else
			{
				RenderGlobalInitScript(page, writer);
				for (int i = 0; i < this.usings.Count; i++)
					AppendExternalScript((ScriptPackage)this.usings[i], writer, i == 0);
				writer.Flush();
				m_eoJSInitScript = builder.ToString();
			}

			//Build the module list
			string moduleList = string.Empty;
			m_usingString = string.Empty;
			for (int i = 0; i < this.usings.Count; i++)
			{
				ScriptPackage module = (ScriptPackage)this.usings[i];
				if (module.Version != "ldr")
				{
					ModuleEntry entry = GetModuleEntry(module.ResourceName, false);
					if (moduleList != string.Empty)
						moduleList += "|";
					if (m_usingString != string.Empty)
						m_usingString += "|";
					m_usingString = m_usingString + module.Version + ":" + entry.ModuleUrl;
					moduleList += string.Format("{0}|{1}", entry.ModuleUrl, module.Version);
					m_eoJSResourceScript = string.Format("<div style=\"position:absolute; top:-1000px;\"><input type=\"hidden\" name=\"_eo_js_modules\" value=\"{0}\" /></div>", HttpUtility.HtmlEncode(moduleList));
				}
			}

			m_renderedCount = this.usings.Count;
		}

		/// <summary>
		/// Writes output built by the page overload: the combined setup and scripts, or the hidden
		/// module list when renderModuleList is true. Nothing is written if that pass has not run.
		/// </summary>
		public void RenderModules(HtmlTextWriter writer, bool renderModuleList)
		{
			if (!renderModuleList)
			{
				if (m_eoJSInitScript!=null)
				{
					if (m_eoJSInitScript!=string.Empty)
					{
						writer.Write(m_eoJSInitScript);
					}
				}
			}
			else
			{
				if (m_eoJSResourceScript!=null)
				{
					if (m_eoJSResourceScript!=string.Empty)
						writer.Write(m_eoJSResourceScript);
				}
			}
		}

		public void WriteCombinedScriptTag(HtmlTextWriter writer)
		{
			if (!StringHelpers.IsNonEmpty(m_scriptDir))
			{
				throw new Exception("CombineJSFiles is enabled, but ScriptLocation is not set in web.config.");
			}
			string fileName = string.Empty;
			for (int i = 0; i < this.usings.Count; ++i)
			{
				ScriptPackage library = (ScriptPackage)this.usings[i];
				if (fileName != string.Empty)
					fileName += "_";
				fileName += library.Version;
			}
			fileName = "eo_" + fileName + "_" + typeof(VELTELIX.Web.Control).Assembly.GetName().Version.ToString() + ".js";
			fileName = Path.Combine(HttpContext.Current.Server.MapPath(m_scriptDir), fileName);
			while (!File.Exists(fileName))
			{
				FileStream file = null;
				try
				{
					bool existed = OpenOrCreateFileExclusively(fileName, false, out file);
					if (!existed)
					{
						// Only the process that created the file writes it: banner, namespace
						// setup, then each processed module script in registration order.
						StreamWriter writer2 = new StreamWriter(file);
						try
						{
							writer2.Write(ModuleEntry.LibraryHeader);
							WriteNamespaceInit(writer2);
							for (int i = 0; i < this.usings.Count; ++i)
							{
								ScriptPackage lib = (ScriptPackage)this.usings[i];
								ModuleEntry entry = GetModuleEntry(lib.ResourceName, false);
								writer2.WriteLine(entry.ModuleScript);
							}
						}
						finally
						{
							writer2.Dispose();
						}
					}
				}
				finally
				{
					if (file != null)
						file.Close();
				}
			}

			fileName = Path.GetFileName(fileName);

			string url = PathHelper.ResolveControlUrl(null, m_scriptDir, fileName);
			string text = string.Format(SCRIPT_SRC_FORMAT, url);
			writer.WriteLine(text);
		}

		private static void CheckHandlerAccess(TextWriter writer, string moduleUrl)
		{
			string url = HttpContext.Current.Request.Url.AbsoluteUri;
			int qIndex = url.IndexOf('?');
			if (qIndex > 0)
				url = url.Substring(0, qIndex);
			url = ScriptEscaper.Escape(url);

			if (DesignerServices.Options.UsesHandler)
			{
				if (!StringHelpers.IsNonEmpty(ScriptDirectory))
					EnsureHandlerAccessible();
			}
		}

		private static bool? CanAccessUrl(string url)
		{
			try
			{
				return UrlAuthorizationModule.CheckUrlAccessForPrincipal(url, HttpContext.Current.User, "GET");
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Throws only when URL authorization clearly denies GET on the handler path. An error
		/// during the check (null) lets rendering go on.
		/// </summary>
		private static void EnsureHandlerAccessible()
		{
			string handlerPath = DesignerServices.Options.GetHandlerPath();
			bool? canAccess = CanAccessUrl(handlerPath);
			if (canAccess == false)
				throw new Exception("VELTELIX.Web Controls uses eo_web.ashx to render JavaScript files. However the file has been denied access due to your website's permission settings. This often occurs when the site requires login and denies anonymous access to all pages except for a few landing/login pages. When these pages use VELTELIX.Web controls, the control can stop function because access to eo_web.ashx is also been denied. Please modify your web.config's authorization section to allow anonymous access to eo_web.ashx.");
		}

		/// <summary>
		/// Copies the resource bytes while expanding markers. One marker writes "prototype" and
		/// sets a flag. Markers 130, 131, 135 and 136 are replaced by a mapped symbol name. After
		/// 130 comes "=function", and the symbol is recorded as declared in the shared
		/// m_declaredSymbols. A 131 reference right after the prototype marker must name an already
		/// declared symbol, which makes module build order matter.
		/// </summary>
		private static string ProcessScript(ScriptResourceBase script)
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] bytes = script.ResourceBytes;
			MemoryStream buffer = new MemoryStream();
			int length = script.ResourceBytes.Length;
			bool afterPrototype = false;

			for (int i = 0; i < length - 1; i++)
			{
				byte ch = bytes[i];
				if (ch != 130 && ch != 131 && ch != 135 && ch != 136)
				{
					if (ch == 169)
					{
						afterPrototype = true;
						buffer.Write(symbolPrototype, 0, symbolPrototype.Length);
					}
					else
					{
						buffer.WriteByte(ch);
					}
					continue;
				}

				//Replace the symbol
				string localSymbolName, symbolFileID;
				EncodeSymbol(bytes, ref i, encoding, buffer, script, (CodeKind)ch, out localSymbolName, out symbolFileID);
				if (ch == 130)
				{
					buffer.WriteByte((byte)'=');
					buffer.Write(function, 0, function.Length);
					m_declaredSymbols[symbolFileID] = string.Empty;
				}
				else if (ch == 131)
				{
					if (afterPrototype && m_declaredSymbols[symbolFileID] == null)
						throw new Exception(localSymbolName + " is used before declared");
					afterPrototype = false;
				}
			}

			// GetBuffer may be longer than the data, so only buffer.Length bytes are decoded.
			return encoding.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
		}

		/// <summary>
		/// Reads a 4-byte index after the marker at m_i in machine byte order. An index of -1 means
		/// a real index follows and then one flag byte; a zero flag string-encodes the name. For
		/// example, with a marker at 10 and a plain index, m_i ends at 14, so the caller resumes at
		/// 15. With the flag form, m_i ends at 19 and the caller resumes at 20.
		/// </summary>
		private static void EncodeSymbol(byte[] bytes, ref int m_i, ASCIIEncoding encoding, MemoryStream m_writer, ScriptResourceBase script, CodeKind kind, out string localSymbolName, out string symbolFileID)
		{
			localSymbolName = null;
			symbolFileID = null;
			// Code2 and Code7 read the secondary table. Code2 and Code3 use the local package
			// table and local map; the others use the global ones.
			bool isSecondary = kind == CodeKind.Code2 || kind == CodeKind.Code7;
			bool isLocal = kind == CodeKind.Code2 || kind == CodeKind.Code3;
			StringTablePair tables = isLocal ? script.First : script.Second;
			SymbolMap table = isLocal ? localFuncTable : globalFuncTable;
			bool hasFlag = false;

			//Get full name
			int index = BitConverter.ToInt32(bytes, m_i + 1);
			m_i += 4;
			if (index == -1)
			{
				hasFlag = true;
				index = BitConverter.ToInt32(bytes, m_i + 1);
				m_i += 4;
			}
			if (isSecondary)
				localSymbolName = tables.Secondary[index];
			else
				localSymbolName = tables.Primary[index];

			symbolFileID = table[localSymbolName];

			if (hasFlag)
			{
				m_i++;
				bool notFormatted = bytes[m_i] != 0;
				if (!notFormatted)
				{
					symbolFileID = ObjectScripter.EncodeString(symbolFileID);
				}
			}

			byte[] realBytes = encoding.GetBytes(symbolFileID);
			m_writer.Write(realBytes, 0, realBytes.Length);
		}

		public static string GetFunctionSymbol(string name)
		{
			return localFuncTable[name];
		}

		public static string GetGlobalSymbol(string name)
		{
			return globalFuncTable[name];
		}

		/// <summary>
		/// Locked because m_overriddenNames is a shared Hashtable that can be written from
		/// elsewhere.
		/// </summary>
		public static string GetOverriddenName(string name)
		{
			lock (typeof(ScriptLibrary))
			{
				string overridden = m_overriddenNames[name] as string;
				if (overridden == null)
					overridden = name;
				return overridden;
			}
		}

		private static string GetFrameHtml()
		{
			string templateHead = "\r\nvar _thisFrame = window.frameElement;\r\nif (_thisFrame && _thisFrame.eo_InitHead)\r\n\t_thisFrame.eo_InitHead();\r\n\r\nfunction doc_load()\r\n{\r\n\tif (_thisFrame)\r\n\t{\r\n\t\tif (_thisFrame.eo_DoneLoad)\r\n\t\t\t_thisFrame.eo_DoneLoad();\r\n\t\tdoc_timer();\r\n\t}\r\n}  \r\nfunction doc_timer()\r\n{\r\n\tif (_thisFrame)\r\n\t{\r\n        if (_thisFrame.eo_unloaded)\r\n        {\r\n            _thisFrame = null;\r\n            return;\r\n        }\r\n\t\tif (_thisFrame.eo_state == 1)\r\n\t\t{\r\n\t\t\t_thisFrame.eo_state = 0;\r\n\r\n\t\t\tif (_thisFrame.eo_Trigger)\r\n\t\t\t\t_thisFrame.eo_Trigger();\r\n\t\t}\r\n\t\t\t\r\n\t\twindow.setTimeout(\"doc_timer()\", 50, \"JavaScript\");\r\n\t}\r\n}\r\nfunction doc_unload()\r\n{\r\n\tif (_thisFrame)\r\n\t{\r\n\t\tif (_thisFrame.eo_Unload)\r\n\t\t\t_thisFrame.eo_Unload();\r\n\t}\r\n\t_thisFrame = null;\r\n}\r\n\r\n";
			string templateBody = "\r\nif (_thisFrame && _thisFrame.eo_InitBody)\r\n\t_thisFrame.eo_InitBody();\r\n";

			// Line breaks become spaces, so each script block is placed in the page as one line.
			templateHead = templateHead.Replace("\r\n", " ");
			templateBody = templateBody.Replace("\r\n", " ");

			return string.Format("\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">\r\n<html><head>{0}{2}{1}<style type=\"text/css\">.eo_tag_style{{}}</style></head>\r\n<body onload=\"doc_load()\" onunload=\"doc_unload()\">{0}{3}{1}\r\n<div id=\"eo_root\"></div>\r\n</body></html>",
				HTML_JS_BEG,
				HTML_JS_END,
				templateHead,
				templateBody);
		}

		/// <summary>
		/// The frame and blank names return fixed HTML pages. Any other name must be a cached
		/// module, or GetModuleEntry throws.
		/// </summary>
		private static string GetFixedHtml(string currentFrameModule)
		{
			if (currentFrameModule == TEMP_FRAME_NAME)
				return GetFrameHtml();
			if (currentFrameModule == TEMP_BLANK_NAME)
				return "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\"><html><body></body></html>";

			ModuleEntry lib = GetModuleEntry(currentFrameModule, false);
			return ModuleEntry.LibraryHeader + lib.ModuleScript;
		}

		/// <summary>
		/// Frame and blank are sent as HTML and everything else as JavaScript. Without a response,
		/// the text goes unencoded to the designer context stream.
		/// </summary>
		private static void OutputScriptModule(HttpRequest request, HttpResponse response, object objModuleName)
		{
			string moduleName = (string)objModuleName;

			//Get module content
			string module = GetFixedHtml(moduleName);

			if (moduleName==TEMP_FRAME_NAME || moduleName==TEMP_BLANK_NAME)
				VirtualUrlRegistry.SetResponseHeaders(response, "text/html", true);
			else
				VirtualUrlRegistry.SetResponseHeaders(response, "application/x-javascript", true);

			//Check if we're passed a response or not
			if(response != null)
			{
				WriteCompressedResponse(request, response, module);
			}
			else
			{
				StreamWriter writer = new StreamWriter(DesignerServices.ContextProvider.GetCurrentContext().Stream);
				writer.Write(module);
				writer.Flush();
			}
		}

		/// <summary>
		/// Internet Explorer 6 and older always get uncompressed output. Otherwise, Accept-Encoding
		/// values are upper-cased and compared exactly, and the first GZIP or DEFLATE value wins;
		/// for example, "gzip,deflate" selects gzip.
		/// </summary>
		public static void WriteCompressedResponse(HttpRequest request, HttpResponse response, string module)
		{
			Stream outputStream = response.OutputStream;

			if (request.Browser.IsBrowser("IE") && 6 >= request.Browser.MajorVersion)
			{
				//Not compatible with IE6
			}
			else
			{
				string encodings = request.Headers["Accept-Encoding"];
				if (encodings == null)
					encodings = string.Empty;
				string[] values = encodings.ToUpperInvariant().Split(',');
				foreach (string value in values)
				{
					if ("GZIP" == value)
					{
						response.AddHeader("Content-encoding", "gzip");
						outputStream = new GZipStream(outputStream, CompressionMode.Compress);
						break;
					}
					else if ("DEFLATE" == value)
					{
						response.AddHeader("Content-encoding", "deflate");
						outputStream = new DeflateStream(outputStream, CompressionMode.Compress);
						break;
					}
				}
			}

			// Disposing the writer also closes the compression stream, which writes the compressed
			// trailer; without that, the body would be cut short.
			StreamWriter streamWriter = new StreamWriter(outputStream);
			try
			{
				streamWriter.Write(module);
			}
			finally
			{
				streamWriter.Dispose();
			}
		}
			
		/// <summary>
		/// Looks up entries keyed by package ResourceName and throws for unknown keys instead of
		/// returning null.
		/// </summary>
		private static ModuleEntry GetModuleEntry(string itemid, bool onlyShortName)
		{
			lock (typeof(ScriptLibrary))
			{
				ModuleEntry lib = (ModuleEntry)m_cachedModules[itemid];
				if (lib == null)
					throw new Exception(string.Format("Module {0} not found", itemid));
				return lib;
			}
		}

		public static string GetFrameScriptUrl()
		{
			return VirtualUrlRegistry.GetUrl("script", TEMP_FRAME_NAME);
		}

		public static string GetBlankScriptUrl()
		{
			return VirtualUrlRegistry.GetUrl("script", TEMP_BLANK_NAME);
		}

		/// <summary>
		/// Gets the list of registered modules with their urls.
		/// </summary>
		public string ModuleList
		{
			get
			{
				return m_usingString;
			}
		}
	}
}
