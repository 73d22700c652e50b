/*
 * Wraps one entry of a parent PDF dictionary, resolving it at construction and creating and
 * storing a fresh T there only when a caller asks with create set.
 */
using System;

namespace Pdf.Internal
{
	internal class DictionaryBackedObject<T> where T : PdfObject2, new()
	{
		protected T GetOrCreate(bool create)
		{
			if (this.value == null && create)
			{
				this.value = Activator.CreateInstance<T>();
				this.parent[this.key] = this.value;
			}
			return this.value;
		}

		public DictionaryBackedObject(PdfDictionary parent, string key)
		{
			this.key = key;
			this.parent = parent;
			// An entry missing or of another type leaves value null, so GetOrCreate(true) then
			// writes a new T over that key.
			this.value = (parent[key].Resolved as T);
		}

		private string key;

		private PdfDictionary parent;

		private T value;
	}
}
