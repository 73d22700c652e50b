using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
    //====================================================================
    // Pdf.Internal.GdiFontLoader
    // Creates font objects from PDF font entries and loads system fonts
    // through GDI, keeping both in caches.
    //====================================================================
    internal class GdiFontLoader
    {
        //-------------------------------------------------
        // Some P/Invoke stuff
        //-------------------------------------------------
        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        [DllImport("gdi32.dll", SetLastError = true)]
        static extern int GetFontData(IntPtr hdc, uint dwTable, uint dwOffset, [Out] byte[] pvBuffer, int cbData);

        [DllImport("gdi32.dll")]
        static extern IntPtr SelectObject(IntPtr hDc, IntPtr hObject);

        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        //--------------------------------------------------
        // Font info
        private static Dictionary<PdfDictionary, PdfFontBase> loadedFonts =
            new Dictionary<PdfDictionary, PdfFontBase>();

        // Order in which font entries were loaded
        private static List<PdfDictionary> loadedFontOrder = new List<PdfDictionary>();

        //--------------------------------------------------
        // Font extractor collections
        // for embedded font
        private static Dictionary<FontSpecification, FontMetrics> systemFonts =
            new Dictionary<FontSpecification, FontMetrics>();

        // Default font stream names
        private static ObjectSet<string> defaultFontNames = new ObjectSet<string>();

        //------------------------------------------------
        // ctor:
        public GdiFontLoader()
        {
        }

        //----------------------------------------------------
        // LoadCachedProgram
        //----------------------------------------------------
        public static PdfFontBase LoadCachedProgram(PdfDictionary fontEntry)
        {
            lock (typeof(GdiFontLoader))
            {
                PdfFontBase font = null;
                if (!loadedFonts.TryGetValue(fontEntry, out font))
                {
                    font = CreateFont(fontEntry);
                    loadedFonts[fontEntry] = font;
                    loadedFontOrder.Add(fontEntry);
                    if (loadedFonts.Count >= 80)
                    {
                        for (int i = 0; i < 30; i++)
                        {
                            loadedFonts.Remove(loadedFontOrder[i]);
                        }
                        loadedFontOrder.RemoveRange(0, 30);
                    }
                }

                return font;
            }
        }

        //----------------------------------------------------
        // LoadCachedFont
        // Get the font for specified font key
        //----------------------------------------------------
        public static FontMetrics LoadCachedFont(FontSpecification fontKey)
        {
            lock (typeof(GdiFontLoader))
            {
                // Support embedded default font
                if (defaultFontNames.Contains(fontKey.FamilyName))
                {
                    fontKey = new FontSpecification(
                        fontKey.FamilyName, false, false, true
                        );
                }

                FontMetrics font = null;
                if (!systemFonts.TryGetValue(fontKey, out font))
                {
                    // Load the font from system and put it into cache
                    font = LoadSystemFont(fontKey);
                    systemFonts[fontKey] = font;
                }

                return font;
            }
        }

        //----------------------------------------------------
        // CreateFont
        // Extract a font from PDF
        //----------------------------------------------------
        private static PdfFontBase CreateFont(PdfDictionary fontEntry)
        {
            PdfFontBase font = null;
            if (fontEntry.TypeName != "Font") throw new Exception();

            string subType = fontEntry.GetString("Subtype");
            if (subType == "Type1")
            {
                font = new Type1Font(fontEntry);
            }
            else if (subType == "TrueType")
            {
                font = new TrueTypeFont(fontEntry);
            }
            else if (subType == "Type3")
            {
                font = new Type3Font(fontEntry);
            }
            else if (subType == "Type0")
            {
                PdfDictionary descendantEntry = CidFontBase.GetDescendantFont(fontEntry);
                subType = descendantEntry.GetString("Subtype");

                if (subType == "CIDFontType0")
                {
                    font = new CidFontBasic(fontEntry);
                }
                else if (subType == "CIDFontType2")
                {
                    font = new DefaultTextStyle(fontEntry);
                }
            }

            return font;
        }

        private static FontMetrics LoadSystemFont(FontSpecification fontKey)
        {
            // Try loading from font directory
            FontProgram file = null;
            if (!fontKey.IsUnderlined)
            {
                file = FontProgram.FromSpecification(fontKey);
            }

            if (file != null)
            {
                return new FontMetrics(new Type1Font(file));
            }

            // Try loading from GDI
            Font font = fontKey.ToFont(20);
            try
            {
                IntPtr hFont = font.ToHfont();
                byte[] fntData = null;
                try
                {
                    // Try loading in TTC mode
                    bool isTtc = false;
                    fntData = GetGdiFontData(hFont, ref isTtc);

                    // Try loading TTF directly
#if HTMLTOPDF // font data of TrueType collections is taken from an HTML conversion
                    if (isTtc) fntData = ExtractFontData(fontKey);
#endif

                    if (fntData == null)
                        throw new Exception(
                            "Failed to get font data for font " + fontKey.FamilyName
                            );

                    // Parse the table entry
                    return ParseFontData(fontKey, fntData);
                }
                finally
                {
                    DeleteObject(hFont);
                }
            }
            finally
            {
                // Release the font
                if (font != null)
                    font.Dispose();
            }
        }

        private static byte[] GetGdiFontData(IntPtr hFont, ref bool isTTCs)
        {
            byte[] fntData = null;

            IntPtr hdc = GetDC(IntPtr.Zero);
            IntPtr oldFnt = SelectObject(hdc, hFont);

            try
            {
                //Check fo TTC file;
                int ttclen = GetFontData(
                    hdc, (uint)'f' << 24 | (uint)'c' << 16 | (uint)'t' << 8 | (uint)'t', 0, null, 0
                    );
                if (ttclen == -0x3fffffde)
                {
                    isTTCs = true;
                    return null;
                }
                else if (ttclen == -1)
                {
                    ttclen = GetFontData(hdc, 0, 0, null, 0);
                    fntData = new byte[ttclen];
                    GetFontData(hdc, 0, 0, fntData, ttclen);
                }
                else
                {
                    // Try to retrieve TrueType collection data
                    fntData = new byte[ttclen];
                    GetFontData(
                        hdc,
                        (uint)'f' << 24 | (uint)'c' << 16 | (uint)'t' << 8 | (uint)'t',
                        0,
                        fntData,
                        ttclen
                        );
                }
            }
            finally
            {
                SelectObject(hdc, oldFnt);
                ReleaseDC(IntPtr.Zero, hdc);
            }

            return fntData;
        }

        //----------------------------------------------
        // ExtractFontData
        // Get font data by converting HTML that uses
        // the font and then extracting the embedded
        // font file from the result.
        //----------------------------------------------
#if HTMLTOPDF
        private static byte[] ExtractFontData(FontSpecification fontKey)
        {
            // Create the html
            PdfDocument document = new PdfDocument();
            document.IsFontScratch = true;

            HtmlToPdfOptions options = new HtmlToPdfOptions();
            options.KeepWholeFonts = true;
            string html = "<p style=\"" + fontKey.ToCss() + "\">font extractor</p>";
            HtmlToPdf.ConvertHtml(html, document, options);

            // Retrieve the font file
            PdfDocumentCore pfd = document.GetCore();
            foreach (PdfObject2 ed in pfd.GetObjects())
            {
                PdfDictionary fontDescriptor = ed as PdfDictionary;
                if (fontDescriptor != null &&
                    fontDescriptor.TypeName == "FontDescriptor")
                {
                    PdfStream stream = fontDescriptor.GetDictionary<PdfStream>("FontFile2");
                    if (stream != null)
                        return stream.DecodedData;
                }
            }

            return null;
        }

#endif

        private static FontMetrics ParseFontData(FontSpecification fontKey, byte[] fntData)
        {
            OpenTypeFont efont = null;
            MemoryStream stream = new MemoryStream(fntData);
            BigEndianReader tagReader = new BigEndianReader(stream);
            string signature = tagReader.ReadTag(4);
            if (signature != "ttcf")
            {
                efont = new OpenTypeFont(fntData, 0);
            }
            else
            {
                int version = tagReader.ReadCount();		//4 is tag, 4 is version
                int fontCount = tagReader.ReadCount();

                for (int i = 0; i < fontCount; i++)
                {
                    int offset = tagReader.ReadCount();

                    efont = new OpenTypeFont(fntData, offset);
                    if (efont.FamilyName == fontKey.FamilyName) break;
                }
            }

            return new FontMetrics(fontKey, efont);
        }

        //------------------------------------------------
        // CreateFontKey:
        //------------------------------------------------
        private static FontSpecification CreateFontKey(string ufamily)
        {
            FontSpecification result = new FontSpecification(
                ufamily, false, false, true
                );

            return result;
        }

        //---------------------------------------
        // RegisterFont
        // Load font data as embedded font.
        //---------------------------------------
        public static FontMetrics RegisterFont(string u_family, byte[] fntData)
        {
            FontSpecification fontKey = CreateFontKey(u_family);
            lock (typeof(GdiFontLoader))
            {
                FontMetrics font = null;
                if (!systemFonts.TryGetValue(fontKey, out font))
                {
                    font = ParseFontData(fontKey, fntData);
                    if (IsValidFont(font.FontProgram))
                    {
                        // Now the font is treated as default font
                        defaultFontNames.Add(u_family);
                        systemFonts[fontKey] = font;
                    }
                }

                return font;
            }
        }

        private static bool IsValidFont(OpenTypeFont font)
        {
            if (font.Cff == null &&
                (font.Glyf == null ||
                font.Loca == null))
            {
                return false;
            }

            return true;
        }

        //---------------------------------------------
        // UnregisterFont
        // Remove loaded font from fonts cache
        //---------------------------------------------
        public static void UnregisterFont(string u_family)
        {
            FontSpecification fontKey = CreateFontKey(u_family);
            lock (typeof(GdiFontLoader))
            {
                // Support default embedded font
                if (defaultFontNames.Contains(u_family))
                    defaultFontNames.Remove(u_family);

                systemFonts.Remove(fontKey);
            }
        }
    }
}
