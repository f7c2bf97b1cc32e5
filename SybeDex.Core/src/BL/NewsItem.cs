using System;
using System.Collections.Generic;

namespace SybeDex.BL
{
	/// <summary>
	/// One row of the news feed: a match, a group of media, an RSS entry or a tweet.
	/// </summary>
	public class NewsItem
	{
		private NewsItemType _type;
		private DateTime _date;
		private string _title;
		private string _subTitle;
		private string _info;
		private List<Media> _media;
		private Match _match;
		private RSSEntry _rssEntry;
		private Tweet _tweet;

		/// <summary>
		/// A favourite team's match, with its state as the info.
		/// </summary>
		public NewsItem(Match match)
		{
			Type = NewsItemType.Match;
			Match = match;
			Date = match.Date;
			Title = match.ThuisClub + " - " + match.UitClub;
			SubTitle = match.Competitie != null ? match.Competitie.ClassName : match.Date.ToStringNL("D");
			Info = match.StateText;
		}

		/// <summary>
		/// The uploads of one day or hour, newest first; the first one gives the type and date.
		/// </summary>
		public NewsItem(List<Media> media)
		{
			Media = media;
			Type = media[0].NewsType;
			Date = media[0].Date;
			Title = ("nieuws_filter_" + Type).ToLower().Translate();
			SubTitle = Date.ToStringNL("D");
		}

		public NewsItem(RSSEntry entry)
		{
			Type = NewsItemType.RSS;
			RSSEntry = entry;
			Date = entry.Published ?? DateTime.MinValue;
			Title = entry.Title;
			SubTitle = entry.Content.ToStringSave().StripHTML().Trim();
		}

		public NewsItem(Tweet tweet)
		{
			Type = NewsItemType.TWITTER;
			Tweet = tweet;
			Date = tweet.Datum;
			Title = "@" + tweet.Gebruiker;
			SubTitle = tweet.Tekst;
		}

		public NewsItemType Type
		{
			get
			{
				return _type;
			}

			set
			{
				_type = value;
			}
		}

		public DateTime Date
		{
			get
			{
				return _date;
			}

			set
			{
				_date = value;
			}
		}

		public string Title
		{
			get
			{
				return _title;
			}

			set
			{
				_title = value;
			}
		}

		public string SubTitle
		{
			get
			{
				return _subTitle;
			}

			set
			{
				_subTitle = value;
			}
		}

		public string Info
		{
			get
			{
				return _info;
			}

			set
			{
				_info = value;
			}
		}

		public List<Media> Media
		{
			get
			{
				return _media;
			}

			set
			{
				_media = value;
			}
		}

		public Match Match
		{
			get
			{
				return _match;
			}

			set
			{
				_match = value;
			}
		}

		public RSSEntry RSSEntry
		{
			get
			{
				return _rssEntry;
			}

			set
			{
				_rssEntry = value;
			}
		}

		public Tweet Tweet
		{
			get
			{
				return _tweet;
			}

			set
			{
				_tweet = value;
			}
		}
	}
}
