namespace Pdf.Internal
{
    // Marks an ACM content that holds no other contents (text, line and page breaks, form fields):
    // AcmContentCollection refuses children for it.
    internal interface IFormElement
    {
    }
}
