/*
 * FontManager keeps one FontResource per font specification used by the document. RecordGlyphs
 * creates a resource the first time a specification is seen, then adds the character codes, widths
 * and Unicode mappings found in encoded text to that resource. For a font with a program, the
 * resource builds a Type0 font with a CID descendant, a descriptor, a ToUnicode stream and a font
 * file stream at construction, and registers them with the document core; a font without a program
 * gets only a Type1 dictionary. FinalizeFonts fills in names, widths, CMap, CIDSet and font data
 * from what was recorded. CommitFonts calls each resource's AddObjects and then empties both maps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
    //====================================================================
    // Pdf.Internal.FontManager
    // The font manager to manage fonts dependency in PDF document.
    //====================================================================
    internal class FontManager
    {
        //-----------------------------------------------------
        // The document which the font resource belongs to
        private PdfDocument document;

        //-----------------------------------------------------
        // Font info collections
        private Dictionary<FontSpecification, FontResource> fonts =
            new Dictionary<FontSpecification, FontResource>();

        //-----------------------------------------------------
        // Map from raw name to saved name
        private Dictionary<string, string> savedNames =
            new Dictionary<string, string>();

        //-----------------------------------------------------
        // ctor
        public FontManager(PdfDocument doc)
        {
            // Resources read EmbedFont, Standard and the core registry from this document.
            this.document = doc;
        }

        //-----------------------------------------------------
        // CommitFonts
        public void CommitFonts()
        {
            // AddObjects runs on every resource before the maps are cleared, because once cleared
            // the resources can no longer be reached.
            foreach (FontResource info in this.fonts.Values)
            {
                info.AddObjects();
            }

            // After this, GetFontDictionary returns null for every key, and the next RecordGlyphs
            // builds and registers a fresh resource.
            this.fonts.Clear();
            this.savedNames.Clear();
        }

        //-----------------------------------------------------
        // RecordGlyphs
        //   Mark the use of specified character for the font.
        //-----------------------------------------------------
        public void RecordGlyphs(FontMetrics font, EncodedText gs)
        {
            FontResource info = null;
            // The descriptor is the key, so two FontMetrics with equal descriptors share one
            // resource, and the metrics of the first one decide its font dictionaries.
            FontSpecification fontkey = font.Descriptor;
            if (this.fonts.ContainsKey(fontkey))
            {
                info = this.fonts[fontkey];
            }
            else
            {
                // Building a resource registers its PDF objects with the document core at once, so
                // even a font seen once leaves objects behind.
                info = new FontResource(this.document, font);
                this.fonts[fontkey] = info;
            }

            // A null gs makes the resource keep the whole font instead of only the glyphs used.
            info.RecordUsage(gs);
        }

        //------------------------------------------------------
        // FinalizeFonts
        //------------------------------------------------------
        public void FinalizeFonts()
        {
            // One unseeded generator serves the whole pass, so subset prefixes differ from run to
            // run.
            System.Random rand = new System.Random();
            foreach (FontResource info in this.fonts.Values)
            {
                info.FinalizeFont(this, rand);
            }
        }

        //------------------------------------------------------
        // GetFontDictionary
        //------------------------------------------------------
        public PdfDictionary GetFontDictionary(FontSpecification fontKey)
        {
            FontResource info = null;
            // Null comes back for a specification never recorded, or for any key after
            // CommitFonts.
            if (this.fonts.TryGetValue(fontKey, out info))
            {
                return info.FontDict;
            }

            return null;
        }

        //====================================================================
        // Pdf.Internal.FontManager.FontResource
        // Store font information
        //====================================================================
        private class FontResource
        {
            //-------------------------------------------------
            // The document which the font resource belongs to
            private PdfDocument document;

            //-------------------------------------------------
            // The font object
            private FontMetrics font;

            //--------------------------------------------------
            // The font entry for TrueType font
            private PdfDictionary fontDict;

            //-------------------------------------------------
            // The font unicode character mapping table
            private PdfStream toUnicodeStream;

            //-------------------------------------------------
            // The font descendant
            private PdfDictionary descendantFont;

            // The font descriptor
            private PdfDictionary fontDescriptor;

            // The character set in font descriptor
            private PdfStream cidSetStream;

            // The font's raw binary data.
            private PdfStream fontFileStream;

            // Information about the used characters.
            private ValueRangeSet charWidths;

            // Map from character code to unicode character
            private Dictionary<int, int> charMap;

            // Cache for character->glyph name mapping.
            private Dictionary<int, string> glyphNames;

            // Encoding dictionary
            private PdfDictionary encodingDict;

            // Indicate whether the font should be embedded
            private bool embedFont;

            // Indicate whether the whole font should be kept
            private bool exportAllChars;

            //--------------------------------------------------
            // ctor:
            public FontResource(PdfDocument doc, FontMetrics font)
            {
                // Widths and the code-to-Unicode map exist in both layouts; glyphNames is created
                // later, only when unmapped names arrive.
                this.charWidths = new ValueRangeSet();
                this.charMap = new Dictionary<int, int>();
                this.document = doc;
                this.font = font;

                // Whether a font program exists picks the layout here, and RecordUsage,
                // FinalizeFont and AddObjects branch on the same test, so the program must stay as
                // it is after construction.
                if (font.FontProgram != null)
                {
                    this.fontDict = new PdfDictionary();
                    this.descendantFont = new PdfDictionary();
                    this.fontDescriptor = new PdfDictionary();
                    this.toUnicodeStream = new PdfStream();
                    this.fontFileStream = new PdfStream();
                    // Unlike the five objects below, the CIDSet stream is not added to the
                    // registry here; FinalizeFont links it from the descriptor only under PDF/A.
                    this.cidSetStream = new PdfStream();

                    // Save the font's raw stream
                    this.fontFileStream["Filter"] = new PdfName("FlateDecode");

                    // Register all entries to be saved.
                    PdfDocumentCore registry = doc.GetDocumentImpl().Core;
                    // Objects are registered now, before FinalizeFont fills in their contents.
                    registry.AddObject(this.fontDict);
                    registry.AddObject(this.toUnicodeStream);
                    registry.AddObject(this.descendantFont);
                    registry.AddObject(this.fontDescriptor);
                    registry.AddObject(this.fontFileStream);

                    // Synthesize an implicit font type 0 dictionary
                    this.fontDict["Type"] = new PdfName("Font");
                    this.fontDict["Subtype"] = new PdfName("Type0");
                    // The Type0 dictionary refers to exactly one descendant CID font.
                    this.fontDict["DescendantFonts"] = new PdfArray(
                        new PdfObject2[1] { new PdfReference(this.descendantFont) }
                    );
                    // Identity-H reads two-byte codes as CIDs, so the codes recorded in
                    // RecordUsage are written to content streams unchanged as CIDs.
                    this.fontDict["Encoding"] = new PdfName("Identity-H");
                    // Readers map codes back to text through this stream, whose data FinalizeFont
                    // builds from charMap.
                    this.fontDict["ToUnicode"] = new PdfReference(this.toUnicodeStream);

                    // CFF outlines: a CIDFontType0 whose CIDs are the glyph ids (FontFile3, CIDFontType0C)
                    bool cff = font.FontProgram.Cff != null;
                    this.descendantFont["Type"] = new PdfName("Font");
                    // With TrueType outlines, CIDToGIDMap Identity makes each CID equal its glyph
                    // index; the CFF variant leaves the entry out.
                    this.descendantFont["Subtype"] = new PdfName(cff ? "CIDFontType0" : "CIDFontType2");
                    if (!cff)
                        this.descendantFont["CIDToGIDMap"] = new PdfName("Identity");
                    // The Adobe, Identity, 0 system info goes with the Identity-H encoding above.
                    PdfDictionary cidSystemInfo = new PdfDictionary();
                    cidSystemInfo["Ordering"] = new PdfString("Identity");
                    cidSystemInfo["Registry"] = new PdfString("Adobe");
                    cidSystemInfo["Supplement"] = new PdfNumber(0);
                    this.descendantFont["CIDSystemInfo"] = cidSystemInfo;
                    this.descendantFont["FontDescriptor"] = new PdfReference(this.fontDescriptor);

                    this.fontDescriptor["Type"] = new PdfName("FontDescriptor");
                    // Metrics are copied once, here; FinalizeFont does not touch them.
                    this.fontDescriptor["Ascent"] = new PdfNumber(font.Metrics.Ascent);
                    this.fontDescriptor["CapHeight"] = new PdfNumber(font.Metrics.CapHeight);
                    this.fontDescriptor["Descent"] = new PdfNumber(font.Metrics.Descent);
                    this.fontDescriptor["Flags"] = new PdfNumber(font.Metrics.Flags);
                    this.fontDescriptor["FontBBox"] = font.Metrics.FontBBox.ToPdfArray();
                    this.fontDescriptor["ItalicAngle"] = new PdfNumber(font.Metrics.ItalicAngle);
                    this.fontDescriptor["StemV"] = new PdfNumber(font.Metrics.VerticalStem);
                    this.fontDescriptor["XHeight"] = new PdfNumber(font.Metrics.XHeight);

                    // If the standard requires font embedded, then
                    // we should embed the font.
                    if (this.document.EmbedFont ||
                        this.document.Standard == PdfStandard.PDF_A)
                    {
                        this.embedFont = true;
                    }
                    else
                    {
                        // Otherwise, the font specification decides
                        // whether the font is embedded.
                        // (also when the font data is another family's: the machine substituted the font)
                        this.embedFont = font.Descriptor.IsStandardFont() ||
                            !string.Equals(font.FontProgram.FamilyName, font.Descriptor.FamilyName, StringComparison.OrdinalIgnoreCase);
                    }

                    // Without embedding, the descriptor gets no FontFile entry, though the font
                    // file stream stays registered and FinalizeFont still fills its data.
                    if (this.embedFont)
                    {
                        if (cff)
                            this.fontFileStream["Subtype"] = new PdfName("CIDFontType0C");
                        this.fontDescriptor[cff ? "FontFile3" : "FontFile2"] = new PdfReference(this.fontFileStream);
                    }
                }
                else
                {
                    // Synthesize a type1 font
                    this.fontDict = new PdfDictionary();

                    // A font without a program is written as a Type1 font named by its PostScript
                    // name; FinalizeFont replaces the encoding with a reference when glyph names
                    // were recorded.
                    this.fontDict["Type"] = new PdfName("Font");
                    this.fontDict["Subtype"] = new PdfName("Type1");
                    this.fontDict["BaseFont"] = new PdfName(
                        FontProgram.GetPostScriptName(font.Descriptor)
                        );
                    this.fontDict["Encoding"] = new PdfName(GlyphEncoding.Empty.Name);
                }
            }

            //---------------------------------------------------
            // AddObjects
            public void AddObjects()
            {
                // CommitFonts alone calls this; it removes from the registry each object the
                // resource created for its layout.
                PdfDocumentCore registry = this.document.GetDocumentImpl().Core;

                if (this.font.FontProgram != null)
                {
                    // Unregister the saved objects
                    registry.RemoveObject(this.fontDict);
                    registry.RemoveObject(this.toUnicodeStream);
                    registry.RemoveObject(this.descendantFont);
                    registry.RemoveObject(this.fontDescriptor);
                    registry.RemoveObject(this.fontFileStream);
                    registry.RemoveObject(this.cidSetStream);
                }
                else
                {
                    registry.RemoveObject(this.fontDict);
                }
            }

            //-------------------------------------------------------
            // RecordUsage
            //-------------------------------------------------------
            public void RecordUsage(EncodedText gs)
            {
                // Once set, exportAllChars stays true, even if later calls pass text.
                if (gs == null)
                {
                    this.exportAllChars = true;
                }

                if (this.font.FontProgram != null)
                {
                    // If we know the use of this font, we will 
                    // only include chars needed.

                    // Check if we need to include all the 
                    // glyph from the embedded font
                    if (gs != null)
                    {
                        // Reset rewinds gs so that text already read elsewhere is read again from
                        // its start.
                        gs.Reset();
                        TextRun cinfo = new TextRun();
                        while (gs.MoveNext(ref cinfo))
                        {
                            int code = cinfo.CharCode;
                            // Each code gets the width the font metrics give for it, and those
                            // widths become the W array.
                            float width = this.font.GetCharWidth(code);

                            // Append a new char width
                            this.charWidths.Add(code, width);
                            // Only text of a single UTF-16 unit is mapped; a code whose text is
                            // two units, such as a surrogate pair, gets no entry from this run and
                            // keeps any earlier one.
                            if (cinfo.Text != null &&
                                cinfo.Text.Length == 1)
                            {
                                this.charMap[code] = cinfo.Text[0];
                            }
                        }
                    }
                    else
                    {
                        // With no text to read, charMap is handed to font.Remap, and every code it
                        // then holds gets a width.
                        this.font.Remap(this.charMap);
                        foreach (KeyValuePair<int, int> kv in this.charMap)
                        {
                            int code = kv.Key;
                            float width = this.font.GetCharWidth(code);

                            // Append a new char width
                            this.charWidths.Add(code, width);
                        }
                    }

                    // Normalize runs after every call, whichever branch added the widths.
                    this.charWidths.Normalize();
                }
                else
                {
                    // Collect glyph names if there is one
                    if (gs != null && gs.UnmappedCharNames != null)
                    {
                        // glyphNames stays null until some text carries unmapped names, and
                        // FinalizeFont uses that null to skip the encoding dictionary.
                        if (this.glyphNames == null)
                            this.glyphNames = new Dictionary<int, string>();

                        foreach (int key in gs.UnmappedCharNames.Keys)
                        {
                            // A later name for the same code replaces the earlier one.
                            this.glyphNames[key] = gs.UnmappedCharNames[key];
                        }
                    }
                }
            }

            //--------------------------------------------------
            // FinalizeFont
            // Finish and serialize font resource into PDF
            // objects
            //--------------------------------------------------
            public void FinalizeFont(FontManager fontMgr, System.Random rand)
            {
                FontSpecification fontKey = this.font.Descriptor;

                string randomName = null;
                // Only embedded fonts get the six-letter subset prefix.
                if (this.embedFont)
                {
                    while (true)
                    {
                        StringBuilder builder = new StringBuilder();
                        for (int i = 0; i < 6; i++)
                        {
                            // Next(25) returns 0 to 24, so the letters run from A to Y.
                            int val = rand.Next(25);
                            builder.Append((char)('A' + val));
                        }

                        randomName = builder.ToString();
                        // A prefix already in savedNames is drawn again.
                        if (fontMgr.savedNames.ContainsKey(randomName)) continue;
                        break;
                    }
                }

                if (this.font.FontProgram != null)
                {
                    string fontName = fontKey.FamilyName;
                    if (randomName != null)
                        fontName = randomName + "+" + fontName;

                    // Append bold/italic info 
                    if (fontKey.IsBold && fontKey.IsItalic)
                        fontName = string.Format("{0} Bold Italic",
                            fontName
                            );
                    else if (fontKey.IsBold)
                        fontName = string.Format("{0} Bold",
                            fontName
                            );
                    else if (fontKey.IsItalic)
                        fontName = string.Format("{0} Italic",
                            fontName
                            );

                    // Setup the font type0 entry
                    this.fontDict["BaseFont"] = new PdfName(
                        fontName
                        );

                    // Setup the font descendant entry
                    this.descendantFont["BaseFont"] = new PdfName(
                        fontName
                        );
                    // W comes from the widths collected in RecordUsage, normalized after each
                    // call.
                    this.descendantFont["W"] = this.charWidths.ToPdfArray();

                    // Setup the font descriptor entry
                    this.fontDescriptor["FontName"] = new PdfName(
                        fontName
                        );
                    // Save the map
                    this.toUnicodeStream.DecodedData = FontTableBuilder.ToCMap(this.charMap);

                    // Save the character set if PDF/A applies
                    if (fontMgr.document.Standard == PdfStandard.PDF_A)
                    {
                        // The bitmap is built from charMap keys, so it marks the same codes the
                        // ToUnicode map covers.
                        this.fontDescriptor["CIDSet"] =
                            new PdfReference(this.cidSetStream);
                        this.cidSetStream.DecodedData = this.CreateCidSet();
                    }
                    else
                    {
                        // Outside PDF/A the descriptor's CIDSet entry is set to null.
                        this.fontDescriptor["CIDSet"] = null;
                    }

                    // If this is just a subset of original font, we
                    // update the CIDToGID map entry
                    if (this.font.FontProgram.Cff != null)
                    {
                        // Make use of existing font subset
                        this.fontFileStream.DecodedData =
                            this.font.FontProgram.Cff;
                    }
                    else
                    {
                        OpenTypeFont font = this.font.FontProgram;
                        // A glyf-based font is subset to the values held in charWidths only when
                        // it has a loca table and no call asked for the whole font; otherwise the
                        // full program data is written.
                        if (this.font.FontProgram.Loca != null && !this.exportAllChars)
                        {
                            font = new OpenTypeFont(
                                this.font.FontProgram,
                                new ObjectSet<int>(this.charWidths.Values)
                                );
                        }

                        this.fontFileStream.DecodedData = font.Data;
                    }
                }
                else
                {
                    // A font without a program needs an encoding only when RecordUsage gathered
                    // glyph names.
                    if (this.glyphNames != null)
                    {
                        // Create the encoding dictionary
                        if (this.encodingDict == null)
                        {
                            PdfDocument doc = this.document;
                            PdfDocumentCore reg = doc.GetDocumentImpl().Core;
                            this.encodingDict = new PdfDictionary();
                            reg.AddObject(this.encodingDict);
                        }

                        // Make the encoding as an object
                        this.fontDict["Encoding"] = new PdfReference(this.encodingDict);

                        // Create the difference array
                        PdfArray diffs = new PdfArray();
                        // Each name follows its own code, so names {65: "A1", 66: "B1"} give [65
                        // /A1 66 /B1].
                        foreach (int key in this.glyphNames.Keys)
                        {
                            diffs.Add(new PdfNumber(key));
                            diffs.Add(new PdfName(this.glyphNames[key]));
                        }

                        this.encodingDict["Differences"] = diffs;
                    }
                }
            }

            //-------------------------------------------------
            // Create the CIDSet, which is a large bitmap
            //-------------------------------------------------
            private byte[] CreateCidSet()
            {
                // With no mapped codes there is no bitmap, and the CIDSet stream gets null data.
                if (this.charMap.Count == 0) return null;

                // Find max val
                int[] chars = new int[this.charMap.Count];
                this.charMap.Keys.CopyTo(chars, 0);
                // The sort is needed only to find the largest code, which sets the bitmap size.
                Array.Sort(chars);

                int maxChar = chars[chars.Length - 1];
                // One bit per code from 0 to the largest: a largest code of 17 gives 17 / 8 + 1 =
                // 3 bytes.
                byte[] bits = new byte[maxChar / 8 + 1];

                // Set each char
                for (int i = 0; i < chars.Length; i++)
                {
                    int ch = chars[i];
                    int byteIndex = ch / 8;
                    // Bits go from the most significant bit down: code 17 lands in byte 2 at bit
                    // 6, value 0x40.
                    int bitIndex = 7 - ch % 8;
                    int value = 1 << bitIndex;

                    bits[byteIndex] |= (byte)value; 
                }

                return bits;
            }

            /// <summary>
            /// This is the top-level dictionary GetFontDictionary hands out: the Type0 dictionary
            /// or the Type1 dictionary.
            /// </summary>
            public PdfDictionary FontDict
            {
                get
                {
                    return this.fontDict;
                }
            }
        }
    }
}
