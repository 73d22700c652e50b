/*
 * Serves captcha challenge resources under the "captcha" handler and builds the URLs that reach
 * them. CreateChallenge makes a challenge, returns its answer, and returns an image URL carrying
 * the challenge id (i) and storage mode (s). WriteContent reads those same parameters back, finds
 * the challenge and writes WAV audio when an "a" parameter is present, otherwise a GIF image. The
 * base URL is the custom handler URL, then the provider's handler URL, then a lazily cached
 * default.
 */
namespace App.Internal
{
    internal class CaptchaService : CachedResource
    {
        private const string HandlerName = "captcha";

        private string defaultUrl;

        /// <summary>
        /// Null when the constructor received no usable URL, which makes GetBaseUrl fall back.
        /// </summary>
        private string customUrl;

        /// <summary>
        /// Registers with the URL registry and fills the default-URL cache during construction. A
        /// handlerUrl that fails StringHelpers.IsNonEmpty is stored as null.
        /// </summary>
        public CaptchaService(string handlerUrl) : base("captcha")
        {
            VirtualUrlRegistry.RegisterHandler(this);
            GetDefaultUrl();
            if (!StringHelpers.IsNonEmpty(handlerUrl))
            {
                handlerUrl = null;
            }

            customUrl = handlerUrl;
        }

        public override bool IsEnabled()
        {
            return false;
        }

        private string GetDefaultUrl()
        {
            var owner = this;
            // Locks this instance so concurrent first calls compute the default URL once; later
            // calls return the cached value.
            System.Threading.Monitor.Enter(owner);
            try
            {
                if (defaultUrl != null)
                {
                    return defaultUrl;
                }

                defaultUrl =
                    VirtualUrlRegistry.GetUrl(HandlerName, (object) string.Empty, "1C62BC22-BE43-4a46-BB13-E8A5AC6650E5");
                return defaultUrl;
            }
            finally
            {
                System.Threading.Monitor.Exit(owner);
            }
        }

        private string GetBaseUrl(System.Web.UI.Control control)
        {
            var url = customUrl;
            if (url != null)
            {
                url = control.ResolveUrl(url);
            }
            else
            {
                url = DesignerServices.UrlProvider.GetHandlerUrl();
            }

            if (url == null)
            {
                url = GetDefaultUrl();
            }
            else
            {
                // IndexOf > 0 detects an existing query. "/h.ashx" becomes "/h.ashx?id=…", while
                // "/h.ashx?x=1" becomes "/h.ashx?x=1&id=…".
                if (url.IndexOf("?") > 0)
                {
                    url += "&";
                }
                else
                {
                    url += "?";
                }

                url =
                    string.Format("{0}id={1}", (object) url,
                        (object) "1C62BC22-BE43-4a46-BB13-E8A5AC6650E5");
            }

            return url;
        }

        public void CreateChallenge(VELTELIX.Web.Captcha captcha, out string imageUrl, out string answer)
        {
            var challenge = new CaptchaChallenge(captcha);
            // Appends the lowercased, URL-encoded challenge GUID as i and the storage enum's
            // integer as s. FindChallenge parses back exactly these two keys.
            imageUrl =
                string.Format("{0}&i={1}&s={2}", (object) GetBaseUrl(captcha),
                    (object) System.Web.HttpUtility.UrlEncode(challenge.ChallengeId.ToString().ToLower()),
                    (object) (int) captcha.ImageStorage);
            answer = challenge.Answer;
        }

        public CaptchaChallenge FindChallenge(string query)
        {
            var parser = new QueryStringParser(query);
            return FindChallenge(parser);
        }

        private CaptchaChallenge FindChallenge(QueryStringParser query)
        {
            // s is parsed with the invariant culture, and i must be GUID text or the Guid
            // constructor throws.
            return CaptchaChallenge.Find((VELTELIX.Web.CaptchaImageStorage) int.Parse(
                    query["s"], (System.IFormatProvider) System.Globalization.CultureInfo.InvariantCulture),
                new System.Guid(query["i"]));
        }

        protected override void WriteContent(StyleRequest request, System.Web.HttpResponse response, object state)
        {
            var query = new QueryStringParser(request.HandlerPath);
            var challenge = FindChallenge(query);
            if (challenge == null)
            {
                // When no challenge matches, the response is left untouched.
                return;
            }

            // Clears earlier output and headers so only the binary body and its own headers are
            // sent.
            response.Clear();
            response.ClearHeaders();
            // Any "a" parameter selects audio, whatever its value.
            if (query["a"] != null)
            {
                var audio = challenge.GetAudioBytes();
                response.AddHeader("Content-Type", "audio/wav");
                response.AddHeader("Content-Length",
                    audio.Length.ToString((System.IFormatProvider) System.Globalization.CultureInfo.InvariantCulture));
                response.OutputStream.Write(audio, 0, audio.Length);
                // Ends the request right after the WAV bytes, whose count was already sent as
                // Content-Length.
                response.End();
            }
            else
            {
                var image = challenge.RenderImage();
                ImageResponseWriter.WriteImage(response, image, ".gif");
            }
        }
    }
}
