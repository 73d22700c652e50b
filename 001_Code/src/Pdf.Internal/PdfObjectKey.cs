namespace Pdf.Internal
{
    // The number and generation of an indirect PDF object ("12 0 obj", "12 0 R").
    public class PdfObjectKey
    {
        // Object number.
        internal int mumg;

        // Generation number.
        internal int lixe;

        public PdfObjectKey(int number, int generation)
        {
            this.mumg = number;
            this.lixe = generation;
        }

        public override bool Equals(object obj)
        {
            PdfObjectKey other = obj as PdfObjectKey;
            return other != null && other.mumg == this.mumg && other.lixe == this.lixe;
        }

        public override int GetHashCode()
        {
            return (this.mumg * 397) ^ this.lixe;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", this.mumg, this.lixe);
        }
    }
}
