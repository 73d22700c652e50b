using System;
using System.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf.Drawing
{
    // What annotations and form fields use of a rectangle (their Rect entries).
    public partial class PdfRectangle
    {
        // Reads a rectangle entry of a dictionary; null when it is missing (an exception if required).
        internal static PdfRectangle FromDictionary(PdfDictionary dictionary, string key, bool required)
        {
            PdfArray array = dictionary.GetDictionary<PdfArray>(key, required);
            if (array == null || array.Count < 4) return null;
            PdfRectangle rect = new PdfRectangle(array.ToFloatArray());
            rect.Normalize();
            return rect;
        }

        // The lower-left corner.
        public PdfPoint Location
        {
            get { return new PdfPoint(Left, Bottom); }
        }

        public float X2
        {
            get { return Right; }
        }

        public float Y2
        {
            get { return Top; }
        }

        // Orders the corners so that Left <= Right and Bottom <= Top.
        internal void Normalize()
        {
            float left = Math.Min(Left, Right), right = Math.Max(Left, Right);
            float bottom = Math.Min(Bottom, Top), top = Math.Max(Bottom, Top);
            Left = left;
            Right = right;
            Bottom = bottom;
            Top = top;
        }

        // A rectangle given as position and size (a negative size extends the other way).
        public static implicit operator PdfRectangle(RectangleF rect)
        {
            PdfRectangle result = new PdfRectangle(rect.Left, rect.Top, rect.Right, rect.Bottom);
            result.Normalize();
            return result;
        }
    }
}
