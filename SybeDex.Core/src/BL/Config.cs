/*
 * Carries the club's settings as plain properties with no logic. Kleuren, Rss and Appsponsors are
 * nested records, and like every reference field here they stay null until set.
 */
using System.Collections.Generic;

namespace SybeDex.BL
{
	/// <summary>
	/// The club's settings as the club data server gives them when a session opens.
	/// </summary>
	public class Config
	{
		private string _code;
		private string _pHPSESSID;
		private string _clubnaam;
		private string _logo;
		private Kleuren _kleuren;
		private List<RSSFeed> _rss;
		/// <summary>
		/// Sponsor rows can be kept locally through DataManager.SaveSponsors, where Banner is the
		/// primary key.
		/// </summary>
		private List<Sponsor> _appsponsors;
		private string _shareTwitter;
		private string _twitter;

		public string Code
		{
			get
			{
				return _code;
			}

			set
			{
				_code = value;
			}
		}

		public string PHPSESSID
		{
			get
			{
				return _pHPSESSID;
			}

			set
			{
				_pHPSESSID = value;
			}
		}

		public string Clubnaam
		{
			get
			{
				return _clubnaam;
			}

			set
			{
				_clubnaam = value;
			}
		}

		public string Logo
		{
			get
			{
				return _logo;
			}

			set
			{
				_logo = value;
			}
		}

		public Kleuren Kleuren
		{
			get
			{
				return _kleuren;
			}

			set
			{
				_kleuren = value;
			}
		}

		public List<RSSFeed> Rss
		{
			get
			{
				return _rss;
			}

			set
			{
				_rss = value;
			}
		}

		public List<Sponsor> Appsponsors
		{
			get
			{
				return _appsponsors;
			}

			set
			{
				_appsponsors = value;
			}
		}

		public string ShareTwitter
		{
			get
			{
				return _shareTwitter;
			}

			set
			{
				_shareTwitter = value;
			}
		}

		public string Twitter
		{
			get
			{
				return _twitter;
			}

			set
			{
				_twitter = value;
			}
		}
	}
}
