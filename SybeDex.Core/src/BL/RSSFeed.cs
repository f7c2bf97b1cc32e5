namespace SybeDex.BL
{
	/// <summary>
	/// An RSS source in the club's config; Prof_rss "1" marks a professional feed.
	/// </summary>
	public class RSSFeed
	{
		private string _bron;
		private string _bronvermelding;
		private string _prof_rss;

		public string Bron
		{
			get
			{
				return _bron;
			}

			set
			{
				_bron = value;
			}
		}

		public string Bronvermelding
		{
			get
			{
				return _bronvermelding;
			}

			set
			{
				_bronvermelding = value;
			}
		}

		public string Prof_rss
		{
			get
			{
				return _prof_rss;
			}

			set
			{
				_prof_rss = value;
			}
		}
	}
}
