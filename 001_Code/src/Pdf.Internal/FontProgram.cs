using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
    // The metrics of a glyph of a Type 1 font program.
    internal class GlyphInfo
    {
        public string Name;
        public int Code = -1;
        public float Width;
        public RectangleF BoundingBox;
    }

    // A Type 1 font program known by its Adobe font metrics file (.afm) from the font
    // directories of this machine: glyph names, codes, widths and boxes, and the font's metrics.
    internal class FontProgram
    {
        private static readonly string[] FontDirectories = new string[]
        {
            "/usr/share/fonts", "/usr/local/share/fonts",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".fonts"),
            Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
        };

        private static Dictionary<string, string> afmFiles;
        private static readonly Dictionary<string, FontProgram> loaded = new Dictionary<string, FontProgram>();

        private Dictionary<string, GlyphInfo> glyphsByName = new Dictionary<string, GlyphInfo>();
        private Dictionary<int, GlyphInfo> glyphsByCode = new Dictionary<int, GlyphInfo>();
        private Dictionary<string, string> header = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private FontProgram(string afmPath)
        {
            foreach (string raw in File.ReadAllLines(afmPath))
            {
                string line = raw.Trim();
                if (line.StartsWith("C ") || line.StartsWith("CH "))
                {
                    GlyphInfo glyph = new GlyphInfo();
                    foreach (string part in line.Split(';'))
                    {
                        string[] items = part.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (items.Length < 2) continue;
                        switch (items[0])
                        {
                            case "C": glyph.Code = int.Parse(items[1], CultureInfo.InvariantCulture); break;
                            case "CH": glyph.Code = int.Parse(items[1].Trim('<', '>'), NumberStyles.HexNumber); break;
                            case "WX": glyph.Width = ParseFloat(items[1]); break;
                            case "N": glyph.Name = items[1]; break;
                            case "B":
                                if (items.Length >= 5)
                                {
                                    float llx = ParseFloat(items[1]), lly = ParseFloat(items[2]);
                                    glyph.BoundingBox = new RectangleF(llx, lly, ParseFloat(items[3]) - llx, ParseFloat(items[4]) - lly);
                                }
                                break;
                        }
                    }
                    if (glyph.Name != null) this.glyphsByName[glyph.Name] = glyph;
                    if (glyph.Code >= 0) this.glyphsByCode[glyph.Code] = glyph;
                }
                else if (!line.StartsWith("Comment") && line.Length > 0)
                {
                    int space = line.IndexOf(' ');
                    if (space > 0 && !this.header.ContainsKey(line.Substring(0, space)))
                        this.header[line.Substring(0, space)] = line.Substring(space + 1).Trim();
                }
            }
        }

        private static float ParseFloat(string text)
        {
            float value;
            float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        private float HeaderFloat(string key, float defaultValue)
        {
            string text;
            return this.header.TryGetValue(key, out text) ? ParseFloat(text) : defaultValue;
        }

        public string FontName
        {
            get { string name; return this.header.TryGetValue("FontName", out name) ? name : null; }
        }

        public string FamilyName
        {
            get { string name; return this.header.TryGetValue("FamilyName", out name) ? name : this.FontName; }
        }

        public float Ascender { get { return this.HeaderFloat("Ascender", this.BoundingBox.Top); } }
        public float Descender { get { return this.HeaderFloat("Descender", this.BoundingBox.Bottom); } }
        public float CapHeight { get { return this.HeaderFloat("CapHeight", this.Ascender); } }
        public float XHeight { get { return this.HeaderFloat("XHeight", 0); } }
        public float ItalicAngle { get { return this.HeaderFloat("ItalicAngle", 0); } }
        public float StemV { get { return this.HeaderFloat("StdVW", 80); } }
        public float UnderlinePosition { get { return this.HeaderFloat("UnderlinePosition", -100); } }
        public float UnderlineThickness { get { return this.HeaderFloat("UnderlineThickness", 50); } }
        public bool IsFixedPitch { get { string v; return this.header.TryGetValue("IsFixedPitch", out v) && v == "true"; } }
        public bool IsSymbolic { get { string v; return this.header.TryGetValue("EncodingScheme", out v) && v == "FontSpecific"; } }

        public PdfRectangle BoundingBox
        {
            get
            {
                string text;
                if (!this.header.TryGetValue("FontBBox", out text)) return new PdfRectangle(0, -200, 1000, 900);
                string[] v = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (v.Length < 4) return new PdfRectangle(0, -200, 1000, 900);
                return new PdfRectangle(ParseFloat(v[0]), ParseFloat(v[1]), ParseFloat(v[2]), ParseFloat(v[3]));
            }
        }

        // The glyphs of the program's built-in encoding (code -> glyph name).
        public IEnumerable<GlyphInfo> EncodedGlyphs
        {
            get { return this.glyphsByCode.Values; }
        }

        public float GetAverageWidth()
        {
            float total = 0;
            int count = 0;
            foreach (GlyphInfo glyph in this.glyphsByName.Values)
            {
                if (glyph.Width <= 0) continue;
                total += glyph.Width;
                count++;
            }
            return count == 0 ? 500f : total / count;
        }

        // The glyph with the name, else the glyph of the code in the built-in encoding.
        public GlyphInfo GetGlyph(string name, int code)
        {
            GlyphInfo glyph;
            if (name != null && this.glyphsByName.TryGetValue(name, out glyph)) return glyph;
            if (this.glyphsByCode.TryGetValue(code, out glyph)) return glyph;
            return null;
        }

        public float GetGlyphWidth(string name)
        {
            GlyphInfo glyph = this.GetGlyph(name, -1);
            return glyph != null ? glyph.Width : 0f;
        }

        public float GetGlyphWidth(int code)
        {
            GlyphInfo glyph = this.GetGlyph(null, code);
            return glyph != null ? glyph.Width : 0f;
        }

        // Type 1 programs are horizontal: the vertical advance is the em height.
        public float GetGlyphVerticalAdvance(string name)
        {
            return 1000f;
        }

        // Indexes the .afm files of the font directories by font name.
        private static Dictionary<string, string> GetAfmFiles()
        {
            if (afmFiles != null) return afmFiles;
            Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string directory in FontDirectories)
            {
                if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory)) continue;
                string[] paths;
                try
                {
                    paths = Directory.GetFiles(directory, "*.afm", SearchOption.AllDirectories);
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (string path in paths)
                {
                    string fontName = Path.GetFileNameWithoutExtension(path);
                    try
                    {
                        foreach (string line in File.ReadLines(path))
                        {
                            if (line.StartsWith("FontName ")) { fontName = line.Substring(9).Trim(); break; }
                            if (line.StartsWith("StartCharMetrics")) break;
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (!files.ContainsKey(fontName)) files[fontName] = path;
                }
            }
            afmFiles = files;
            return files;
        }

        // The program of a font by its PostScript name (e.g. "Helvetica-Bold"); null if this
        // machine has no metrics file for it.
        public static FontProgram FromName(string fontName)
        {
            if (string.IsNullOrEmpty(fontName)) return null;
            int plus = fontName.IndexOf('+');
            if (plus == 6) fontName = fontName.Substring(7);
            lock (loaded)
            {
                FontProgram program;
                if (loaded.TryGetValue(fontName, out program)) return program;
                string path;
                if (GetAfmFiles().TryGetValue(fontName, out path))
                {
                    try
                    {
                        program = new FontProgram(path);
                    }
                    catch (IOException)
                    {
                        program = null;
                    }
                }
                loaded[fontName] = program;
                return program;
            }
        }

        // The Type 1 program for a font specification from the font directories, if there is one.
        public static FontProgram FromSpecification(FontSpecification font)
        {
            return FromName(GetPostScriptName(font)) ?? FromName(font.FamilyName);
        }

        // The PostScript name of a font specification: the standard 14 names for the standard
        // families (Arial/Helvetica, Times, Courier, Symbol, ZapfDingbats), else the family name
        // without spaces with ",Bold" / ",Italic" / ",BoldItalic".
        public static string GetPostScriptName(FontSpecification font)
        {
            string family = font.FamilyName ?? "Helvetica";
            string key = family.Replace(" ", "").ToLowerInvariant();
            bool bold = font.IsBold, italic = font.IsItalic;
            string style;
            switch (key)
            {
                case "arial":
                case "helvetica":
                    style = bold ? (italic ? "-BoldOblique" : "-Bold") : (italic ? "-Oblique" : "");
                    return "Helvetica" + style;
                case "couriernew":
                case "courier":
                    style = bold ? (italic ? "-BoldOblique" : "-Bold") : (italic ? "-Oblique" : "");
                    return "Courier" + style;
                case "timesnewroman":
                case "times":
                case "times-roman":
                    return "Times-" + (bold ? (italic ? "BoldItalic" : "Bold") : (italic ? "Italic" : "Roman"));
                case "symbol":
                    return "Symbol";
                case "zapfdingbats":
                    return "ZapfDingbats";
            }
            style = bold ? (italic ? ",BoldItalic" : ",Bold") : (italic ? ",Italic" : "");
            return family.Replace(" ", "") + style;
        }
    }
}
