/*
 * Holds one uploaded photo or video and maps it to a news item. Date converts UploadTime through
 * UnixTimeStampToDateTime, and NewsType turns Type into INSTAGRAM or YOUTUBE. NewsItem's media
 * constructor reads both values from the first upload of a group.
 */
using System;
using Newtonsoft.Json;

namespace SybeDex.BL
{
	/// <summary>
	/// An uploaded photo or video; Type is "photos" or "videos", UploadTime in unix seconds.
	/// </summary>
	public class Media
	{
		private string _url;
		private string _urlThumb;
		private long _uploadTime;
		private string _matchId;
		private string _type;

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

		public string UrlThumb
		{
			get
			{
				return _urlThumb;
			}

			set
			{
				_urlThumb = value;
			}
		}

		public long UploadTime
		{
			get
			{
				return _uploadTime;
			}

			set
			{
				_uploadTime = value;
			}
		}

		public string MatchId
		{
			get
			{
				return _matchId;
			}

			set
			{
				_matchId = value;
			}
		}

		public string Type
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

		[JsonIgnore]
		public DateTime Date
		{
			get
			{
				return UploadTime.UnixTimeStampToDateTime();
			}
		}

		[JsonIgnore]
		public NewsItemType NewsType
		{
			get
			{
				// Matching is exact and case-sensitive; any other value, null included, falls to
				// UNKNOWN.
				switch (Type)
				{
					case "photos":
						return NewsItemType.INSTAGRAM;
					case "videos":
						return NewsItemType.YOUTUBE;
					default:
						return NewsItemType.UNKNOWN;
				}
			}
		}
	}
}
