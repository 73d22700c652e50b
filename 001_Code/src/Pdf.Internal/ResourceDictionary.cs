/*
 * Named lookups into a resource sub-dictionary of a parent, where reads never create it and writes
 * create it on demand.
 */
namespace Pdf.Internal
{
	internal class ResourceDictionary : DictionaryBackedObject<PdfDictionary>
	{
		protected PdfObject2 this[string name]
		{
			get
			{
				PdfDictionary dictionary = this.GetOrCreate(false);
				if (dictionary == null)
				{
					// A missing sub-dictionary reads as null for every name, without adding it to
					// the parent.
					return null;
				}
				return dictionary[name].Resolved;
			}
			set
			{
				PdfDictionary dictionary = this.GetOrCreate(true);
				dictionary[name] = value;
			}
		}

		public ResourceDictionary(PdfDictionary parent, string key) : base(parent, key)
		{
		}
	}
}
