/*
 * Builds the client-side script a page needs for its controls and writes it into the HTML output.
 * One ScriptEmitter is kept under "eo_scriptEmitter" in the table returned by
 * ContextStore.GetTable(false). EnsureEmitter creates it, and the static members that forward to
 * it do so without a null check, so EnsureEmitter must run first. Controls register modules,
 * script keys and init scripts on the emitter. RenderScripts then writes a one-time header of
 * hidden fields, module tags and runtime flags. RenderControl writes each control's
 * define-and-init call inline, into a hidden field inside an update panel, or into a separate
 * script file.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Collections;
using System.Reflection;
using System.IO;

namespace App.Internal
{
	internal class ClientScripts
	{
		public class ScriptEmitter
		{
			/// <summary>
			/// Set before the header is written, so hidden fields, module tags and the runtime
			/// block are written only on the first RenderScripts call for this emitter.
			/// </summary>
			private bool headerRendered;
			/// <summary>
			/// Makes the render handlers run once, before the header is first written, however many
			/// times RenderScripts is called.
			/// </summary>
			private bool handlersFired;
			/// <summary>
			/// Passed to CultureScripts.WriteCultureScript while the header renders, so
			/// ForceRenderScripts only has an effect if it is called before the first
			/// RenderScripts.
			/// </summary>
			private bool forceRender = false;
			/// <summary>
			/// Used as a set, since every value is an empty string. It stays null until the first
			/// RegisterScriptKey, and the header skips the emoticon loop while it is null.
			/// </summary>
			private Hashtable scriptKeys = null;
			/// <summary>
			/// In callback mode the header writes one combined script tag instead of the module
			/// list, and the module rendering at the end of RenderScripts is skipped.
			/// </summary>
			private bool callbackMode = false;
			private ArrayList renderHandlers = new ArrayList();
			private ScriptLibrary library = new ScriptLibrary();
			/// <summary>
			/// Keeps init scripts in the order they were added; they are written at the very start
			/// of the header.
			/// </summary>
			private ArrayList initScripts = new ArrayList();
			/// <summary>
			/// Holds the keys already seen, so a keyed init script is stored only once.
			/// </summary>
			private System.Collections.Hashtable initScriptKeys = new System.Collections.Hashtable();

			public ScriptEmitter()
			{
			}

			public void EnableCallbackMode()
			{
				callbackMode = true;
			}

			/// <summary>
			/// Handlers run before the header so that anything they register (init scripts, script
			/// keys, modules) is in place when the header reads it.
			/// </summary>
			public void RenderScripts(Page page,HtmlTextWriter writer,bool includeModules)
			{
				// fire events
				if (handlersFired == false)
				{
					foreach (EventHandler handler in renderHandlers)
						handler(null,null);

					handlersFired = true;
				}

				if (headerRendered == false)
				{
					headerRendered = true;
					DesignerServices.CssHelpers.RenderList(writer,initScripts);

					string styleKeys = "";
					// Serializes the int[] stored under "style_keys" with LosFormatter and quotes
					// it for the eo_style_keys field. Any exception, such as a value of another
					// type, is swallowed and leaves styleKeys as an empty string.
					try
					{
						int[] keys = (int[]) ClientScripts.PageState["style_keys"];
						StringBuilder buffer = new StringBuilder();
						StringWriter stringWriter = new StringWriter(buffer);
						new LosFormatter().Serialize((System.IO.TextWriter) stringWriter,keys);
						stringWriter.Flush();
						styleKeys = ScriptEscaper.QuoteString(buffer.ToString(),true);
					}
					catch
					{}

					// save the version into the page
					Version version = typeof(VELTELIX.Web.Control).Assembly.GetName().Version;
					// The hidden eo_version field is the one RenderControl looks for in the posted
					// form to tell whether this header was on the page before a postback.
					writer.Write(string.Format("<div style=\"position:absolute; top:-1000px;\"><input type=\"hidden\" name=\"eo_version\" value=\"{0}.{1}.{2}.{3}\" /><input type=\"hidden\" name=\"eo_style_keys\" value={4} /><input type=\"hidden\" name=\"__eo_obj_states\"></div>",version.Major,version.Minor,version.Build,version.Revision,styleKeys));

					// In normal mode the registered modules are written here. In callback mode a
					// single combined tag is written here, and the second RenderModules call below
					// is never reached.
					if (callbackMode==false)
						library.RenderModules(writer,false);
					else
						library.WriteCombinedScriptTag(writer);

					writer.Write(ClientScripts.ScriptBlockStart);
					string root = ScriptLibrary.ScriptNamespace + ".r";
					writer.WriteLine(string.Format("{0}.product='VELTELIX.Web';",root));
					writer.WriteLine(string.Format("{0}.debug={1};",root,VELTELIX.Web.Runtime.DebugLevel));

					// aspnet11 is 1 only when the runtime's major version is 1.
					if (System.Environment.Version.Major == 1)
						writer.WriteLine("{0}.aspnet11=1;",root);
					else
						writer.WriteLine("{0}.aspnet11=0;",root);

					// The returned culture script is kept so its reference can be rendered after
					// the inline block closes, not inside it.
					ScriptFileBase cultureScript = CultureScripts.WriteCultureScript(page,writer,forceRender);

					if (scriptKeys!=null)
					{
						// Each registered key gets its emoticons rendered inside the script block,
						// including "." when a key was registered as null.
						foreach (string key in scriptKeys.Keys)
							EmoticonRegistry.RenderEmoticons(writer,key,false);
					}

					writer.Write(ClientScripts.ScriptBlockEnd);

					if (cultureScript!=null)
						cultureScript.RenderTo(writer);

					writer.Write("\r\n");
				}

				// This part is outside the header guard, so it runs on every call with
				// includeModules true. Modules registered after the first call can still be
				// written this way.
				if (includeModules && !callbackMode)
				{
					library.RenderModules(writer,true);
					writer.Write("\r\n");
				}
			}

			public void RegisterControl(string name,Control control)
			{
				library.RegisterModuleScripts(name, control.Page, callbackMode);
			}

			public void AddRenderHandler(EventHandler handler)
			{
				renderHandlers.Add(handler);
			}

			public string GetFunctionName(string name)
			{
			    return ScriptLibrary.GetFunctionSymbol(name);
			}

			public string SerializeObject(object value)
			{
				return library.SerializeValue(value);
			}

			/// <summary>As SerializeObject: its strings escape '&lt;', '&gt;' and '&amp;', so the script may travel inside HTML.</summary>
			public string SerializeForInnerHTML(object value)
			{
				return SerializeObject(value);
			}

			public string SerializeInstance(object value)
			{
			    // value must be non-null, and ForType throws for array types and for types whose
			    // type code is not Object.
			    ObjectScripter scripter = ObjectScripter.ForType(library, value.GetType());
			    return scripter.SerializeInstance(library, value);
			}

			public void ForceRenderScripts()
			{
				forceRender = true;
			}

			/// <summary>
			/// A null key is stored as ".". Registering the same key twice overwrites one entry, so
			/// each key is rendered once.
			/// </summary>
			public void RegisterScriptKey(string key)
			{
				if (scriptKeys==null)
					scriptKeys = new Hashtable();

				if (key==null)
					key = ".";

				scriptKeys[key] = string.Empty;
			}

			/// <summary>
			/// A null key skips the duplicate check, so such scripts are appended on every call. A
			/// keyed script is kept only from the first call with that key.
			/// </summary>
			public void AddInitScript(string key,string script)
			{
				if (key!=null)
				{
					if (initScriptKeys.Contains(key))
						return;

					initScriptKeys.Add(key,string.Empty);
				}

				initScripts.Add(script);
			}

			public string ScriptRoot
			{
				get
				{
					return library.ModuleList;
				}
			}
		}

		private class ScriptFileEmitter : App.Internal.ScriptFileBase
		{
			private WebControlAdapter adapter;
			private bool licenseFlag;
			private bool postBack;
			private string typeScript;
			private string initArgs;		
			private string data;
			private string dependency;

			public ScriptFileEmitter(WebControlAdapter adapter,bool licenseFlag,bool postBack,string typeScript,string initArgs,string data,string dependency)
			{
				this.adapter = adapter;
				this.licenseFlag = licenseFlag;
				this.postBack = postBack;
				this.typeScript = typeScript;
				this.initArgs = initArgs;
				this.data = data;
				this.dependency = dependency;
			}

			protected override string BuildFileContent()
		    {
			    return ClientScripts.BuildDefineScript(adapter,licenseFlag,postBack,typeScript,initArgs,data,dependency);
		    }

        }
		

		public const string ScriptBlockStart = "\r\n<script type=\"text/javascript\">\r\n//<![CDATA[\r\n";
		public const string ScriptSrcTemplate = "\r\n<script type=\"text/javascript\" src=\"{0}\"></script>";
		public const string ScriptBlockEnd = "\r\n//]]>\r\n</script>";

		/// <summary>
		/// Shared table that holds the emitter and the "style_keys" array read by the header.
		/// </summary>
		private static Hashtable PageState
		{
			get
			{
				return ContextStore.GetTable(false);
			}
		}

		public static ScriptEmitter Emitter
		{
			get
			{
				return (ScriptEmitter)PageState["eo_scriptEmitter"];
			}
			set
			{
				PageState["eo_scriptEmitter"] = value;
			}
		}


		/// <summary>
		/// Creates an emitter only when none is stored, so repeated calls keep the same instance
		/// and everything registered on it.
		/// </summary>
		public static void EnsureEmitter()
		{
			ScriptEmitter emitter = Emitter;
			if (emitter==null)
			{
				emitter = new ScriptEmitter();
				Emitter = emitter;
			}
		}

		public static void EnableCallbackMode()
		{
			Emitter.EnableCallbackMode();
		}

		public static void RegisterControl(string name,Control control)
		{
			Emitter.RegisterControl(name, control);
		}

		public static void ForceRenderScripts()
		{
			Emitter.ForceRenderScripts();
		}

		public static void RegisterScriptKey(string key)
		{
			Emitter.RegisterScriptKey(key);
		}

		// method to make an unique global name to get access to the object created with _fx_DefineObject
		public static string GetObjectName(string clientId)
		{
			return string.Format(
				"{0}.r._o_{1}",
				ScriptLibrary.ScriptNamespace,
				WebControlAdapter.SanitizeId(clientId));
		}

		public static string GetObjectName(VELTELIX.Web.Control control)
		{
		    return GetObjectName(control.ClientID);
		}

		// method to build the define script
		private static string BuildDefineScript(WebControlAdapter adapter,bool licenseFlag, bool postBack,string typeScript,string initArgs,string data,string dependency)
		{
			// Produces "license; name=_fx_DefineObject(name,ID,type,"data");
			// _fx_InitObject(name,postBack,initArgs,inPanel);", wrapped in a function passed to
			// _fx_Wait with the serialized dependency. Define and init therefore run only when the
			// wait calls the function, and define always runs before init.
			Control control = adapter.HostControl;

			// Writes 1 or 0 for licenseFlag into the g_LicData entry named by the sanitized client
			// ID.
			string licenseScript = string.Format(
				"{0}.{1}={2};",
				ScriptLibrary.GetGlobalSymbol("g_LicData"),
				WebControlAdapter.SanitizeId(control.ClientID),
				licenseFlag==true? 1:0);

			// if type is not assigned, serialize the control itself
			if (typeScript==null)
				typeScript = Emitter.SerializeObject(control);

			// call to _fx_DefineObject
			string defineScript =
				string.Format("{0}{1}={2}({1},{3},{4},\"{5}\");",
					new object[]{
						licenseScript,
						GetObjectName(control.ClientID),
						Emitter.GetFunctionName("_fx_DefineObject"),
						ScriptEscaper.QuoteString(control.ID),
						typeScript,
						data});

			// A null or empty initArgs becomes the literal null in the init call.
			if (!StringHelpers.IsNonEmpty(initArgs))
				initArgs = "null";

			string initScript = string.Format(
				"{0}({1},{2},{3}, {4});",
				ScriptLibrary.GetFunctionSymbol("_fx_InitObject"),
				GetObjectName(control.ClientID),
				postBack? 1:0,		// postback feature on(1) or off(0)
				initArgs,
				adapter.IsInsideUpdatePanel()? 1:0);

			// The doubled braces are format escapes that produce the literal braces of the
			// function body.
			string script = string.Format(
				"{0}.{1}({2}, function(){{{3}{4}}});",
				ScriptLibrary.ClientObjectName,
				ScriptLibrary.GetOverriddenName("_fx_Wait"),
				SerializeObject(dependency),
				defineScript,
				initScript);

			return script;
		}

		public static void RenderControl(WebControlAdapter adapter,bool licenseFlag, bool postBack, HtmlTextWriter writer,string typeScript,string initArgs,string data,string dependency)
		{
			Control control = adapter.HostControl;

			// Pending styles are flushed before any script is built.
			adapter.FlushStyleBuilder();

		    // A container control receives data as its ID before its script is built.
		    if (control is IContainerControl)
		        ((IContainerControl) control).SetId(data);

			// write the script into a separate file if one is defined
			if (control is IPanelControl)
			{
				// Title is taken as a file path. For example, "scripts/menu.js" with client ID
				// "M1" becomes "scripts/M1_menu.js". The script is written to that file, a
				// reference to it is rendered, and the method returns without inline script.
				string path = ((IPanelControl) control).Title;
				if (StringHelpers.IsNonEmpty(path))
				{
                    string directory = System.IO.Path.GetDirectoryName(path);
                    string fileName = System.IO.Path.GetFileName(path);
                    fileName = control.ClientID + "_" + fileName;
                    path = directory+"/"+fileName;

					ScriptFileEmitter fileEmitter = new ScriptFileEmitter(adapter,licenseFlag,postBack,typeScript,initArgs,data,dependency);
					fileEmitter.WriteScriptFile(control.Page,path);
					fileEmitter.RenderTo(writer);
					return;
				}
			}

            // render the define + init script
            string script = ClientScripts.BuildDefineScript(adapter, licenseFlag, postBack, typeScript, initArgs, data, dependency);
			// Inside an update panel the script goes into a hidden _eo_obj_inst field instead of a
			// script block.
			if (adapter.IsInsideUpdatePanel())
			{
				if (adapter.HostControl.Page!=null)
				{
					// A postback whose form lacks eo_version means the previous page had no header
					// from RenderScripts, so the control is refused.
					if (adapter.HostControl.Page.IsPostBack && adapter.HostControl.Page.Request.Form["eo_version"] == null)
						throw new Exception("An VELTELIX.Web control is rendered after an AJAX callback but there wasn't any VELTELIX.Web control on the page before the callback. The AJAX rendered VELTELIX.Web control will not function correctly under this situation. To correct this problem, please place an VELTELIX.Web ScriptManager outside of the AJAX update panel so that VELTELIX.Web client side script is correctly initialized before the AJAX call.");
				}

				// encode the script so that it can be stored in a hidden field
				script = script.Replace("\"","\\!");
				// Quotes and ampersands are replaced before EncodeAttribute, so any ampersands it
				// emits survive. Angle brackets are replaced after it.
				script = script.Replace("&","\\~");
				script = ScriptEscaper.EncodeAttribute(script);
				script = script.Replace("<", "\\1");
				script = script.Replace(">", "\\2");

				writer.Write(string.Format(
					"<div style=\"position:absolute; top:-1000px;\"><input type=\"hidden\" name=\"_eo_obj_inst\" value=\"{0}\" /></div>",
					script));
			}
			else
			{
				// Outside an update panel the script is wrapped in the CDATA script block.
				writer.Write(string.Format(
					"{0}{1}{2}\r\n",
					ScriptBlockStart,
					script,
					ScriptBlockEnd));
			}
		}

		/// <summary>
		/// ASP.NET registers a block only once per type and key, so repeated calls with the same
		/// key write it once.
		/// </summary>
		public static void RegisterScriptBlock(Page page,string key,string script)
		{
			page.ClientScript.RegisterClientScriptBlock(typeof(Page),key,script);
		}

		public static void AddInitScript(string key,string script)
		{

			ScriptEmitter emitter = Emitter;
			emitter.AddInitScript(key, script);
		}

		// method to generate an eo_root div on the client side
		public static void RenderRootDiv(Page page,string extraHtml)
		{
			// Registered under the fixed key "eo_root_div", so only the first call's html,
			// including its extraHtml, reaches the page.
			string html = "<div id=\"eo_root\"></div>";
			if (extraHtml!=null)
				html += extraHtml;

			RegisterScriptBlock(page,"eo_root_div",html);
        }

		public static void RenderScripts(Page page,HtmlTextWriter writer,bool includeModules)
		{
			ScriptEmitter emitter = Emitter;

			emitter.RenderScripts(page,writer,includeModules);
		}

		/// <summary>
		/// Registers an event handler that is called before the scripts are rendered.
		/// </summary>
		public static void AddRenderHandler(EventHandler handler)
		{
			Emitter.AddRenderHandler(handler);
		}

		// Gets the client side name of a function
		public static string GetFunctionName(string name)
		{
			return Emitter.GetFunctionName(name);
		}

		public static string SerializeObject(object value)
		{
			return Emitter.SerializeObject(value);
		}

		public static string SerializeInstance(object value)
		{
			return Emitter.SerializeInstance(value);
		}

		public static string ScriptRoot
		{
			get
			{
				return Emitter.ScriptRoot;
			}
		}

	}
}
