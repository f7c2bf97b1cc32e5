namespace SybeDex.BL
{
	/// <summary>
	/// A page of the club from the club data server.
	/// </summary>
	public class PaginaDWS
	{
		private string _newsId;
		private string _title;
		private string _html;

		public string NewsId
		{
			get
			{
				return _newsId;
			}

			set
			{
				_newsId = value;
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

		public string Html
		{
			get
			{
				return _html;
			}

			set
			{
				_html = value;
			}
		}
	}
}
