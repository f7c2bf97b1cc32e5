/*
 * Holds one competition of a team as plain properties with no logic of their own. A Team carries a
 * list of these. MatchBase.Competitie first finds the team whose TeamId equals the match's
 * ClubTeamId, then picks the entry here whose CompId equals the match's CompId.
 */
namespace SybeDex.BL
{
	/// <summary>
	/// A competition that a team plays in; the path of its schedule, results and ranking.
	/// </summary>
	public class Competitie
	{
		private string _teamId;
		private string _compId;
		private string _district;
		private string _classId;
		private string _pouleId;
		private string _displayName;
		private string _className;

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

		public string CompId
		{
			get
			{
				return _compId;
			}

			set
			{
				_compId = value;
			}
		}

		public string District
		{
			get
			{
				return _district;
			}

			set
			{
				_district = value;
			}
		}

		public string ClassId
		{
			get
			{
				return _classId;
			}

			set
			{
				_classId = value;
			}
		}

		public string PouleId
		{
			get
			{
				return _pouleId;
			}

			set
			{
				_pouleId = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return _displayName;
			}

			set
			{
				_displayName = value;
			}
		}

		/// <summary>
		/// Shown as the competition line of a match's details and as the subtitle of a match news
		/// item. When no competition is found, that subtitle falls back to the long date.
		/// </summary>
		public string ClassName
		{
			get
			{
				return _className;
			}

			set
			{
				_className = value;
			}
		}
	}
}
