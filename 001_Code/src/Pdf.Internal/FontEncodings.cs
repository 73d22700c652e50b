using System.Collections.Generic;
using System.IO;

namespace Pdf.Internal
{
    // The built-in encoding of a Type 1 font program (the codes of its metrics file).
    internal class ProgramEncoding : GlyphEncoding
    {
        public ProgramEncoding(FontProgram program)
            : base(program.FontName ?? "FontSpecific")
        {
            foreach (GlyphInfo glyph in program.EncodedGlyphs)
                if (glyph.Name != null) this.AddMapping(glyph.Code, glyph.Name);
        }
    }

    // An Encoding dictionary: a base encoding (BaseEncoding, else the font's built-in one, else
    // StandardEncoding) changed by its Differences array ([code name1 name2 ... code name ...]).
    internal class DescendantEncoding : GlyphEncoding
    {
        public DescendantEncoding(GlyphEncoding builtIn, PdfDictionary dictionary)
            : base("Differences")
        {
            GlyphEncoding baseEncoding = null;
            string baseName = dictionary.GetString("BaseEncoding");
            if (baseName != null) baseEncoding = GlyphEncoding.GetEncodingByName(baseName);
            if (baseEncoding == null) baseEncoding = builtIn ?? GlyphEncoding.Standard;
            this.MergeMappings(baseEncoding);
            PdfArray differences = dictionary.GetDictionary<PdfArray>("Differences", false);
            if (differences == null) return;
            int code = 0;
            foreach (PdfObject2 item in differences)
            {
                PdfObject2 value = item.Resolved;
                if (value is PdfNumber) code = ((PdfNumber)value).IntValue;
                else if (value is PdfName) this.AddMapping(code++, value.ToString());
            }
        }
    }

    // A predefined or embedded CMap (character codes of composite fonts, CID to Unicode).
    internal class CMap : FontTableBuilder
    {
        // Directories of this machine that hold Adobe's predefined CMap files (poppler-data, ghostscript).
        private static readonly string[] Directories = new string[] { "/usr/share/poppler/cMap", "/var/lib/ghostscript/CMap", "/usr/share/fonts/cmap" };
        private static readonly Dictionary<string, CMap> loaded = new Dictionary<string, CMap>();

        public CMap(byte[] data)
            : base(data)
        {
        }

        // Loads a predefined CMap by name; null if this machine does not have it.
        public static CMap Load(string name)
        {
            lock (loaded)
            {
                CMap map;
                if (loaded.TryGetValue(name, out map)) return map;
                foreach (string directory in Directories)
                {
                    if (!Directory.Exists(directory)) continue;
                    string[] files = Directory.GetFiles(directory, name, SearchOption.AllDirectories);
                    if (files.Length == 0) continue;
                    map = new CMap(File.ReadAllBytes(files[0]));
                    break;
                }
                loaded[name] = map;
                return map;
            }
        }
    }

    // Font metrics from a Type 1 font program.
    internal class ProgramMetrics : global::FontMetrics
    {
        private FontProgram program;

        public ProgramMetrics(FontProgram program)
        {
            this.program = program;
        }

        public override string FontName { get { return this.program.FontName; } }
        public override string FamilyName { get { return this.program.FamilyName; } }
        public override float Ascent { get { return this.program.Ascender; } }
        public override float Descent { get { return this.program.Descender; } }
        public override float CapHeight { get { return this.program.CapHeight; } }
        public override float XHeight { get { return this.program.XHeight; } }
        public override float ItalicAngle { get { return this.program.ItalicAngle; } }
        public override float VerticalStem { get { return this.program.StemV; } }
        public override float UnderlinePosition { get { return this.program.UnderlinePosition; } }
        public override float UnderlineThickness { get { return this.program.UnderlineThickness; } }
        public override float MissingWidth { get { return this.program.GetAverageWidth(); } }
        public override int Flags { get { return (this.program.IsFixedPitch ? 1 : 0) | (this.program.IsSymbolic ? 4 : 32) | (this.program.ItalicAngle != 0 ? 64 : 0); } }
        public override VELTELIX.Pdf.Drawing.PdfRectangle FontBBox { get { return this.program.BoundingBox; } }
    }

    // Font metrics from a PDF font descriptor dictionary.
    internal class DescriptorMetrics : global::FontMetrics
    {
        private PdfDictionary descriptor;

        public DescriptorMetrics(PdfDictionary descriptor)
        {
            this.descriptor = descriptor;
        }

        public override string FontName { get { return this.descriptor.GetString("FontName"); } }
        public override string FamilyName { get { return this.descriptor.GetString("FontFamily") ?? this.FontName; } }
        public override float Ascent { get { return this.descriptor.GetFloat("Ascent", 0); } }
        public override float Descent { get { return this.descriptor.GetFloat("Descent", 0); } }
        public override float CapHeight { get { return this.descriptor.GetFloat("CapHeight", this.Ascent); } }
        public override float XHeight { get { return this.descriptor.GetFloat("XHeight", 0); } }
        public override float ItalicAngle { get { return this.descriptor.GetFloat("ItalicAngle", 0); } }
        public override float VerticalStem { get { return this.descriptor.GetFloat("StemV", 80); } }
        public override float LineGap { get { return this.descriptor.GetFloat("Leading", 0); } }
        public override float MaxAdvance { get { return this.descriptor.GetFloat("MaxWidth", 0); } }
        public override float MissingWidth { get { return this.descriptor.GetFloat("MissingWidth", 0); } }
        public override float FontWeight { get { return this.descriptor.GetFloat("FontWeight", base.FontWeight); } }
        public override int Flags { get { return this.descriptor.GetInt("Flags", 32); } }

        public override VELTELIX.Pdf.Drawing.PdfRectangle FontBBox
        {
            get
            {
                PdfArray box = this.descriptor.GetDictionary<PdfArray>("FontBBox", false);
                if (box == null || box.Count < 4) return base.FontBBox;
                return new VELTELIX.Pdf.Drawing.PdfRectangle(box.ToFloatArray());
            }
        }
    }
}
