/*
 * Keeps the header name/value pairs of either a request or a response, depending on which
 * constructor was used, and routes certain headers to typed state instead of the plain list. Add,
 * Set and Remove first offer each name to HandleSpecialHeader. Cookie, Set-Cookie, Location and
 * Content-* headers are consumed there. All other headers go through EnsureModifiable and then
 * into the base collection. Modified records that a change went through.
 */
namespace App.Internal {
  internal class HeaderCollection : System.Collections.Specialized.NameValueCollection {
    private App.Internal.NetworkRequest request;
    private VELTELIX.WebBrowser.Response response;
    private string contentEncoding;
    private int contentLength;
    private string contentType;
    private bool modified;
    public bool Modified { get { return modified; } set { modified = value; } }
    internal HeaderCollection(App.Internal.NetworkRequest ownerRequest) { request = ownerRequest; }
    internal HeaderCollection(VELTELIX.WebBrowser.Response ownerResponse) { response = ownerResponse; }

    /// <summary>
    /// Gate for base mutations: throws if the owning request is read-only or the response has
    /// already sent its headers. Otherwise it notifies the response and sets Modified. It runs
    /// before each base call, so a rejected change leaves stored values as they were.
    /// </summary>
    internal void EnsureModifiable() {
      if (request != null && request.IsReadOnly) throw new System.NotSupportedException("This headers collection can not be modified because the associated Request object is readonly.");
      if (response != null) {
        if (response.HeadersSent) throw new System.NotSupportedException("This headers collection can not be modified because the header section of the Response object has already been sent.");
        response.OnHeadersChanged();
      }
      Modified = true;
    }
    /// <summary>
    /// Setting the base IsReadOnly flag makes the later base mutations reached by Add, Set, Remove
    /// or Clear throw NotSupportedException.
    /// </summary>
    public void MakeReadOnly() { Modified = false; this.IsReadOnly = true; }
    public override void Clear() { EnsureModifiable(); base.Clear(); }
    public override void Add(string name, string value) {
      // A true result means the header was absorbed into cookies, the redirect or the content
      // fields, so nothing is stored under that name.
      if (HandleSpecialHeader(HeaderOperation.Add, name, value)) return;
      EnsureModifiable(); base.Add(name, value);
    }
    public override void Set(string name, string value) {
      if (HandleSpecialHeader(HeaderOperation.Set, name, value)) return;
      EnsureModifiable(); base.Set(name, value);
    }
    public override void Remove(string name) {
      if (HandleSpecialHeader(HeaderOperation.Remove, name, null)) return;
      EnsureModifiable(); base.Remove(name);
    }
    // A request's Cookie header reads its Cookies, as setting or removing it changes them (HandleSpecialHeader).
    public override string Get(string name) {
      // Each cookie's ToString is joined with "; ", and an empty cookie list yields null rather
      // than an empty string.
      if (request == null || name == null || name.ToLower() != "cookie") return base.Get(name);
      var sb = new System.Text.StringBuilder();
      for (int i = 0; i < request.Cookies.Count; i++) sb.Append(i > 0 ? "; " : "").Append(request.Cookies[i].ToString());
      return sb.Length > 0 ? sb.ToString() : null;
    }
    enum HeaderOperation {
      Add, Set,
      Remove,
    }
    /// <summary>
    /// Matches by lowering the name, and a null name matches nothing and returns false. Cookie
    /// applies only to a request, Set-Cookie and Location only to a response, and the content
    /// headers to either.
    /// </summary>
    private bool HandleSpecialHeader(HeaderOperation operation, string name, string value) {
      string lowerName = name;
      if (lowerName != null) lowerName = name.ToLower();
      if (request != null) {
        if (lowerName == "cookie") {
          switch(operation) {
            case HeaderOperation.Add:
            case HeaderOperation.Set: {
              // Add and Set both merge the parsed cookies into the request's list without dropping
              // existing ones; only Remove clears them.
              var cookies = new VELTELIX.WebEngine.CookieCollection(value, false);
              foreach (string key in cookies) {
                var cookie = cookies[key];
                request.Cookies.Add(cookie);
              }
              break;
            }
            case HeaderOperation.Remove: request.Cookies.Clear(); break;
          }
          return true;
        }
      }
      if (response != null) {
        if (lowerName == "set-cookie") {
          switch(operation) {
            case HeaderOperation.Add:
            case HeaderOperation.Set: {
              var cookie = VELTELIX.WebEngine.Cookie.Parse(value);
              response.Cookies.Add(cookie);
              break;
            }
            case HeaderOperation.Remove: response.Cookies.Clear(); break;
          }
          return true;
        } else if (lowerName == "location") {
          switch(operation) {
            case HeaderOperation.Add:
            case HeaderOperation.Set: response.RedirectLocation = value; break;
            case HeaderOperation.Remove: response.RedirectLocation = null; break;
          }
          return true;
        }
      }
      if (lowerName == "content-encoding") {
        switch(operation) {
          case HeaderOperation.Add:
          case HeaderOperation.Set: ContentEncoding = value; break;
          case HeaderOperation.Remove: ContentEncoding = null; break;
        }
        return true;
      } else if (lowerName == "content-length") {
        switch(operation) {
          case HeaderOperation.Add:
          // An unparseable value such as "abc" leaves len at 0, so it is stored as length zero
          // rather than failing.
          case HeaderOperation.Set: { int len = 0; int.TryParse(value, out len); ContentLength = len; break; }
          case HeaderOperation.Remove: ContentLength = 0; break;
        }
        return true;
      } else if (lowerName == "content-type") {
        switch(operation) {
          case HeaderOperation.Add:
          case HeaderOperation.Set: ContentType = value; break;
          case HeaderOperation.Remove: ContentType = null; break;
        }
        return true;
      }
      return false;
    }
    public string ContentEncoding {
      get { return contentEncoding; }
      set {
        // Assigning the current value is a no-op and skips EnsureModifiable.
        if (contentEncoding != value) {
          EnsureModifiable(); contentEncoding = value;
        }
      }
    }
    public string ContentType {
      get { return contentType; }
      set {
        if (contentType != value) {
          contentType = value;
          if (value != null) {
            if (response != null) {
              // For a response, "text/html; charset=utf-8" splits so that parts[1] trims to
              // "charset=utf-8". ContentType then becomes "text/html" and the encoding field
              // becomes "utf-8", written directly rather than through the ContentEncoding setter.
              // Only the first parameter is examined.
              var parts = value.Split(';');
              if (parts.Length > 1) {
                string newType = parts[0];
                parts = parts[1].Trim().Split('=');
                if (parts.Length > 1) {
                  if (string.Compare(parts[0].Trim(), "charset", true) == 0) {
                    contentType = newType;
                    contentEncoding = parts[1].Trim();
                  }
                }
              }
            }
          }
          EnsureModifiable();
        }
      }
    }
    public int ContentLength {
      get { return contentLength; }
      set { if (contentLength != value) { EnsureModifiable(); contentLength = value; } }
    }
  }
}
