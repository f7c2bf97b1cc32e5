using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
	/// <summary>
	/// A page of the app from the club app server; MenuId is the menu item it belongs to.
	/// </summary>
	public class Pagina : IBusinessEntity
	{
		private string _id;
		private string _menuId;
		private string _naam;
		private string _html;
		private ScreenType _type;

		public string Id
		{
			get
			{
				return _id;
			}

			set
			{
				_id = value;
			}
		}

		public string MenuId
		{
			get
			{
				return _menuId;
			}

			set
			{
				_menuId = value;
			}
		}

		public string Naam
		{
			get
			{
				return _naam;
			}

			set
			{
				_naam = value;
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

		public ScreenType Type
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
	}
}
