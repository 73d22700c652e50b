using VELTELIX.Pdf.Drawing;

/// <summary>
/// Metrics of a font in PDF glyph space units (1/1000 em), as a PDF font descriptor states them.
/// FontDescriptor2 (TrueType/OpenType programs) and StubFontMetrics (Type 3 fonts) each give a
/// part of them; the rest is worked out from what they give.
/// </summary>
internal abstract class FontMetrics
{
    public virtual string FamilyName { get { return this.FontName; } }
    public virtual string FontFamilyName { get { return this.FamilyName; } }
    public virtual string FamilyNameText { get { return this.FamilyName; } }
    public virtual string FontName { get { return this.PostScriptName; } }
    public virtual string PostScriptName { get { return null; } }
    public virtual string Notice { get { return null; } }

    public virtual float Ascender { get { return this.Ascent; } }
    public virtual float Ascent { get { return 0f; } }
    public virtual float Descender { get { return this.Descent; } }
    public virtual float Descent { get { return 0f; } }
    public virtual float LineGap { get { return 0f; } }
    public virtual float CapHeight { get { return this.Ascender; } }
    public virtual float XHeight { get { return 0f; } }
    public virtual float MaxAdvance { get { return 0f; } }
    public virtual float WordSpacing { get { return 0f; } }
    public virtual float MissingWidth { get { return 0f; } }
    public virtual float FontWeight { get { return (this.Flags & 0x40000) != 0 ? 700f : 400f; } }
    public virtual float ItalicAngle { get { return 0f; } }
    public virtual bool IsItalic { get { return this.ItalicAngle != 0f || (this.Flags & 0x40) != 0; } }
    public virtual float StemV { get { return this.VerticalStem; } }
    public virtual float VerticalStem { get { return 80f; } }
    public virtual float UnderlinePosition { get { return -100f; } }
    public virtual float UnderlineThickness { get { return 50f; } }
    public virtual int Flags { get { return 32; } }

    public virtual PdfRectangle BoundingBox { get { return this.FontBBox; } }
    public virtual PdfRectangle FontBBox { get { return new PdfRectangle(0, this.Descender, this.MaxAdvance, this.Ascender); } }
    public virtual PdfRectangle MaximumFontBounds { get { return this.BoundingBox; } }
}
