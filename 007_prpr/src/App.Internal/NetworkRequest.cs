/*
 * Holds one network request decoded from a host record and writes back only the parts that were
 * changed. The second constructor reads the fields in a fixed order. It then clears the Modified
 * flags on headers and post data, so the decoded values do not count as edits. The Url and Method
 * setters pass through CheckReadOnly and set change flags. WriteTo later emits one tagged section
 * for each changed part and ends with RequestPart.None.
 */
using System;
using System.Text;
using VELTELIX.WebBrowser;

namespace App.Internal
{
	internal class NetworkRequest
	{
		public NetworkRequest()
		{
			this.method = "GET";
		}

		/// <summary>
		/// Translates the record's ResourceKind into the public ResourceType; any kind not listed,
		/// including out-of-range values read from the record, becomes ResourceType.Unknown.
		/// </summary>
		internal static ResourceType ToResourceType(ResourceKind kind)
		{
			switch (kind)
			{
			case ResourceKind.MainFrame:
				return ResourceType.MainFrame;
			case ResourceKind.SubFrame:
				return ResourceType.SubFrame;
			case ResourceKind.StyleSheet:
				return ResourceType.StyleSheet;
			case ResourceKind.Script:
				return ResourceType.Script;
			case ResourceKind.Image:
				return ResourceType.Image;
			case ResourceKind.Font:
				return ResourceType.Font;
			case ResourceKind.Object:
				return ResourceType.Object;
			case ResourceKind.Media:
				return ResourceType.Media;
			case ResourceKind.Favicon:
				return ResourceType.Favicon;
			case ResourceKind.XmlHttpRequest:
				return ResourceType.XMLHttpRequest;
			default:
				return ResourceType.Unknown;
			}
		}

		public NetworkRequest(WebView host, Host.Internal.RecordEnvelope reader)
		{
			this.requestId = reader.ReadLong();
			// Kept in a local and stored only at the end, so IsReadOnly reports false while the
			// rest of the record is parsed.
			bool readOnly = reader.ReadBool();
			this.url = reader.ReadString();
			this.baseUrl = reader.ReadString();
			this.method = reader.ReadString();
			this.resourceKind = (ResourceKind)reader.ReadInt();
			string referrer = reader.ReadString();
			this.headerOptions = reader.ReadInt();
			// Each header is a name/value pair preceded by a true flag, and a false flag ends the
			// list.
			while (reader.ReadBool())
			{
				string name = reader.ReadString();
				string value = reader.ReadString();
				// The Cookie header goes into the cookie collection instead of Headers, and
				// WriteTo rebuilds it from the cookies.
				if (name == "Cookie")
				{
					this.cookies = new VELTELIX.WebEngine.CookieCollection(value, this.isReadOnly);
				}
				else
				{
					this.Headers.Add(name, value);
				}
			}
			// The referrer is its own field and becomes a Referer header here; a null or empty
			// referrer adds nothing.
			if (!string.IsNullOrEmpty(referrer))
			{
				this.Headers.Add("Referer", referrer);
			}
			// Clearing Modified keeps the decoded headers from counting as a change, so WriteTo
			// skips the header section unless they are edited later.
			if (this.headers != null)
			{
				this.headers.Modified = false;
			}
			// Post data is an item count followed by that many items; a count of zero or less
			// leaves postData null.
			int num = reader.ReadInt();
			if (num > 0)
			{
				this.postData = new PostDataCollection(this);
				int num2 = 0;
				while (num2 < num)
				{
					PostDataItemType postDataItemType = (PostDataItemType)reader.ReadInt();
					PostDataItem postDataItem = null;
					if (postDataItemType == PostDataItemType.File)
					{
						string filePath = reader.ReadString();
						postDataItem = new PostDataItem(filePath);
					}
					else
					{
						// A non-file item carries an int and a key, and GetOrCreate resolves that
						// key to a proxy object for this host.
						int num3 = reader.ReadInt();
						RequestKey key = new RequestKey(reader);
						BrowserObjectProxy data = BrowserObjectProxy.GetOrCreate(host, key, null);
						postDataItem = new PostDataItem(host, num3, data);
					}
					this.postData.Add(postDataItem);
					num2++;
				}
				this.postData.Modified = false;
			}
			this.isReadOnly = readOnly;
		}

		public long RequestId
		{
			get
			{
				return this.requestId;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return this.isReadOnly;
			}
		}

		/// <summary>
		/// Guards the Url and Method setters, which throw once the request was decoded as
		/// read-only.
		/// </summary>
		private void CheckReadOnly()
		{
			if (this.IsReadOnly)
			{
				throw new Exception("This Request object can not be modified.");
			}
		}

		public string Url
		{
			get
			{
				return this.url;
			}
			set
			{
				this.CheckReadOnly();
				// Assigning the current value leaves urlChanged false, so an unchanged URL is not
				// written back.
				if (this.url != value)
				{
					this.url = value;
					this.urlChanged = true;
				}
			}
		}

		public string BaseUrl
		{
			get
			{
				return this.baseUrl;
			}
		}

		public string Method
		{
			get
			{
				return this.method;
			}
			set
			{
				this.CheckReadOnly();
				if (this.method != value)
				{
					this.method = value;
					this.methodChanged = true;
				}
			}
		}

		public ResourceType ResourceType
		{
			get
			{
				return NetworkRequest.ToResourceType(this.resourceKind);
			}
		}

		/// <summary>
		/// Created on first access; a request whose headers are never touched keeps the field null,
		/// and WriteTo then tests only the cookies.
		/// </summary>
		public HeaderCollection Headers
		{
			get
			{
				if (this.headers == null)
				{
					this.headers = new HeaderCollection(this);
				}
				return this.headers;
			}
		}

		public PostDataCollection PostData
		{
			get
			{
				if (this.postData == null)
				{
					this.postData = new PostDataCollection(this);
				}
				return this.postData;
			}
		}

		public VELTELIX.WebEngine.CookieCollection Cookies
		{
			get
			{
				if (this.cookies == null)
				{
					this.cookies = new VELTELIX.WebEngine.CookieCollection(this.isReadOnly);
				}
				return this.cookies;
			}
		}

		/// <summary>
		/// URL and method are written together when either one changed, and RequestPart.None closes
		/// the record even when nothing changed.
		/// </summary>
		internal void WriteTo(Host.Internal.TypedRecordHandle writer)
		{
			if (this.urlChanged || this.methodChanged)
			{
				writer.WriteInt((int)RequestPart.Url);
				writer.WriteString(this.url, false);
				writer.WriteString(this.method, false);
			}
			// The count must match the pairs that follow: every plain header key plus one each for
			// Content-Type, a positive Content-Length, Content-Encoding and a non-empty cookie
			// set. For example, two keys, a Content-Type and one cookie give 4.
			if ((this.headers != null && this.headers.Modified) || this.CookiesModified())
			{
				writer.WriteInt((int)RequestPart.Headers);
				string[] array = (this.headers == null) ? new string[0] : this.headers.AllKeys;
				int num = array.Length;
				if (this.cookies != null && this.cookies.Count > 0)
				{
					num++;
				}
				if (this.headers != null && this.headers.ContentType != null)
				{
					num++;
				}
				if (this.headers != null && this.headers.ContentLength > 0)
				{
					num++;
				}
				if (this.headers != null && this.headers.ContentEncoding != null)
				{
					num++;
				}
				writer.WriteInt(num);
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					string text2 = this.headers[text];
					writer.WriteString(text, false);
					writer.WriteString(text2, false);
				}
				if (this.headers != null && this.headers.ContentType != null)
				{
					writer.WriteString("Content-Type", false);
					writer.WriteString(this.headers.ContentType, false);
				}
				if (this.headers != null && this.headers.ContentLength > 0)
				{
					writer.WriteString("Content-Length", false);
					writer.WriteString(this.headers.ContentLength.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
				}
				if (this.headers != null && this.headers.ContentEncoding != null)
				{
					writer.WriteString("Content-Encoding", false);
					writer.WriteString(this.headers.ContentEncoding, false);
				}
				// All cookies are joined with ';' into one Cookie header value.
				if (this.cookies != null && this.cookies.Count > 0)
				{
					StringBuilder stringBuilder = new StringBuilder();
					for (int j = 0; j < this.cookies.Count; j++)
					{
						VELTELIX.WebEngine.Cookie cookie = this.cookies[j];
						if (stringBuilder.Length > 0)
						{
							stringBuilder.Append(";");
						}
						stringBuilder.Append(cookie.Serialize(false));
					}
					writer.WriteString("Cookie", false);
					writer.WriteString(stringBuilder.ToString(), false);
				}
				// The header options read in the constructor are echoed back unchanged after the
				// pairs.
				writer.WriteInt(this.headerOptions);
			}
			if (this.postData != null && this.postData.Modified)
			{
				writer.WriteInt((int)RequestPart.PostData);
				writer.WriteInt(this.postData.Count);
				for (int k = 0; k < this.postData.Count; k++)
				{
					this.postData[k].WriteTo(writer);
				}
			}
			writer.WriteInt((int)RequestPart.None);
		}

		/// <summary>
		/// Reports a change when the collection itself changed or when any cookie, looked up by a
		/// name the collection enumerates, is flagged as modified; a null collection means no
		/// change.
		/// </summary>
		private bool CookiesModified()
		{
			if (this.cookies == null)
			{
				return false;
			}
			if (this.cookies.HasChanges())
			{
				return true;
			}
			foreach (object obj in this.cookies)
			{
				string name = (string)obj;
				VELTELIX.WebEngine.Cookie cookie = this.cookies[name];
				if (cookie.isModified)
				{
					return true;
				}
			}
			return false;
		}

		private long requestId;

		private bool isReadOnly;

		private ResourceKind resourceKind;

		private string url;

		private string baseUrl;

		private bool urlChanged;

		private string method;

		private bool methodChanged;

		private HeaderCollection headers;

		private int headerOptions;

		private PostDataCollection postData;

		private VELTELIX.WebEngine.CookieCollection cookies;

		/// <summary>
		/// Section tags for WriteTo: None is 0 and ends the record, and Url, Headers and PostData
		/// follow as 1, 2 and 3.
		/// </summary>
		private enum RequestPart
		{
			None,
			Url,
			Headers,
			PostData
		}
	}
}
