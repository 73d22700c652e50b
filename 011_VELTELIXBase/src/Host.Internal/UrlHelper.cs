using System;

namespace Host.Internal {
    internal class UrlHelper {
        public static string GetBaseUrl(string absPath) {
            if (absPath.LastIndexOf("/") == absPath.LastIndexOf("://") + 2) {
                absPath += "/";
            }

            int pos = absPath.LastIndexOf("/");
            if (pos > 0)
                absPath = absPath.Substring(0, pos + 1);
            else
                absPath = null;
            return absPath;
        }
    }
}
