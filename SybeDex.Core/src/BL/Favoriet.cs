using SQLite;
using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
	/// <summary>
	/// A team that the user follows; kept only on the device.
	/// </summary>
	public class Favoriet : IBusinessEntity
	{
		private string _teamId;

		[PrimaryKey]
		public string TeamId
		{
			get
			{
				return _teamId;
			}

			set
			{
				_teamId = value;
			}
		}
	}
}
