/*
 * Holds display pairs: NameValuePair stores a name and a value, and NameValueGroup wraps a named
 * array of pairs and flattens it into "name|value" strings for callers.
 */
namespace App.Internal {
	internal class NameValuePair {
		private string name;
		private string value;

		public NameValuePair(string text, string value) {
			name=text;
			this.value=value;
		}

		/// <summary>
		/// The numeric id becomes the name through ResourceRegistry.FormatId before the two-string
		/// constructor runs.
		/// </summary>
		public NameValuePair(int rsId, string value) : this(ResourceRegistry.FormatId(rsId), value){
		}

		public NameValuePair(string text) : this(text,text) {
		}

		public string Name {
			get {return name;}
		}

		public string Value {
			get {return value;}
		}

		public override string ToString() {
			return Name+"|"+Value;
		}
	}

	internal class NameValueGroup {
		private string name;
		private NameValuePair [] items;

		public NameValueGroup(string name, params NameValuePair [] items) {
			this.name = name;
			this.items = items;
		}

		public string Name {
			get {return name;}
		}

		public string[] GetItemStrings() {
			string [] r = new string[items.Length];
			for (int i=0; i<r.Length; i++) {
				r[i]=items[i].ToString();
			}
			return r;
		}
	}
}
