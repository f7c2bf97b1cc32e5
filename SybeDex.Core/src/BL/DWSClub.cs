/*
 * Describes one club that can be chosen, as three plain string properties with no logic; each is
 * null until set.
 */
namespace SybeDex.BL
{
	/// <summary>
	/// A club that can be chosen.
	/// </summary>
	public class DWSClub
	{
		private string _name;
		private string _logo;
		private string _code;

		public string Name
		{
			get
			{
				return _name;
			}

			set
			{
				_name = value;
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
	}
}
