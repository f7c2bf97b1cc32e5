// Part of the Android stand-in: java.net.URL (downloads through HttpWebRequest, so through http_proxy), java.util.Date, java.text.SimpleDateFormat.
using System.IO;

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        private readonly string _url;

        public URL(string url)
        {
            _url = url;
        }

        public URLConnection OpenConnection() => new URLConnection(_url);

        public override string ToString() => _url;
    }

    public class URLConnection : Java.Lang.Object
    {
        private readonly string _url;

        internal URLConnection(string url)
        {
            _url = url;
        }

        /// <summary>The body of the answer; a failed request throws, as Java's does.</summary>
        public Stream InputStream
        {
            get
            {
                using (Android.Runtime.Host.Busy())
                {
                    try
                    {
                        using (var response = System.Net.WebRequest.Create(_url).GetResponse())
                        using (var body = response.GetResponseStream())
                        {
                            var copy = new MemoryStream();
                            body.CopyTo(copy);
                            copy.Position = 0;
                            return copy;
                        }
                    }
                    catch (System.Net.WebException e)
                    {
                        throw new Java.IO.IOException(_url + ": " + e.Message);
                    }
                }
            }
        }
    }
}

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        internal readonly System.DateTime Time = System.DateTime.Now;
    }
}

namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        private readonly string _pattern;

        public SimpleDateFormat(string pattern)
        {
            _pattern = pattern;
        }

        /// <summary>Formats with the Java pattern letters that .NET shares (y M d H h m s), S as milliseconds, a as AM/PM, E as the day name.</summary>
        public string Format(Java.Util.Date date)
        {
            var net = new System.Text.StringBuilder();
            foreach (var c in _pattern)
            {
                switch (c)
                {
                    case 'y': case 'M': case 'd': case 'H': case 'h': case 'm': case 's': net.Append(c); break;
                    case 'S': net.Append('f'); break;
                    case 'a': net.Append('t'); break;
                    case 'E': net.Append('d'); break;
                    case '\'': net.Append('\''); break;
                    default: net.Append('\\').Append(c); break;
                }
            }
            return date.Time.ToString(net.ToString());
        }
    }
}

namespace Java.Interop
{
    internal static class NamespaceMarker
    {
    }
}
