namespace Pdf.Internal
{
	internal struct TextRun
	{
		public int Start;
		public int Length;
		public int Style;
		public string Text;
		// A character of an encoded text (EncodedText.MoveNext): character code, raw code bytes.
		public int CharCode;
		public int RawCode;
		public int ByteLength;
		public int Code { get { return RawCode; } }
		public int ByteCount { get { return ByteLength; } }
	}
}
