/*
 * Holds a read-only record of an image placed on a given page at an X, Y position, which is set
 * once in the constructor and exposed through getters.
 */
namespace Pdf.Internal
{
    internal class PdfImagePlacement
    {
        /// <summary>
        /// Page index and coordinates are stored as given, with no range checks.
        /// </summary>
        int _PageIndex;
        float _X;
        float _Y;
        VELTELIX.Pdf.Drawing.PdfImage _Image;
        public PdfImagePlacement(int page_index,float x,float y,VELTELIX.Pdf.Drawing.PdfImage img)
        {
            _PageIndex=page_index;
            _X=x;
            _Y=y;
            _Image=img;
        }
        public int PageIndex{
            get{return _PageIndex;}
        }
        public float X{
            get{return _X;}
        }
        public float Y{
            get{return _Y;}
        }
        public VELTELIX.Pdf.Drawing.PdfImage Image{
            get{return _Image;}
        }
    }
}
