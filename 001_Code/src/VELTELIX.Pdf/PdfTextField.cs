using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// How a text field takes its text.
    /// </summary>
    public enum PdfTextFieldMode
    {
        SingleLine,
        MultipleLine,
        Password,
    }

    /// <summary>
    /// A text field.
    /// </summary>
    public class PdfTextField : PdfField
    {
        internal PdfTextField(FormField formField, PdfDictionary dictionary)
            : base(formField, TokenKind.Text, dictionary)
        {
        }

        public PdfTextField()
            : base(TokenKind.Text)
        {
        }

        /// <summary>
        /// Gets or sets whether the field takes one line, several lines or a password.
        /// </summary>
        public PdfTextFieldMode Mode
        {
            get
            {
                if (HasFlag(FlagBit.Password)) return PdfTextFieldMode.Password;
                return HasFlag(FlagBit.Multiline) ? PdfTextFieldMode.MultipleLine : PdfTextFieldMode.SingleLine;
            }
            set
            {
                SetFlag(FlagBit.Multiline, value == PdfTextFieldMode.MultipleLine);
                SetFlag(FlagBit.Password, value == PdfTextFieldMode.Password);
            }
        }
    }
}
