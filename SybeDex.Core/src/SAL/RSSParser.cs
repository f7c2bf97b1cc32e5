/*
 * Turns downloaded RSS text into RSSEntry objects for one RSSFeed. The base class's Refresh calls
 * ParseXml, which trims any text before the first '<', loads the XML and maps each item element to
 * an entry tagged with FeedId and the feed's Bronvermelding.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SybeDex.BL;

namespace SybeDex.SAL
{
    public class RSSParser : XmlFeedParserBase<RSSEntry>
    {
        private readonly RSSFeed _feed;

        public RSSParser(RSSFeed feed) : base(feed.Bron)
        {
            _feed = feed;
        }

        protected override System.Collections.Generic.List<RSSEntry> ParseXml(string xml)
        {
            Debug.WriteLine("Starting Parsing XML from : " + FeedId);
            // An empty download returns null rather than an empty list, so Refresh then stores
            // null in AllItems.
            if (xml == "")
            {
                Debug.WriteLine("Parsing XML - EMPTY DOCUMENT");
                return null;
            }

            // When '<' is first (index 0) or absent (-1), the string is kept unchanged.
            int index = xml.IndexOf('<');
            if (index > 0)
                xml = xml.Substring(index, (xml.Length - index));

            // DTDs are read rather than rejected, and the null resolver fetches no external
            // resources for them.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
            XDocument xdoc;
            using (var reader = XmlReader.Create(new StringReader(xml), settings))
            {
                xdoc = XDocument.Load(reader);
            }
            return (
                        from item in xdoc.Descendants("item")
                        select new RSSEntry
                            {
                                // A date is parsed only when pubDate exists, and the image is
                                // taken from the enclosure's url attribute, else null.
                                Title = item.TryGetElementValue("title"),
                                Content = item.TryGetElementValue("description"),
                                FeedId = FeedId,
                                Url = item.TryGetElementValue("link"),
                                FeedSource = _feed.Bronvermelding,
                                Published = item.Element("pubDate") != null ? ParseDateTime(item.TryGetElementValue("pubDate")) : (DateTime?)null,
                                Image =
                                    (item.Element("enclosure") != null
                                     && item.Element("enclosure").Attribute("url") != null)
                                        ? item.Element("enclosure").Attribute("url").Value
                                        : null,
                            }
                   ).ToList();
        }

    }
}
