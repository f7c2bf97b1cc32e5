/*
 * Downloads an XML feed as UTF-8 text and keeps the items a subclass parses from it. Refresh
 * passes the text to the abstract ParseXml and replaces AllItems with the result; on failure it
 * logs and reports the error.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using SybeDex.DAL;

namespace SybeDex.SAL
{
    public abstract class XmlFeedParserBase<T>
    {
        private string _url;
        /// <summary>
        /// Empty at first, so AllItems is not null before the first Refresh.
        /// </summary>
        private List<T> items = new List<T>();

        protected XmlFeedParserBase(String url)
        {
            _url = url;
        }

        public string FeedId
        {
            // Built from the URL's string hash, so feeds with the same URL share an id.
            get { return _url.GetHashCode().ToString(); }
        }

        public List<T> AllItems
        {
            get { return items; }
        }

        protected abstract List<T> ParseXml(string xml);

        public void Refresh()
        {
            var web = new WebClient();

            web.Headers.Add("user-agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:25.0) Gecko/20100101 Firefox/25.0");
            web.Encoding = Encoding.UTF8;
            Debug.WriteLine("RSS url : " + _url);

            try
            {
                var xml = web.DownloadString(new Uri(_url));
                // This runs only if the download succeeded, and items are replaced only if parsing
                // also succeeds. If either throws, the previous items remain.
                items = ParseXml(xml);

            }
            catch (Exception e)
            {
                Debug.WriteLine("ERROR parsing XML: " + e);
                AppData.ReportError("XmlFeedParserBase.Refresh : RSSFeed Error", null, new Dictionary<string, string>() { { "URL", (_url).ToStringSave()}});
            }
            finally
            {
                web.Dispose();
            }
        }

        protected static DateTime ParseDateTime(string date)
        {
            //pubDate Mon, 29 Jul 2013 06:59:48 +0000
            string[] parts = date.Split(' ');
            // "Mon, 29 Jul 2013 06:59:48 +0000" keeps "29 Jul 2013 06:59:48", dropping the weekday
            // and the offset or zone name; the English month names parse under any culture.
            var dateString = String.Join(" ", parts.Skip(1).Take(4).ToArray());
            // Fewer than five space-separated parts, or parts that aren't a date, make
            // DateTime.Parse throw.
            return DateTime.Parse(dateString, CultureInfo.InvariantCulture);
        }
    }
}
