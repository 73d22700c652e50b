using System;

namespace App.Internal
{
    /// <summary>Engine services of the 009 issue 14 controls (Captcha).</summary>
    internal partial class DesignerServices
    {
        private static CaptchaService captchaImages;

        /// <summary>The Captcha image handler ("captcha" virtual URL): creates challenges and serves their images.</summary>
        public static CaptchaService CaptchaImages
        {
            get
            {
                lock (typeof(CaptchaService))
                {
                    if (captchaImages == null)
                        captchaImages = new CaptchaService(null);
                    return captchaImages;
                }
            }
        }

        /// <summary>Where captcha images are served from.</summary>
        public static CaptchaUrls UrlProvider
        {
            get { return CaptchaUrls.Instance; }
        }
    }

    /// <summary>The handler URL of the captcha images.</summary>
    internal class CaptchaUrls
    {
        internal static readonly CaptchaUrls Instance = new CaptchaUrls();

        /// <summary>The configured handler URL (web.config eo handler path), or null for the default virtual URL.</summary>
        public string GetHandlerUrl()
        {
            return DesignerServices.inyn.ouqf();
        }

        /// <summary>Makes sure the handler that serves a rendered captcha image URL is registered.</summary>
        public void RegisterUrl(string imageUrl)
        {
            object handler = DesignerServices.CaptchaImages;
        }
    }
}
