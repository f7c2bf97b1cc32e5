using System;

namespace SybeDex.Common
{
    public static class Utils
    {
        /// <summary>
        /// Whether the text is an absolute http or https address.
        /// </summary>
        public static bool IsUrlValid(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
