/*
 * Holds one piece of request body data: a file path, an in-memory byte array, or bytes kept on the
 * browser side and reached through a proxy key. Remote bytes are fetched on first use with a
 * GetPostData message and cached in rawData. TryParseFormData must run before SetFormField or
 * RemoveFormField, since only it creates formFields. Field edits clear the cached encoding, so
 * Data and WriteTo rebuild it. WriteTo serializes the item as a type tag followed by a payload
 * that depends on the type.
 */
namespace VELTELIX.WebBrowser {
  public class PostDataItem {
    private PostDataItemType type;
    private string filePath;
    private WebView webView;
    private App.Internal.BrowserObjectProxy proxy;
    private int dataLength;
    private byte[] rawData;
    private bool isFormData;
    private System.Collections.Specialized.NameValueCollection formFields;
    private byte[] formDataBytes;
    internal PostDataItem(WebView view, int length, App.Internal.BrowserObjectProxy objectProxy) {
      webView = view;
      proxy = objectProxy;
      // A negative length marks a proxy item of unknown size: -1 gives Unknown, while 0 gives
      // Byte.
      type = length >= 0 ? PostDataItemType.Byte : PostDataItemType.Unknown;
      dataLength = length;
    }
    internal PostDataItem() {
      type = PostDataItemType.Empty;
    }
    public PostDataItem(string fileName) {
      filePath = fileName;
      type = PostDataItemType.File;
    }
    public PostDataItem(byte[] data) {
      rawData = data;
      type = PostDataItemType.Byte;
    }

    internal void WriteTo(Host.Internal.TypedRecordHandle writer) {
      writer.WriteInt((int)type);
      if (type == PostDataItemType.File) {
        writer.WriteString(filePath, false);
      } else if (type == PostDataItemType.Byte) {
        var data = rawData;
        // With no local bytes but a proxy, it writes -1 in place of a length and then the proxy
        // key, so the bytes are not fetched here.
        if (data == null && proxy != null) {
          writer.WriteInt(-1);
          proxy.Key.WriteTo(writer);
        } else {
          // Parsed form fields take precedence over the raw bytes, and their encoding stays cached
          // until a field changes.
          if (isFormData) {
            if (formDataBytes == null) formDataBytes = BuildFormData(formFields);
            data = formDataBytes;
          }
          // Null data is written as length 0 with no bytes.
          if (data == null) writer.WriteInt(0);
          else { writer.WriteInt(data.Length); writer.WriteBytes(data); }
        }
      } else {
        // Empty and Unknown items write only the tag, plus the proxy key when there is one.
        if (proxy != null) proxy.Key.WriteTo(writer);
      }
    }
    public PostDataItemType Type {
      get { return type; }
    }
    public string FileName {
      get {
        if (type == PostDataItemType.File) return filePath;
        else return null;
      }
    }
    public int DataLength {
      get {
        // The file size is read at call time, and a missing file reports 0.
        if (filePath != null) return System.IO.File.Exists(filePath) ? (int)new System.IO.FileInfo(filePath).Length : 0;
        if (rawData != null) return rawData.Length;
        // A proxy item that has not been fetched reports the length given to the constructor.
        if (type == PostDataItemType.Byte) return dataLength;
        return 0;
      }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public byte[] Data {
      get {
        if (type != PostDataItemType.Byte) return null;
        if (isFormData) {
          if (formDataBytes == null) formDataBytes = BuildFormData(formFields);
          return formDataBytes;
        }
        return GetRawData();
      }
    }
    private byte[] GetRawData() {
      if (type == PostDataItemType.Byte) {
        if (rawData == null && proxy != null) {
          // The reply is read as a length followed by that many bytes and cached. If there is no
          // reply, rawData stays null and the next call asks again.
          var writer = new Host.Internal.TypedRecordHandle(Host.Internal.ObjectKind.GetPostData);
          proxy.Key.WriteTo(writer);
          var reader = webView.SendMessage(writer, true);
          if (reader != null) {
            int length = reader.ReadInt();
            rawData = reader.ReadBytes(length);
          }
        }
        return rawData;
      }
      return null;
    }
    internal bool TryParseFormData() {
      // A non-null formFields means parsing was already tried, so a failed parse is not retried.
      if (formFields == null) {
        formFields = new System.Collections.Specialized.NameValueCollection();
        var data = GetRawData();
        // Any exception leaves isFormData false. For example, "a=1&b" has a part without '=', so
        // Substring(0, -1) throws.
        try {
          isFormData = ParseFormData(data, formFields);
        } catch { }
      }
      return isFormData;
    }
    internal void SetFormField(string name, string value) { formDataBytes = null; formFields[name] = value; }
    internal void RemoveFormField(string name) { formDataBytes = null; formFields.Remove(name); }
    private static bool ParseFormData(byte[] data, System.Collections.Specialized.NameValueCollection fields) {
      string text = System.Text.Encoding.UTF8.GetString(data);
      // An empty body counts as form data with no fields.
      if (text.Length == 0) return true;
      if (text.IndexOf('=') < 0) return false;
      string[] parts = text.Split(new char[] { '&' });
      foreach (var part in parts) {
        // For example, "a=1&b=x%20y" adds a→"1" and b→"x y".
        int pos = part.IndexOf('=');
        string key = System.Net.WebUtility.UrlDecode(part.Substring(0, pos));
        string value = System.Net.WebUtility.UrlDecode(part.Substring(pos + 1));
        fields.Add(key, value);
      }
      return true;
    }
    private static byte[] BuildFormData(System.Collections.Specialized.NameValueCollection fields) {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      for (int i = 0; i < fields.Count; i++) {
        string k = fields.Keys[i];
        // Each value of a repeated key becomes its own pair. A key with no values gets a single
        // null, which encodes as "key=".
        foreach (string v in fields.GetValues(i) ?? new string[] { null }) {
          if (sb.Length > 0) sb.Append("&");
          sb.Append(System.Net.WebUtility.UrlEncode(k));
          sb.Append("=");
          sb.Append(System.Net.WebUtility.UrlEncode(v));
        }
      }
      return System.Text.Encoding.UTF8.GetBytes(sb.ToString());
    }
  }
}
