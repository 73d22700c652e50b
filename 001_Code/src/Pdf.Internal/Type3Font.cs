/*
 * Creates the font object for PDF fonts whose Subtype is Type3, as chosen in
 * GdiFontLoader.CreateFont, and pairs it with metrics that hold no values from the font. Type3Font
 * takes everything from SimpleFontBase except its metrics, which come from StubFontMetrics.
 * StubFontMetrics answers only Flags, FontWeight, FamilyNameText and PostScriptName. Every other
 * property throws NotSupportedException, so code that reads metrics for a Type3 font must avoid
 * those properties or catch the exception.
 */
using System;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
    //===========================================================
    // Pdf.Internal.Type3Font
    // Type3 font extractor
    //===========================================================
    internal class Type3Font : SimpleFontBase
    {
        //-------------------------------------------------------
        // ctor
        //-------------------------------------------------------
        public Type3Font(PdfDictionary fontEntry)
            : base(fontEntry)
        {
        }

        //-------------------------------------------------------
        // CreateMetrics
        //-------------------------------------------------------
        protected override global::FontMetrics CreateMetrics()
        {
            // Metrics are never taken from a font program here, so callers get either fixed values
            // or a NotSupportedException.
            return new StubFontMetrics(this.FontDictionary);
        }
    }

    //====================================================================
    // Pdf.Internal.StubFontMetrics
    // Font metrics for Type3 fonts
    //====================================================================
    internal class StubFontMetrics : global::FontMetrics
    {
        /// <summary>
        /// The dictionary is accepted but nothing is stored, so every property returns the same
        /// result for every Type3 font.
        /// </summary>
        public StubFontMetrics(PdfDictionary ed)
        {

        }

        //--------------------------------------------------------
        // FamilyName
        //--------------------------------------------------------
        public override string FamilyName
        {
            get
            {
                // Throws instead of giving a name; FamilyNameText below gives an empty string for
                // callers that need a name without an exception.
                throw new NotSupportedException();
            }
        }

        public override float MaxAdvance
        {
            get
            {
                // This property and the other size measures, such as Ascent, Descent, CapHeight
                // and FontBBox, all throw, so layout code cannot take sizes from these metrics.
                throw new NotSupportedException();
            }
        }

        public override float Ascent
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override float LineGap
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override float CapHeight
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override float Descent
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override int Flags
        {
            get
            {
                // No flag bits are set, and unlike most properties here this one answers, so code
                // that only checks Flags still works for Type3 fonts.
                return 0;
            }
        }

        public override PdfRectangle FontBBox
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string FamilyNameText
        {
            get
            {
                // This property and PostScriptName return an empty string instead of throwing.
                return String.Empty;
            }
        }

        public override string PostScriptName
        {
            get
            {
                return String.Empty;
            }
        }

        public override string Notice
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override float FontWeight
        {
            get
            {
                // A fixed weight of 400 for every Type3 font; it is not read from the dictionary.
                return 400;
            }
        }

        public override float UnderlinePosition
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override float VerticalStem
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override float ItalicAngle
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override float UnderlineThickness
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override float XHeight
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
