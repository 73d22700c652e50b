namespace Pdf.Internal
{
    public partial class NotSupportedCodec
        : IStreamCipher
    {
    }
}
