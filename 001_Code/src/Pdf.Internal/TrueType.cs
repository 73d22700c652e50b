using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Data;
namespace Pdf.Internal {
    internal class Os2Table : FontTable
    {
        public Os2Table()
            : base("OS/2")
        {
        }

        // https://docs.microsoft.com/en-us/typography/opentype/spec/os2
        // OS/2
        public ushort Os2Version; // Offset    Length    Description
        public ushort Version { get { return this.Os2Version; } }
        // fsSelection bit 7 (USE_TYPO_METRICS): the typographic ascender/descender are the ones to use.
        public int TypoAscenderFlag { get { return this.SelectionFlags & 0x80; } }
        public int TypoDescenderFlag { get { return this.SelectionFlags & 0x80; } }
        public short AverageCharWidth; // 2        2        Average Character Width
        public ushort WeightClass; // 4        2        Weight Class
        public ushort WidthClass; // 6        2        Width Class
        public ushort EmbeddingType; // 8        2        Type
        public short SubscriptXSize; // 10        2        Subscript X-Size
        public short SubscriptYSize; // 12        2        Subscript Y-Size
        public short SubscriptXOffset; // 14        2        Subscript X-Offset
        public short SubscriptYOffset; // 16        2        Subscript Y-Offset
        public short SuperscriptXSize; // 18        2        Superscript X-Size
        public short SuperscriptYSize; // 20        2        Superscript Y-Size
        public short SuperscriptXOffset; // 22        2        Superscript X-Offset
        public short SuperscriptYOffset; // 24        2        Superscript Y-Offset
        public short StrikeoutSize; // 26        2        Strikeout size
        public short StrikeoutPosition; // 28        2        Strikeout Position
        public short FamilyClass; // 30        2        Font Family Class &  Subclass
        public byte[] Panose; // 32        10        PANOSE classification
        public uint UnicodeRange1; // 42        4        Unicode Range 1
        public uint UnicodeRange2; // 46        4        Unicode Range 2
        public uint UnicodeRange3; // 50        4        Unicode Range 3
        public uint UnicodeRange4; // 54        4        Unicode Range 4
        public string VendorId; // 58        4        Font Vendor Identification
        public ushort SelectionFlags; // 62        2        Font Selection flags
        public ushort FirstCharIndex; // 64        2        First Unicode character index
        public ushort LastCharIndex; // 66        2        Last Unicode character index
        public short TypoAscender; // 68        2        Typographic Ascender
        public short TypoDescender; // 70        2        Typographic Descender
        public short TypoLineGap; // 72        2        Typographic Line Gap
        public ushort WinAscent; // 74        2        Windows Ascender
        public ushort WinDescent; // 76        2        Windows Descender
        public uint CodePageRange1; // 78        4        Code Page Character Range Bits 1
        public uint CodePageRange2; // 82        4        Code Page Character Range Bits 2
        public short XHeight; // 86        2        x height(in font design units, or zero)
        public short CapHeight; // 88        2        Cap height(in font design units, or zero)
        public ushort DefaultChar; // 90        2        Default character used to represent one that does not have a representative glyph within the font.if zero, the space glyph is used
        public ushort BreakChar; // 92        2        Break character used to determine word spacing and justification.
        public ushort MaxContext; // 94        2        Maximum number of characters for optical size

        [Flags]
        public enum FsSelectionFlags : ushort
        { // 62        2        Font Selection flags
            Italic = 1, // bit 0    Italic characters in font
            Bold = 1 << 5, // bit 5    Font has bold glyphs
            Regular = 1 << 6, // bit 6    Character set is regular
        }

        protected override void ParseData(BigEndianReader reader)
        {
            Os2Version = reader.ReadUInt16();
            AverageCharWidth = reader.ReadInt16();
            WeightClass = reader.ReadUInt16();
            WidthClass = reader.ReadUInt16();
            EmbeddingType = reader.ReadUInt16();
            SubscriptXSize = reader.ReadInt16();
            SubscriptYSize = reader.ReadInt16();
            SubscriptXOffset = reader.ReadInt16();
            SubscriptYOffset = reader.ReadInt16();
            SuperscriptXSize = reader.ReadInt16();
            SuperscriptYSize = reader.ReadInt16();
            SuperscriptXOffset = reader.ReadInt16();
            SuperscriptYOffset = reader.ReadInt16();
            StrikeoutSize = reader.ReadInt16();
            StrikeoutPosition = reader.ReadInt16();
            FamilyClass = reader.ReadInt16();
            Panose = reader.ReadBytes(10);
            UnicodeRange1 = reader.ReadUInt32();
            UnicodeRange2 = reader.ReadUInt32();
            UnicodeRange3 = reader.ReadUInt32();
            UnicodeRange4 = reader.ReadUInt32();
            VendorId = reader.ReadString(4);
            SelectionFlags = reader.ReadUInt16();
            FirstCharIndex = reader.ReadUInt16();
            LastCharIndex = reader.ReadUInt16();
            TypoAscender = reader.ReadInt16();
            TypoDescender = reader.ReadInt16();
            TypoLineGap = reader.ReadInt16();
            WinAscent = reader.ReadUInt16();
            WinDescent = reader.ReadUInt16();

            if (Os2Version >= 1)
            {
                // 78           4 * 2   Character Range Bits
                CodePageRange1 = reader.ReadUInt32();
                CodePageRange2 = reader.ReadUInt32();

                if (Os2Version >= 2)
                {
                    XHeight = reader.ReadInt16();
                    CapHeight = reader.ReadInt16();
                    DefaultChar = reader.ReadUInt16();
                    BreakChar = reader.ReadUInt16();
                    MaxContext = reader.ReadUInt16();
                }
            }
        }
    }

    internal class HorizontalMetric
    {
        public ushort AdvanceWidth;
        public short LeftSideBearing;

        public HorizontalMetric()
        {
        }

        public HorizontalMetric(BigEndianReader reader)
        {
            this.AdvanceWidth = reader.ReadUInt16();
            this.LeftSideBearing = reader.ReadInt16();
        }

        public void WriteTo(BigEndianWriter writer)
        {
            writer.WriteUInt16(this.AdvanceWidth);
            writer.WriteInt16(this.LeftSideBearing);
        }
    }

    internal class HmtxTable : FontTable {
        public HmtxTable()
            : base("hmtx") {
        }

        public HorizontalMetric[] Metrics;
        public HorizontalMetric[] HMetrics { get { return this.Metrics; } }
        public short[] LeftSideBearings;
        bool merged;

        protected override void ParseData(BigEndianReader reader) {
            HheaTable hhea = Font.Hhea;
            MaxpTable maxp = Font.Maxp;

            if (hhea != null && maxp != null) { // need the number of horizontal metrics
                int m = hhea.NumberOfHMetrics; // number of horizontal metrics
                int d = maxp.NumGlyphs - m; // number of glyphs that only have a left side bearing

                // Each additional glyph will have its own side bearing,
                // but will share the same advance width as the last glyph in
                // the horizontal metrics array.
                Metrics = new HorizontalMetric[m];
                for (int i = 0; i < m; ++i) {
                    Metrics[i] = new HorizontalMetric(reader);
                }

                if (d > 0) {
                    LeftSideBearings = new short[d];
                    for (int i = 0; i < d; ++i) {
                        LeftSideBearings[i] = reader.ReadInt16();
                    }
                }
            }
        }

        public override void Write(BigEndianWriter writer) {
            if (!this.merged) { // not created by us
                base.Write(writer);
            }
            else {
                if (this.Metrics != null) {
                    foreach (HorizontalMetric metric in this.Metrics) {
                        metric.WriteTo(writer);
                    }
                }
                if (this.LeftSideBearings != null) {
                    foreach (short bearing in this.LeftSideBearings) {
                        writer.WriteInt16(bearing);
                    }
                }
            }
        }

        public static bool MergeFonts(OpenTypeFont[] fonts) {
            bool hasTable = false;
            for (int i = 0; i < fonts.Length; i++) {
                HmtxTable table = fonts[i].Hmtx;
                if (table != null) {
                    hasTable = true;
                    break;
                }
            }
            if (!hasTable) {
                return true;
            }
            if (fonts[0].Hmtx == null) {
                return false;
            }
            int glyphCount = fonts[0].Maxp.NumGlyphs;
            int metricCount = fonts[0].Hhea.NumberOfHMetrics;
            if (metricCount > glyphCount) {
                metricCount = glyphCount;
            }
            HorizontalMetric[] metrics = new HorizontalMetric[metricCount];
            short[] sideBearings = new short[glyphCount - metricCount];
            for (int i = 0; i < glyphCount; i++) {
                HorizontalMetric merged = null;
                for (int j = 0; j < fonts.Length; j++) {
                    HmtxTable table = fonts[j].Hmtx;
                    if (table == null) {
                        continue;
                    }
                    HorizontalMetric metric = null;
                    int index = i;
                    if (table.Metrics != null) {
                        index -= table.Metrics.Length;
                    }
                    if (index < 0) {
                        metric = table.Metrics[i];
                    } else if (table.LeftSideBearings != null && index < table.LeftSideBearings.Length) {
                        metric = new HorizontalMetric();
                        metric.LeftSideBearing = table.LeftSideBearings[index];
                    }
                    if (merged == null) {
                        merged = metric;
                    } else if (metric != null) {
                        if (metric.AdvanceWidth != 0) {
                            if (merged.AdvanceWidth == 0) {
                                merged.AdvanceWidth = metric.AdvanceWidth;
                            } else if (merged.AdvanceWidth != metric.AdvanceWidth) {
                                return false;
                            }
                        }
                        if (metric.LeftSideBearing != 0) {
                            if (merged.LeftSideBearing == 0) {
                                merged.LeftSideBearing = metric.LeftSideBearing;
                            } else if (merged.LeftSideBearing != metric.LeftSideBearing) {
                                return false;
                            }
                        }
                    }
                }
                if (i < metrics.Length) {
                    if (merged == null) {
                        merged = new HorizontalMetric();
                    }
                    metrics[i] = merged;
                } else if (merged != null) {
                    sideBearings[i - metrics.Length] = merged.LeftSideBearing;
                }
            }
            fonts[0].Hmtx.Metrics = metrics;
            fonts[0].Hmtx.LeftSideBearings = sideBearings;
            fonts[0].Hmtx.merged = true;
            return true;
        }
    }

    internal class PostTable : FontTable {
        public PostTable() : base("post") {
        }

        public int Version; // 4        Format of this table version 0x00010000 for format 1.0,0x00020000 for format 2.0, 0x00025000 for format 2.5(deprecated), 0x00030000 for format 3.0
        public float ItalicAngle; // 4        Fixed    Italic angle in counter-clockwise degrees from the vertical. Zero for upright text, negative for text that leans to the right (forward).
        public short UnderlinePosition; // 2        FWord    This is the suggested distance of the top of the underline from the baseline (negative values indicate below baseline). The PostScript definition of this FontInfo dictionary key (the y coordinate of the center of the stroke) is not used for historical reasons. The value of the PostScript key may be calculated by subtracting half the underlineThickness from the value of this field.
        public short UnderlineThickness; // 2        FWord    Suggested values for the underline thickness. In general, the underline thickness should match the thickness of the underscore character (U+005F LOW LINE), and should also match the strikeout thickness, which is specified in the OS/2 table.
        public uint IsFixedPitch; // 4        uint32    Set to 0 if the font is proportionally spaced, non-zero if the font is not proportionally spaced (i.e. monospaced).
        public uint MinMemType42; // 4        uint32    Minimum memory usage when an OpenType font is downloaded.
        public uint MaxMemType42; // 4        uint32    Maximum memory usage when an OpenType font is downloaded.
        public uint MinMemType1; // 4        uint32    Minimum memory usage when an OpenType font is downloaded as a Type 1 font.
        public uint MaxMemType1; // 4        uint32    Maximum memory usage when an OpenType font is downloaded as a Type 1 font.

        protected override void ParseData(BigEndianReader reader) {
            this.Version = reader.ReadInt32();

            this.ItalicAngle = reader.ReadInt32() / 65536f;
            this.UnderlinePosition = reader.ReadInt16();
            this.UnderlineThickness = reader.ReadInt16();
            this.IsFixedPitch = reader.ReadUInt32();
            this.MinMemType42 = reader.ReadUInt32();
            this.MaxMemType42 = reader.ReadUInt32();
            this.MinMemType1 = reader.ReadUInt32();
            this.MaxMemType1 = reader.ReadUInt32();
        }
    }

    internal abstract class FloatArrayConverter<TArray> : TypeConverter
        where TArray : VELTELIX.Pdf.Drawing.PdfFloatArray, new()
    {
        private readonly string[] propertyNames;

        public FloatArrayConverter(params string[] propertyNames)
        {
            this.propertyNames = propertyNames;
        }

        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
        {
            if (value is string)
            { // Convert a string to an array instance.
                string trimmed = ((String)value).Trim();

                if (trimmed.Length == 0)
                    return null;

                // If culture is not specified, use current culture
                if (culture == null)
                {
                    culture = System.Globalization.CultureInfo.CurrentCulture;
                }

                char sep = culture.TextInfo.ListSeparator[0];
                string[] parts = trimmed.Split(sep);
                float[] array = new float[parts.Length];
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(float)); // An array item is a float
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = (float)(converter.ConvertFromString(context, culture, parts[i]));
                }

                if (array.Length != propertyNames.Length)
                    throw new FormatException("Invalid format");

                TArray result = new TArray();
                result.SetValues(array);
                return result;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            if (value is TArray)
            {
                if (destinationType == typeof(string))
                {
                    VELTELIX.Pdf.Drawing.PdfFloatArray vals = (VELTELIX.Pdf.Drawing.PdfFloatArray)value;

                    if (vals.IsEmpty)
                        return String.Empty;

                    // If culture is not specified, use current culture
                    if (culture == null)
                    {
                        culture = System.Globalization.CultureInfo.CurrentCulture;
                    }

                    String text = culture.TextInfo.ListSeparator + " ";
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(float)); // An array item is a float
                    String[] values = new String[propertyNames.Length];
                    for (int i = 0; i < propertyNames.Length; i++)
                    {
                        values[i] = converter.ConvertToString(context, culture, vals.GetValues()[i]);
                    }
                    return String.Join(text, values); // "1, 2, 3, ..."
                }
                else if (destinationType == typeof(InstanceDescriptor))
                {
                    VELTELIX.Pdf.Drawing.PdfFloatArray vals = (VELTELIX.Pdf.Drawing.PdfFloatArray)value;

                    if (vals.IsEmpty)
                    {
                        // https://msdn.microsoft.com/en-us/library/system.reflection.constructorinfo.getconstructor%28v=vs.110%29.aspx
                        // public ConstructorInfo GetConstructor(Type[] types) -- types  Type[] -- An array of Type objects representing the number, order, and type of the parameters for the desired constructor.
                        System.Reflection.ConstructorInfo ctor = typeof(TArray).GetConstructor(new Type[] { });
                        if (ctor != null)
                            return new InstanceDescriptor(ctor, new object[] { });
                    }
                    else
                    {
                        System.Reflection.ConstructorInfo ctor = typeof(TArray).GetConstructor(new Type[] { typeof(float[]) });
                        if (ctor != null)
                            return new InstanceDescriptor(ctor, new object[] { vals.GetValues() });
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override Object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            if (propertyValues == null)
            {
                throw new ArgumentNullException("propertyValues");
            }

            float[] columnValues = new float[propertyNames.Length];
            // Convert the property values from the passed-in dictionary into an array    
            for (int i = 0; i < columnValues.Length; i++)
            {
                columnValues[i] = (float)propertyValues[propertyNames[i]];
            }

            // Create and return an instance of TArray
            TArray result = new TArray();
            result.SetValues(columnValues);
            return result;
        }

        //
        // 摘要:
        //     When overridden in a derived class, returns whether changing a value on this
        //     object requires a call to System.ComponentModel.TypeConverter.CreateInstance(System.Collections.IDictionary)
        //     to create a new value, using the specified context.
        //
        // 参数:
        //   context:
        //     An System.ComponentModel.ITypeDescriptorContext that provides a format context.
        //
        // 返回结果:
        //     true if changing a property on this object requires a call to System.ComponentModel.TypeConverter.CreateInstance(System.Collections.IDictionary)
        //     to create a new value; otherwise, false.

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(typeof(TArray), attributes).Sort(propertyNames);
        }

        //
        // 摘要:
        //     When overridden in a derived class, returns whether this object supports properties,
        //     using the specified context.
        //
        // 参数:
        //   context:
        //     An System.ComponentModel.ITypeDescriptorContext that provides a format context.
        //
        // 返回结果:
        //     true if GetProperties(System.Object) should be called to find the properties
        //     of this object; otherwise, false.
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }

    internal class FloatConverter : TypeConverter
    {
        public FloatConverter()
            : base()
        {
        }

        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(string) && context != null && context.Instance is VELTELIX.Pdf.Drawing.PdfFloatArray)
            {
                VELTELIX.Pdf.Drawing.PdfFloatArray spacings = (VELTELIX.Pdf.Drawing.PdfFloatArray)context.Instance;
                if (spacings.IsEmpty)
                    return String.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override Boolean CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override Object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
        {
            if (value is string)
                return float.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);

            return base.ConvertFrom(context, culture, value);
        }
    }

    public class ResourceCollector
    {
        private PdfDocumentCore document;
        private StreamSegmentSet pageSegments;
        private StreamSegmentSet xObjectSegments;
        private StreamSegmentSet fontFileSegments;

        public ResourceCollector(string fileName)
        {
            document = new PdfDocumentCore(fileName, null);
            foreach (PdfObject2 obj in document.GetObjects())
            {
                PdfDictionary dict = obj as PdfDictionary;
                if (dict == null)
                    continue;

                switch (dict.GetString("Type"))
                {
                    case "Page":
                        AddResource(ResourceKind.Page, ref pageSegments, dict);
                        break;
                    case "FontDescriptor":
                        AddResource(ResourceKind.FontFile, ref fontFileSegments, dict);
                        break;
                    case "XObject":
                        AddResource(ResourceKind.XObject, ref xObjectSegments, dict);
                        break;
                }
            }

            if (pageSegments != null)
                pageSegments.Seal();
            if (fontFileSegments != null)
                fontFileSegments.Seal();
            if (xObjectSegments != null)
                xObjectSegments.Seal();
        }

        private void AddResource(ResourceKind kind, ref StreamSegmentSet segments, PdfDictionary dict)
        {
            if (segments == null)
                segments = new StreamSegmentSet(kind);

            switch (kind)
            {
                case ResourceKind.Page:
                    AddObject(segments, dict.GetDictionary<PdfObject2>("Contents", false));
                    break;
                case ResourceKind.FontFile:
                    AddObject(segments, dict.GetDictionary<PdfStream>("FontFile2", false));
                    break;
                case ResourceKind.XObject:
                    {
                        PdfObject2 contents = dict.GetDictionary<PdfObject2>("Contents", false);
                        if (contents != null)
                            AddObject(segments, contents);
                        else
                            AddObject(segments, dict);
                    }
                    break;
            }
        }

        private void AddObject(StreamSegmentSet segments, PdfObject2 obj)
        {
            if (obj == null)
                return;

            PdfArray array = obj as PdfArray;
            if (array != null)
            {
                for (int i = 0; i < array.Count; i++)
                {
                    AddObject(segments, array[i]);
                }
            }
            else
            {
                obj = obj.Resolved;
                StreamSegment segment = new StreamSegment();
                segment.Reference = obj.IndirectObject;
                segment.Offset = obj.ListIndex;
                segment.Length = obj.ListEndIndex - obj.ListIndex;
                segments.AddSegment(segment);
            }
        }

        public void Reset()
        {
        }

        public class StreamSegment
        {
            public PdfObjectKey Reference;
            public int Offset;
            public int Length;

            public StreamSegment()
            {
            }
        }

        public class StreamSegmentSet
        {
            private ResourceKind kind;
            private StreamSegment[] segments;
            private StreamSegment[] sortedSegments;
            private int totalLength;
            private Dictionary<PdfObjectKey, StreamSegment> segmentsByReference = new Dictionary<PdfObjectKey, StreamSegment>();
            private List<StreamSegment> segmentList = new List<StreamSegment>();

            public StreamSegmentSet(ResourceKind kind)
            {
                this.kind = kind;
            }

            public void AddSegment(StreamSegment segment)
            {
                if (segmentsByReference.ContainsKey(segment.Reference))
                    return;

                segmentsByReference[segment.Reference] = segment;
                segmentList.Add(segment);
                totalLength += segment.Length;
            }

            public void Seal()
            {
                segments = segmentList.ToArray();
                sortedSegments = segmentList.ToArray();
                // Longest segments first
                Array.Sort(sortedSegments, (x, y) => y.Length - x.Length);
            }
        }

        public enum ResourceKind
        {
            Page = 0,
            FontFile = 1,
            XObject = 2,
        }
    }

    internal class ObjectRemapper
    {
        protected PdfDocumentCore Document;
        protected Dictionary<PdfObject2, PdfObject2> mappings = new Dictionary<PdfObject2, PdfObject2>();

        public ObjectRemapper(PdfDocumentCore document)
        {
            Document = document;
        }

        protected void AddMapping(PdfObject2 source, PdfObject2 target)
        {
            mappings[source] = target;
        }

        public bool RemapReference(PdfReference reference)
        {
            PdfObject2 target;
            if (mappings.TryGetValue(reference.Resolved, out target))
            {
                reference.SetTarget(target);
                return true;
            }
            return false;
        }
    }

    internal class ImageDeduplicator : ObjectRemapper
    {
        public ImageDeduplicator(PdfDocumentCore document)
            : base(document)
        {
            List<ImageEntry> images = new List<ImageEntry>();
            foreach (PdfObject2 obj in document.GetObjects())
            {
                PdfStream stream = obj as PdfStream;
                if (stream == null)
                    continue;

                if (stream.TypeName == "XObject" && stream.SubtypeName == "Image")
                    images.Add(new ImageEntry(stream));
            }

            images.Sort((x, y) => x.Length - y.Length);

            for (int i = 0; i < images.Count - 1; i++)
            {
                ImageEntry first = images[i];
                ImageEntry next = images[i + 1];
                while (first.IsDuplicateOf(next))
                {
                    AddMapping(next.ImageDictionary, first.ImageDictionary);
                    i++;
                    if (i >= images.Count - 1)
                        break;
                    next = images[i + 1];
                }
            }
        }

        private class ImageEntry
        {
            private PdfStream stream;
            private int length;

            public ImageEntry(PdfStream stream)
            {
                this.stream = stream;
                length = stream.GetInt("Length", 0);
            }

            public PdfDictionary ImageDictionary
            {
                get { return stream; }
            }

            public int Length
            {
                get { return length; }
            }

            public bool IsDuplicateOf(ImageEntry other)
            {
                if (length != other.length)
                    return false;
                if (stream.GetInt("Width", 0) != other.stream.GetInt("Width", 0))
                    return false;
                if (stream.GetInt("Height", 0) != other.stream.GetInt("Height", 0))
                    return false;
                if (stream.GetInt("BitsPerComponent", 0) != other.stream.GetInt("BitsPerComponent", 0))
                    return false;
                if (stream.GetString("ColorSpace") != other.stream.GetString("ColorSpace"))
                    return false;
                if (!MasksEqual(other.stream, "Mask"))
                    return false;
                if (!MasksEqual(other.stream, "SMask"))
                    return false;
                return StreamsEqual(stream, other.stream);
            }

            private string[] GetFilters(PdfStream s)
            {
                PdfObject2 filter = s.GetDictionary<PdfObject2>("Filter", false);
                if (filter == null)
                    return null;

                if (filter is PdfName || filter is PdfString)
                    return new string[] { filter.ToString() };

                if (filter is PdfArray)
                {
                    PdfArray array = (PdfArray)filter;
                    string[] filters = new string[array.Count];
                    for (int i = 0; i < filters.Length; i++)
                    {
                        filters[i] = array[i].ToString();
                    }
                    return filters;
                }
                return null;
            }

            private bool StreamsEqual(PdfStream first, PdfStream second)
            {
                string[] firstFilters = GetFilters(first);
                string[] secondFilters = GetFilters(second);
                if (firstFilters == null && secondFilters == null)
                    return first.ContentEquals(second);

                if (firstFilters == null || secondFilters == null)
                    return false;
                if (firstFilters.Length != secondFilters.Length)
                    return false;
                for (int i = 0; i < firstFilters.Length; i++)
                {
                    if (firstFilters[i] != secondFilters[i])
                        return false;
                }
                return first.ContentEquals(second);
            }

            private bool MasksEqual(PdfDictionary other, string key)
            {
                PdfStream mine = stream.GetDictionary<PdfStream>(key, false);
                PdfStream theirs = other.GetDictionary<PdfStream>(key, false);
                if (mine == null && theirs == null)
                    return true;
                if (mine == null || theirs == null)
                    return false;
                return StreamsEqual(mine, theirs);
            }
        }
    }
}
