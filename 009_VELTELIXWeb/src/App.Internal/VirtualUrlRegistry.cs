/*
 * Maps GUID ids to registered handlers and their data, and serves requests that carry such an id.
 * Callers register a CachedResource under its key and ask GetUrl for a URL per key and data pair;
 * the same pair returns the same entry and id. On a request, the parsed id finds the entry, the
 * entry's key finds the handler, and the handler renders the entry's data inline or through an
 * asynchronous delegate. All three tables are static; the entriesByHandler lock also guards
 * entriesById, while handlers has its own lock.
 */
using System;
using System.Web;
using System.Collections;
using System.Threading;

namespace App.Internal {

	internal class VirtualUrlRegistry {
		#region Fields

		/// <summary>
		/// Relative handler URL used when no runtime config supplies a handler URL of its own.
		/// </summary>
		public const string HandlerUrlPrefix = "eo_web.ashx?id=";

		/// <summary>
		/// Url entries grouped by handler name
		/// </summary>
		private static Hashtable entriesByHandler = new Hashtable();

		/// <summary>
		/// A hash table containing all url entries
		/// </summary>
		private static Hashtable entriesById = new Hashtable();

		/// <summary>
		/// All handlers hosted in this application
		/// </summary>
		private static Hashtable handlers = new Hashtable();

		#endregion

		#region Methods

		/// <summary>
		/// Register a virtual url hander.
		/// </summary>
		public static void RegisterHandler(CachedResource handler) {
			lock (handlers) {
				// A handler with an existing key replaces the earlier one; entries keep working
				// because they store only the key.
				handlers[handler.Key] = handler;
			}
		}

		/// <summary>
		/// Create a virtual url that invoke a virtual url hander.
		/// </summary>
		/// <param name="handlerName">Name of the handler</param>
		/// <param name="data">User data passed to the handler</param>
		/// <param name="id">Predefined ID, or null for a new one</param>
		internal static VirtualUrlEntry GetOrAddEntry(string handlerName, object data, string id) {
			// Data is the key within each handler's table, so lookups depend on its Equals and
			// GetHashCode. The id argument matters only for a new entry, where a non-null id must
			// parse as a Guid; an existing entry keeps its first id.
			lock (entriesByHandler) {
				Hashtable ht = (Hashtable)entriesByHandler[handlerName];
				if (ht==null) {
					ht=new Hashtable();
					entriesByHandler[handlerName]=ht;
				}

				VirtualUrlEntry e=(VirtualUrlEntry)ht[data];
				if (e!=null) return e;

				e=new VirtualUrlEntry(handlerName,data,id);
				ht[data]=e;
				entriesById[e.Id] = e;

				return e;
			}
		}

		/// <summary>
		/// Create a virtual URL that invoke a virtual url hander with a user data and a predefined ID.
		/// </summary>
		public static string GetUrl(string handlerName, object data, string id) {
			VirtualUrlEntry e=GetOrAddEntry(handlerName,data,id);
			return e.Url;		
		}

		/// <summary>
		/// Create a virtual URL that invoke a virtual url hander with a user data.
		/// </summary>
		public static string GetUrl(string handlerName, object data) {
			return GetUrl(handlerName, data, null);
		}

		public static void SetEntryPath(Guid id, string path) {
			// Ids that match no entry are ignored.
			lock (entriesByHandler) {
				VirtualUrlEntry e=(VirtualUrlEntry)entriesById[id];
				if (e!=null) {
					e.SetOverridePath(path);
				}
			}		
		}

		public static object GetEntryData(Guid id) {
			lock (entriesByHandler) {
				VirtualUrlEntry e=(VirtualUrlEntry)entriesById[id];
				if (e!=null) {
					return e.Data;
				}
			}		

			return null;
		}

		/// <summary>
		/// Handler a virtual URL request.
		/// </summary>
		public static bool TryProcessRequest(HttpApplication application, bool flag) {
			// Dispatch with async false never gets an IAsyncResult back, because InvokeHandler
			// returns null on that path, so the bool cast holds; false means the request did not
			// parse or the handler needs refresh.
			StyleRequest url = StyleRequest.Parse(application.Request,flag);
			return url!=null && (bool)Dispatch(url, false, null);
		}

		public static IAsyncResult BeginProcessRequest(HttpApplication application, AsyncCallback callback) {
			object r = null;
			
			StyleRequest url = StyleRequest.Parse(application.Request,true);
			if (url!=null) {
				r = Dispatch(url, true, callback);
			}

			// Without pending work a completed result is returned; its AsyncState is null, so
			// EndProcessRequest does nothing for it.
			return r is IAsyncResult ? (IAsyncResult)r : new VirtualUrlRegistry.CompletedAsyncResult();
		}

		public static void EndProcessRequest(IAsyncResult result) {
			// AsyncState is the delegate that InvokeHandler passed as state, needed to call
			// EndInvoke.
			HandlerDelegate r = (HandlerDelegate)result.AsyncState;
			if (r!=null) r.EndInvoke(result);
		}

		public static void ProcessVirtualUrl(string id) {
			StyleRequest url = StyleRequest.FromGuidString(id);
			if (url!=null) Dispatch(url, false, null);
		}

		/// <summary>
		/// An unknown id returns true with nothing written, and an entry whose key has no
		/// registered handler throws HttpException. On the synchronous path a handler that needs
		/// refresh returns false so the caller can use the asynchronous path. Enabled handlers
		/// answer 304 when not modified and get cache headers; disabled ones get no-cache.
		/// </summary>
		private static object Dispatch(StyleRequest request, bool async, AsyncCallback callback) {
			VirtualUrlEntry e=null;
			lock (entriesByHandler) {
				e = (VirtualUrlEntry)entriesById[request.Id];
			}
			if (e != null) {
				CachedResource handler = null;
				lock (handlers) handler = (CachedResource)handlers[e.Key];
				if (handler!=null) {
					if (!async) {
						if (handler.RequiresRefresh) return false;
					}

					IAsyncResult ar = null;
					if (HttpContext.Current != null) {
						HttpResponse response = HttpContext.Current.Response;
						if (handler.IsEnabled()) {
							if (handler.IsNotModified(request)) {
								response.StatusCode = 304;
								return true;
							}

							HttpServerUtility server = HttpContext.Current.Server;
							handler.SetCacheHeaders(server, request, response);
							ar = InvokeHandler(handler, async, callback, request, response, e.Data);
						} else {
							response.Cache.SetCacheability(HttpCacheability.NoCache);
							ar = InvokeHandler(handler, async, callback, request, response, e.Data);
						}
					}
					else ar = InvokeHandler(handler, async, callback, request, null, e.Data);

					// Without an HttpContext the handler renders with a null response. A pending
					// result is returned for the caller to end; otherwise true means handled.
					if (ar!=null) return ar;
					return true;
				} else throw new HttpException(String.Format("Virtual URL handler {0} not initialized.", e.Key));
			}

			return true;
		}

		private static IAsyncResult InvokeHandler(CachedResource handler, bool async, AsyncCallback callback, StyleRequest request, HttpResponse response, object data) {
			// Renders inline unless the call is asynchronous and the handler needs refresh; only
			// then is the delegate begun, with itself as state.
			if (!handler.RequiresRefresh || !async) {
				handler.Render(request, response, data);
				return null;
			}

			HandlerDelegate op = new VirtualUrlRegistry.HandlerDelegate(handler.Render);
			return op.BeginInvoke(request, response, data, callback, op);
		}

		/// <summary>
		/// Enable or disable client side caching.
		/// </summary>
		public static void SetResponseHeaders(HttpResponse response, string contentType, bool cacheable) {
			// A null response sends the content type to the designer render host's output.
			if (response!=null) {
				//
				// We want to enable client side caching by default
				// since we are generating client side scripts in most
				// scenarios.
				//
				if (cacheable) {
					response.Cache.SetCacheability(HttpCacheability.Public);
					// TimeSpan(6,0,0,0,0) is six days, so cacheable responses expire six days from
					// now.
					response.Cache.SetExpires(DateTime.Now+new TimeSpan(6,0,0,0,0));
					response.Cache.AppendCacheExtension("post-check=360000,pre-check=720000");
				}

				response.AppendHeader("Content-Type", contentType);
			} else {
				OutputContext context = DesignerServices.ActiveRenderHost.GetOutput();
				context.MimeType = contentType;
			}
		}

		#endregion		
	
		/// <summary>
		/// Fixed after construction except for the override path; the URL is built on first read.
		/// </summary>
		internal class VirtualUrlEntry {
			private Guid id;
			private string url;
			private string overridePath;
			private string key;
			private object data;

			public VirtualUrlEntry(string key, object data, string id) {
				if (id!=null) {
					this.id = new Guid(id);
				} else {
					this.id = Guid.NewGuid();
				}
						
				this.key = key;
				this.data = data;
			}

			internal void SetOverridePath(string path) {
				overridePath = path;
			}

			public Guid Id { get { return id; }}

			public string Url {
				get {
					// An override path wins; otherwise the URL built on first read is cached, so
					// later runtime config changes do not affect it.
					if (overridePath!=null) return overridePath;

					if (url == null) {
						if (DesignerServices.RuntimeConfig!=null) {
							if (DesignerServices.RuntimeConfig.UsesHandler) 
								url = DesignerServices.RuntimeConfig.GetHandlerUrl() + "?id=" +  id.ToString();
							else 
								url = HandlerUrlPrefix +  id.ToString();
						} else url = HandlerUrlPrefix +  id.ToString();
					} 

					return url;
				}
			}

			public string Key { get { return key; }}

			public object Data { get { return data; }}
		}

		private delegate void HandlerDelegate(StyleRequest url, HttpResponse response, object data);

		/// <summary>
		/// Returned when no asynchronous work was started; its wait handle is created signalled.
		/// </summary>
		public class CompletedAsyncResult : IAsyncResult {
			private ManualResetEvent waitHandle = new ManualResetEvent(true);
			
			public CompletedAsyncResult() {
			}

			object IAsyncResult.AsyncState {
				get { return null; }
			}

			WaitHandle IAsyncResult.AsyncWaitHandle {
				get { return waitHandle; }
			}

			bool IAsyncResult.CompletedSynchronously {
				get { return true; }
			}

			bool IAsyncResult.IsCompleted {
				get { return true; }
			}
		}
	}
}
