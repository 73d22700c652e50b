/*
 * Every browser resource request goes to a new PreviewRequestHandler, because Match accepts all
 * requests. Each request gets its own handler, which writes the response.
 */
namespace Borders.Internal
{
    using VELTELIX.WebBrowser;

    internal class PreviewResourceHandler : ResourceHandler
    {
        public PreviewResourceHandler() : base(90, 10240)
        {
        }

        public override bool Match(Request request)
        {
            return true;
        }

        public override void ProcessRequest(Request request, Response response)
        {
            PreviewRequestHandler handler = new PreviewRequestHandler(request, response);
            handler.HandleRequest();
        }
    }
}
