namespace Pdf.Internal
{
    // The number and generation of an indirect PDF object ("12 0 obj", "12 0 R").
    public class PdfObjectKey
    {
        // Object number.
        internal int Number;

        // Generation number.
        internal int Generation;

        public PdfObjectKey(int number, int generation)
        {
            this.Number = number;
            this.Generation = generation;
        }

        public override bool Equals(object obj)
        {
            PdfObjectKey other = obj as PdfObjectKey;
            return other != null && other.Number == this.Number && other.Generation == this.Generation;
        }

        public override int GetHashCode()
        {
            return (this.Number * 397) ^ this.Generation;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", this.Number, this.Generation);
        }
    }
}
