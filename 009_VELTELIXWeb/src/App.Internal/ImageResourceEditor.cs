/*
 * Supplies image names, URLs and resource streams to pages and design-time editors, and serves
 * embedded image resources through a virtual URL. Constructing an instance registers the nested
 * handler with VirtualUrlRegistry under the "resx" key and replaces the shared ResourceRegistry
 * and CacheRegistry, so the methods that delegate to registry need a constructor call to have run
 * first. The nested handler reads a named manifest resource once, keeps its bytes in a static
 * cache that every request shares, and writes them through ImageResponseWriter. The design-time
 * members show a dialog or a drop-down and return the picked name, or null when nothing is picked.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Web.UI;
using System.IO;
using System.Web;

namespace App.Internal {
	internal class ImageResourceEditor : IStringResolver {
		/// <summary>
		/// Key the nested handler registers under; ResourceUrlResolver builds its URLs with the
		/// same literal key, so the two must change together.
		/// </summary>
		internal const string ResourceHandlerKey = "resx";

		#region Static Fields

		/// <summary>
		/// Maps manifest resource names to their bytes for all handler requests, guarded by locking
		/// on the table itself.
		/// </summary>
		private static Hashtable resourceCache = new Hashtable();
		/// <summary>
		/// GetNames returns this array when brief is true and fullNames otherwise; the arrays are
		/// handed out by reference, so a caller that modifies one changes later results.
		/// </summary>
		static string[] shortNames = new string[] {
												"00030001",
												"00030002",
												"00030003"};
		static string[] fullNames = new string[] {
												"00030001",
												"00030002",
												"00030003",
												"00030004",
												"00030005",
												"00030006",
												"00030007",
												"00030008",
												"00030009",
												"00030010",
												"00030011",
												"00030012",
												"00030013",
												"00030014",
												"00030015",
												"00030016"};
		static string[] extraNames = new string[] {
												"00030107",
												"00030108",
												"00030109",
												"00030110",
												"00030111",
												"00030112"};

		/// <summary>
		/// Static but reassigned by every constructor call, so all instances use whichever registry
		/// was created last.
		/// </summary>
		private static ResourceRegistry registry;
		private static CacheRegistry cacheRegistry;

		#endregion

		#region Constructor

		public ImageResourceEditor() {
			// RegisterHandler stores handlers by key, so each new instance replaces the handler
			// registered by the previous one.
			VirtualUrlRegistry.RegisterHandler(new ImageResourceEditor.EmbeddedResourceHandler());
			registry=new ResourceRegistry();
			cacheRegistry = new CacheRegistry();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Calls the static ResourceRegistry.ReleaseAll before rendering through the shared
		/// registry; ResolveControlText follows the same order.
		/// </summary>
		public string ResolveText(System.Web.UI.Control control, string name, bool asObject) {
			ResourceRegistry.ReleaseAll();
			return registry.RenderResource(control, name, asObject);
		}

		public string GetResourceText(string name) {
			return registry.GetUrl(name);
		}

		public string ResolveControlText(System.Web.UI.Control control, string name) {
			ResourceRegistry.ReleaseAll();
			return registry.RenderIcon(control, name);
		}

		public string GetLocalizedText(string text, bool preferPng) {
			// Only a comma after the first character splits the text; text without a comma, or
			// starting with one, is returned unchanged.
			if (text.IndexOf(",")>0) {
				string[] parts = text.Split(',');
				// w1 is the index returned when preferPng is true and w2 the one returned
				// otherwise; when no part ends in .png they stay at the first and second parts.
				int w1 = 0;
				int w2 = 1;
				try {
					for (int i=0; i<parts.Length; i++) {
						string s = parts[i];
						// A part without a dot is treated as a resource name and resolved to its
						// URL only for the extension check; the value returned is still the raw
						// part.
						if (s.IndexOf('.')<0) {
							s = GetResourceText(parts[i]);
						}

						string x = Path.GetExtension(s);
						if (StringHelpers.IsNonEmpty(x)) {
							if (x.ToLower()==".png") {
								w1 = i;
								// Example: "x.gif,y.png" sets w1 to 1 and w2 to 0, so preferPng
								// returns "y.png" and otherwise "x.gif"; a .png in the first part
								// leaves w2 at 1.
								if (i>0) {
									w2 = 0;
								}
								break;
							}
						}
					}
				} catch {}

				// Any exception in the loop is swallowed, and the indexes chosen up to that point
				// are used.
				if (preferPng) {
					return parts[w1];
				} else return parts[w2];
			} else return text;
		}

		public string PromptText(IWin32Window owner, string value) {
			using (BuiltInImagesForm f = new BuiltInImagesForm(value)) {
				if (f.ShowDialog(owner) == DialogResult.OK) {
					return f.SelectedImage;
				}
			}

			return null;
		}

		public string[] GetNames(bool brief) {
			if (!brief) return fullNames; else return shortNames;
		}

		public string[] GetAllNames() {
			return extraNames;
		}
		
		public Stream OpenResource(string name) {
			return registry.OpenStream(name);
		}

		/// <summary>
		/// DropDownControl returns once the drop-down closes; value becomes the picked image and
		/// the result is true only when something was picked, otherwise value is set to null.
		/// </summary>
		public bool EditText(TypeEditContext context, IWindowsFormsEditorService editorService, ref string value) {
			using (ImageDropDown auo = new ImageDropDown(context, editorService, value)) {
				editorService.DropDownControl(auo);
				if (auo.Picked) {
					value = auo.PickedImage;
					return true;
				}
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Shrinks by the longer side, keeping the aspect ratio, and centres the result; smaller
		/// images are not enlarged. Example: a 200x100 image in 50x50 bounds becomes 50x25, drawn
		/// 12 pixels below the top.
		/// </summary>
		public void DrawImage(Graphics graphics, Image image, System.Drawing.Rectangle bounds) {
			int w = image.Width;
			int h = image.Height;

			if (w>bounds.Width || h>bounds.Height) {
				if (w>h) {
					h=h*bounds.Width / w;
					w=bounds.Width;
				} else {
					w=w*bounds.Height / h;
					h=bounds.Height;
				}
			}

			graphics.DrawImage(image, (bounds.Width-w)/2 + bounds.Left, (bounds.Height-h)/2+bounds.Top, w, h);
		}

		/// <summary>
		/// Matches the style name exactly and case-sensitively; every array has 17 slots, and a
		/// null slot has no image for that position.
		/// </summary>
		public string [] SplitText(string style) {
			if (style=="WinXP") {
				return new string[] {
										"00020101",
										"00020102",
										"00020109",
										"00020105",
										"00020104",
										"00020103",
										"00020106",
										"00020110",
										"00020111",
										null,
										null,
										"00020107",
										null,
										"00020112",
										null,
										"00020108",
										null
									};
			} else if (style=="WinMCE") {
				return new string[] {
										"00020201",
										"00020202",
										"00020209",
										"00020205",
										"00020204",
										"00020203",
										"00020206",
										"00020210",
										"00020211",
										null,
										null,
										"00020207",
										null,
										"00020212",
										null,
										"00020208",
										null
									};
			} else if (style=="Style1") {
				return new string[] {
					"00020301",
					null ,
					"00020310",
					null,
					"00020309",
					"00020302",
					"00020308",
					"00020303",
					"00020307",
					null,
					null,
					"00020304",
					null,
					"00020305",
					null,
					"00020306",
					null
				};
			} else if (style=="Style2") {
				return new string[] {
					"00020501",
					null ,
					"00020502",
					null,
					"00020503",
					null,
					null,
					"00020504",
					"00020505",
					null,
					null,
					"00020506",
					null,
					"00020507",
					null,
					"00020508",
					"00020509"
				};
			} else if (style=="WinVista") {
				// Each slot here holds two comma-separated names, which GetLocalizedText can
				// choose between.
				return new string[] {
					"00020401,00020421",
					null ,
					"00020402,00020422",
					null,
					"00020403,00020423",
					"00020404,00020424",
					"00020405,00020425",
					"00020406,00020426",
					"00020407,00020427",
					null,
					null,
					"00020408,00020428",
					null,
					"00020409,00020429",
					null,
					"00020410,00020430",
					null
				};
			}
			// An unknown style yields 17 nulls, the same length as the known layouts.
			return new string[17];
		}

		#endregion

		#region Resource Installers

		/// <summary>
		/// Handler for the "resx" key; the data stored with each virtual URL entry is the manifest
		/// resource name to serve.
		/// </summary>
		class EmbeddedResourceHandler : CachedResource {
			public EmbeddedResourceHandler() : base(ResourceHandlerKey) {
			}

			/// <summary>
			/// Returning true makes Dispatch apply the not-modified check and cache headers before
			/// rendering.
			/// </summary>
			public override bool IsEnabled() {
				return true;
			}

			protected override void WriteContent(StyleRequest request,HttpResponse response,object data) {
				string name = data as string;
				byte[] buffer = null;
				// Only the lookup and the store are locked, so concurrent first requests for one
				// name may each load the resource and store their own buffer.
				lock (resourceCache) {
					if (resourceCache.Contains(name)) {
						buffer = (byte[])resourceCache[name];
					}
				}

				if (buffer == null) {
					System.Reflection.Assembly a = null;
					// Names with this prefix are read from the assembly that defines the library's
					// Control type; all others from the assembly running this code.
					if (name.StartsWith("VELTELIX.Web.Images.")) a = typeof(VELTELIX.Web.Control).Assembly;
					else a = System.Reflection.Assembly.GetExecutingAssembly();

					using (Stream istream = a.GetManifestResourceStream(name)) {
						// The buffer is sized from the stream length before a single read fills
						// it.
						buffer = new byte[istream.Length];
						istream.Read(buffer,0,buffer.Length);
					}
					
					lock (resourceCache) {
						resourceCache[name] = buffer;
					}
				}

				// The extension, with its leading dot, is passed to the writer along with the
				// bytes.
				string fileext = Path.GetExtension(name);
				ImageResponseWriter.WriteImage( response, buffer, fileext);
			}
		}
		#endregion
	}
}
