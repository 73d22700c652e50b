/*
 * Lazily reaches the PieceInfo dictionary of a parent, creating it and its VALVAFEN sub-dictionary
 * when absent, and wraps that sub-dictionary in the requested private-data type, cached after the
 * first success.
 */
namespace Pdf.Internal
{
	internal class PieceInfoHolder<T> : DictionaryBackedObject<PdfDictionary> where T : PrivateDataBase
	{
		public T PrivateData
		{
			get
			{
				if (this.privateData == null)
				{
					PdfDictionary pieceInfo = this.GetOrCreate(true);
					PdfDictionary data = pieceInfo.GetDictionary<PdfDictionary>("VALVAFEN", false);
					bool isNew = false;
					if (data == null)
					{
						data = new PdfDictionary();
						pieceInfo["VALVAFEN"] = data;
						isNew = true;
					}
					// Create yields null for unsupported T, so privateData stays null and later
					// reads repeat this lookup.
					this.privateData = (PrivateDataBase.Create<T>(data, isNew) as T);
				}
				return this.privateData;
			}
		}

		public PieceInfoHolder(PdfDictionary parent) : base(parent, "PieceInfo")
		{
		}

		private T privateData;
	}
}
