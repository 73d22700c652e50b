/*
 * Serves two kinds of downloads through one virtual handler: files named by a "dlp" ticket, and
 * content produced by a DynamicDownloadContent subclass named by "dldp" data. GetDownloadUrl and
 * CreateDynamicUrl build these URLs, and incoming requests go through ProcessUrl to SendFile or
 * SendDynamicContent. Requests arrive either asynchronously through BeginProcessRequest and
 * EndProcessRequest or synchronously through WriteContent. When decrypted dynamic data has an
 * empty type name, the download thread waits to meet a matching RegisterRequest call. That meeting
 * uses the static pendingRequests and waiters tables under a lock on the class type, and whichever
 * side arrives first stores its half.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.IO;
using System.Threading;
using System;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.SessionState;
using System.Security;
using System.Security.Permissions;
using System.Collections.Specialized;
using System.Collections;
using System.Resources;

namespace App.Internal
{
	internal class DynamicDownloadHandler : CachedResource
	{
		private const string HandlerName = "dl";

		private string handlerUrl;

		private string serviceUrl;

		/// <summary>
		/// An empty url is turned into null, so a null serviceUrl means that GetBaseUrl falls back
		/// to the configured URL or the registry URL. GetHandlerUrl is called here so that its
		/// cached value is filled at construction.
		/// </summary>
		public DynamicDownloadHandler(string url)
			: base("dl")
		{
			VirtualUrlRegistry.RegisterHandler(this);
			GetHandlerUrl();
			if (!StringHelpers.IsNonEmpty(url))
				url = null;
			serviceUrl = url;
		}

		/// <summary>
		/// Computes the registry URL once and caches it; the lock on the instance stops two threads
		/// from computing it at the same time.
		/// </summary>
		private string GetHandlerUrl()
		{
			lock (this)
			{
				if (handlerUrl != null)
					return handlerUrl;
				handlerUrl = VirtualUrlRegistry.GetUrl(HandlerName, string.Empty,
					"D877A66C-9E75-4d29-BD48-426B705280FD");
				return handlerUrl;
			}
		}

		/// <summary>
		/// An explicit serviceUrl is resolved against the control, and when there is none the
		/// configured URL is used; the fixed id is appended to either. If both are null, the
		/// registry URL is returned unchanged. Example: "x.ashx?a=1" becomes "x.ashx?a=1&amp;id=…".
		/// A '?' at index 0 does not count, so "?" is appended.
		/// </summary>
		private string GetBaseUrl(Control ctl)
		{
			string s = serviceUrl;
			if (s != null)
				s = ctl.ResolveUrl(s);
			else
				s = DesignerServices.RuntimeConfig.GetConfiguredHandlerUrl();
			if (s == null)
				s = GetHandlerUrl();
			else
			{
				if (s.IndexOf('?') > 0)
					s += '&';
				else
					s += '?';
				s = string.Format("{0}id={1}", s,
					"D877A66C-9E75-4d29-BD48-426B705280FD");
			}
			return s;
		}

		/// <summary>
		/// The ticket is URL-encoded and appended after '&amp;', which assumes the base URL already
		/// has a query string.
		/// </summary>
		public string GetDownloadUrl(Control control, string ticket)
		{
			return string.Format(
				"{0}&dlp={1}", GetBaseUrl(control), HttpUtility.UrlEncode(ticket));
		}

		private string GetSessionKey(string id)
		{
			return "_eodlid_" + id;
		}

		/// <summary>
		/// With a serviceUrl, the data is kept in session state under a new lowercase Guid, and
		/// only that id goes into the URL. ProcessUrl reverses this step, so it needs the same
		/// session.
		/// </summary>
		public string CreateDynamicUrl(VELTELIX.Web.Downloader downloader, string data)
		{
			string s = GetBaseUrl(downloader);
			if (serviceUrl != null)
			{
				string id = Guid.NewGuid().ToString().ToLower();
				HttpContext.Current.Session[GetSessionKey(id)] = data;
				data = id;
			}

			data = string.Format("&dldp={0}", HttpUtility.UrlEncode(data));
			s += data;
			return s;
		}

		/// <summary>
		/// Hands the request straight to a download thread already waiting on this id, or else
		/// stores it for up to five minutes. The waiter entry itself is removed later by
		/// SendDynamicContent, not here.
		/// </summary>
		public void RegisterRequest(Guid id, Type handlerType, string parameter,
			NameValueCollection arguments)
		{
			lock (typeof(DynamicDownloadHandler))
			{
				DynamicDownloadHandler.PendingRequest request = new DynamicDownloadHandler.PendingRequest(id, handlerType, parameter, arguments);
				if (waiters.ContainsKey(id))
				{
					DynamicDownloadHandler.RequestWaiter c = (DynamicDownloadHandler.RequestWaiter)waiters[id];
					c.Deliver(request);
				}
				else
					pendingRequests[id] = request;
				RemoveExpired();
			}
		}

		/// <summary>
		/// Collects the keys first because a Hashtable cannot be changed while it is being
		/// enumerated; callers must hold the type lock.
		/// </summary>
		private void RemoveExpired()
		{
			ArrayList al = new ArrayList();
			foreach (DictionaryEntry de in pendingRequests)
			{
				DynamicDownloadHandler.PendingRequest request = (DynamicDownloadHandler.PendingRequest)de.Value;
				if (request.IsExpired)
					al.Add(de.Key);
			}
			foreach (Guid id in al)
				pendingRequests.Remove(id);
		}

		public override bool IsEnabled()
		{
			return true;
		}

		public override bool RequiresRefresh
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// A URL with neither marker still yields a finished IAsyncResult, so the caller always
		/// gets a non-null result.
		/// </summary>
		public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback callback, object state)
		{
			BrowserProfile browser = new BrowserProfile(context.Request);
			IAsyncResult ar = ProcessUrl(browser, context.Request.RawUrl, context.Response,
				true, callback, state);
			if (ar == null)
				ar = new VirtualUrlRegistry.CompletedAsyncResult();
			return ar;
		}

		/// <summary>
		/// Only results made by ServeDelegate.BeginInvoke are ended; EndInvoke surfaces any
		/// exception thrown by ServeDownload.
		/// </summary>
		public void EndProcessRequest(IAsyncResult ar)
		{
			System.Runtime.Remoting.Messaging.AsyncResult result = ar as System.Runtime.Remoting.Messaging.AsyncResult;
			DynamicDownloadHandler.ServeDelegate serve = result != null ? result.AsyncDelegate as DynamicDownloadHandler.ServeDelegate : null;
			if (serve != null)
				serve.EndInvoke(ar);
		}

		protected override void WriteContent(StyleRequest request, System.Web.HttpResponse response, object state)
		{
			this.ProcessUrl(request.Context, request.HandlerPath, response, false, null, null);
		}

		/// <summary>
		/// "dlp=" is checked before "dldp=", and everything after the marker is taken. Example:
		/// "…&amp;dlp=a%2Fb" gives "a/b". If the session lookup returns null, nothing is served and
		/// the method returns null.
		/// </summary>
		private IAsyncResult ProcessUrl(BrowserProfile browser, string url, HttpResponse response, bool async,
			AsyncCallback callback, object state)
		{
			int i = url.IndexOf("dlp=");
			if (i > 0)
			{
				string f = url.Substring(i + 4);
				f = HttpUtility.UrlDecode(f);
				return StartDownload(browser, true, f, response, async, callback, state);
			}

			i = url.IndexOf("dldp=");
			if (i > 0)
			{
				string id = url.Substring(i + 5);
				id = HttpUtility.UrlDecode(id);
				if (serviceUrl != null)
					id = HttpContext.Current.Session[GetSessionKey(id)] as string;
				if (id != null)
					return StartDownload(browser, false, id, response, async, callback, state);
			}
			return null;
		}

		/// <summary>
		/// In the async case, ServeDownload runs through the delegate's BeginInvoke, which starts
		/// it on a thread-pool thread.
		/// </summary>
		private IAsyncResult StartDownload(BrowserProfile browser, bool file, string data, HttpResponse response, 
			bool async, AsyncCallback callback, object state)
		{
			if (async)
			{
				DynamicDownloadHandler.ServeDelegate serve = new DynamicDownloadHandler.ServeDelegate(ServeDownload);
				return serve.BeginInvoke(browser, file, data, response, callback, state);
			}
			else
			{
				ServeDownload(browser, file, data, response);
				return null;
			}
		}

		private void ServeDownload(BrowserProfile browser, bool file, string data, HttpResponse response)
		{
			if (file)
				this.SendFile(browser, data, response);
			else
				this.SendDynamicContent(browser, data, response);
		}

		/// <summary>
		/// SplitTicket yields a path and an optional download name, and the name falls back to the
		/// file name part of the path. The file is copied in 51200-byte chunks after a
		/// Content-Length taken from its length. Any failure while opening or copying is replaced
		/// by one generic message.
		/// </summary>
		private void SendFile(BrowserProfile browser, string ticket, HttpResponse response)
		{
			string s, s2;
			WebControlAdapter.SplitTicket(ticket, out s, out s2);
			if (s2 == null)
				s2 = Path.GetFileName(s);
			response.Clear();
			response.ClearHeaders();
			response.ClearContent();
			response.ContentType = "application/x-force-download";
			DesignerServices.RuntimeConfig.SetDownloadHeaders(browser, response, s2);
			try
			{
				byte[] array = new byte[51200];
				using (FileStream fileStream = new FileStream(s,
					FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					response.AddHeader("Content-Length",
						fileStream.Length.ToString());
					while (true)
					{
						int num = fileStream.Read(array, 0, array.Length);
						if (num == 0)
							break;
						response.OutputStream.Write(array, 0, num);
					}
				}
			}
			catch
			{
				throw new Exception("The file no longer exists.");
			}
			response.End();
		}

		/// <summary>
		/// The decrypted data is a set of URL-encoded fields joined by '&amp;': a Guid, a type
		/// name, a parameter, then name/value pairs. Example: with 7 fields, (7-3)/2 = 2 pairs are
		/// read from fields 3/4 and 5/6, and an odd trailing field is ignored.
		/// </summary>
		private void SendDynamicContent(BrowserProfile browser, string data, HttpResponse response)
		{
			data = WebControlAdapter.DecryptTicket(data);
			string[] array = data.Split('&');
			for (int i = 0; i < array.Length; i++)
			{
				if (StringHelpers.IsNonEmpty(array[i]))
					array[i] = HttpUtility.UrlDecode(array[i]);
			}
			Guid gUID = new Guid(array[0]);
			string text = array[1];
			// The lookup and the waiter registration happen under one lock, so RegisterRequest
			// cannot arrive between the two steps and be missed.
			if (text.Trim() == string.Empty)
			{
				DynamicDownloadHandler.RequestWaiter waiter = null;
				DynamicDownloadHandler.PendingRequest request = null;
				lock (typeof(DynamicDownloadHandler))
				{
					if (pendingRequests.Contains(gUID))
					{
						request = (DynamicDownloadHandler.PendingRequest)pendingRequests[gUID];
						pendingRequests.Remove(gUID);
					}
					else
					{
						waiter = new DynamicDownloadHandler.RequestWaiter();
						waiters[gUID] = waiter;
					}
				}
				if (waiter != null)
				{
					// The wait happens outside the lock so that RegisterRequest can take the lock
					// and call Deliver. After five minutes without a delivery, request stays null
					// and nothing is sent.
					waiter.TryTake(out request);
					lock (typeof(DynamicDownloadHandler))
					{
						waiters.Remove(gUID);
					}
					waiter.Dispose();
				}
				if (request != null)
					SendDynamicContent(browser, response, request.HandlerType, request.Parameter, request.Arguments);
			}
			else
			{
				Type typeFromHandle = Type.GetType(text);
				string parameter = array[2];
				NameValueCollection arguments = new NameValueCollection();
				for (int i = 0; i < (array.Length - 3) / 2; i++)
					arguments[array[i * 2 + 3]] = array[i * 2 + 4];
				this.SendDynamicContent(browser, response, typeFromHandle, parameter, arguments);
			}
		}

		/// <summary>
		/// handlerType must derive from DynamicDownloadContent, or the cast throws. Reset runs
		/// after Render and before the response is ended.
		/// </summary>
		private void SendDynamicContent(BrowserProfile browser, HttpResponse response, Type handlerType, string parameter,
			NameValueCollection arguments)
		{
			VELTELIX.Web.DynamicDownloadContent dcontent =
				(VELTELIX.Web.DynamicDownloadContent)Activator
					.CreateInstance(handlerType);
			IStateRenderer renderer = dcontent; // Allow access internals
			response.Clear();
			response.ClearHeaders();
			response.ClearContent();
			response.ContentType = "application/x-force-download";
			renderer.Render(browser, response, parameter, arguments);
			renderer.Reset();
			response.End();
		}

		public void NotifyProgress(HttpRequest request, HttpResponse response, string id, int progress,
			NameValueCollection arguments)
		{
			return;
		}

		/// <summary>
		/// Each request expires five minutes after it is built, measured in local time.
		/// </summary>
		private class PendingRequest
		{
			public PendingRequest(Guid id, Type handlerType, string parameter,
				NameValueCollection arguments)
			{
				this.expires = DateTime.Now.AddMinutes(5.0);
				this.id = id;
				this.handlerType = handlerType;
				this.parameter = parameter;
				this.arguments = arguments;
			}

			public bool IsExpired
			{
				get
				{
					return this.expires < DateTime.Now;
				}
			}

			public Type HandlerType
			{
				get
				{
					return this.handlerType;
				}
			}

			public string Parameter
			{
				get
				{
					return this.parameter;
				}
			}

			public NameValueCollection Arguments
			{
				get
				{
					return this.arguments;
				}
			}
			private DateTime expires;

			private Guid id;

			private Type handlerType;

			private string parameter;

			private NameValueCollection arguments;
		}

		/// <summary>
		/// A one-shot handoff: Deliver stores the request before it sets the event, so TryTake
		/// reads the delivered value once the wait succeeds.
		/// </summary>
		private class RequestWaiter : IDisposable
		{
			public RequestWaiter()
			{
			}

			public bool TryTake(out PendingRequest request)
			{
				request = null;
				if (this.signal.WaitOne(new TimeSpan(0, 5, 0), false))
				{
					request = this.request;
					return true;
				}
				return false;
			}

			public void Deliver(DynamicDownloadHandler.PendingRequest request)
			{
				this.request = request;
				this.signal.Set();
			}

			public void Dispose()
			{
				((IDisposable)this.signal).Dispose();
			}

			private DynamicDownloadHandler.PendingRequest request;

			private ManualResetEvent signal = new ManualResetEvent(false);
		}

		/// <summary>
		/// Shared by all instances and keyed by Guid; it must only be touched under lock on
		/// typeof(DynamicDownloadHandler).
		/// </summary>
		private static Hashtable pendingRequests = new Hashtable();

		/// <summary>
		/// Maps a Guid to the RequestWaiter that a download thread is blocked on, under the same
		/// type lock.
		/// </summary>
		private static Hashtable waiters = new Hashtable(); 

		/// <summary>
		/// Matches ServeDownload so that it can be run with BeginInvoke and ended in
		/// EndProcessRequest.
		/// </summary>
		private delegate void ServeDelegate(BrowserProfile bs, bool file, string s, HttpResponse response);
	}
}
