/*
 * Holds one RSS item and renders it as a small HTML page. Html puts together Image, Title,
 * Content, FeedSource and Url. The image, source and link parts are left out when those values are
 * null or empty.
 */
using System;

namespace SybeDex.BL
{
	/// <summary>
	/// One item of an RSS feed.
	/// </summary>
	public class RSSEntry
	{
		private string _title;
		/// <summary>
		/// May hold HTML. NewsItem strips the tags for its subtitle, while Html inserts the text as
		/// it stands.
		/// </summary>
		private string _content;
		private string _feedId;
		private string _url;
		private string _feedSource;
		/// <summary>
		/// When this is null, NewsItem uses DateTime.MinValue as the entry's date.
		/// </summary>
		private DateTime? _published;
		private string _image;
		private bool _prof;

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

		public string Content
		{
			get
			{
				return _content;
			}

			set
			{
				_content = value;
			}
		}

		public string FeedId
		{
			get
			{
				return _feedId;
			}

			set
			{
				_feedId = value;
			}
		}

		public string Url
		{
			get
			{
				return _url;
			}

			set
			{
				_url = value;
			}
		}

		public string FeedSource
		{
			get
			{
				return _feedSource;
			}

			set
			{
				_feedSource = value;
			}
		}

		public DateTime? Published
		{
			get
			{
				return _published;
			}

			set
			{
				_published = value;
			}
		}

		public string Image
		{
			get
			{
				return _image;
			}

			set
			{
				_image = value;
			}
		}

		public bool Prof
		{
			get
			{
				return _prof;
			}

			set
			{
				_prof = value;
			}
		}

		/// <summary>
		/// The page shown for the item: its image, title, content and source.
		/// </summary>
		public string Html
		{
			get
			{
				// Title and Content are always written, and a null one adds empty text. For
				// example, Image "a.jpg" and Title "T", with no source or URL, give the img tag,
				// then <h2>T</h2>, then the content.
				return "<html><body>"
					+ (string.IsNullOrEmpty(Image) ? "" : "<img src='" + Image + "' style='width:100%' />")
					+ "<h2>" + Title + "</h2>"
					+ Content
					+ (string.IsNullOrEmpty(FeedSource) ? "" : "<p><i>" + FeedSource + "</i></p>")
					+ (string.IsNullOrEmpty(Url) ? "" : "<p><a href='" + Url + "'>" + Url + "</a></p>")
					+ "</body></html>";
			}
		}
	}
}
