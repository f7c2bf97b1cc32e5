/*
 * Groups statistics for the ThuisTeam and UitTeam sides of a match. The constructors create both
 * TeamStatistic objects, each with an empty Results list, so callers can add results without null
 * checks. Ranking is a public field that defaults to zero.
 */
namespace SybeDex.DAL.Data
{
	public class MatchStatistics
	{
		private TeamStatistic _thuisTeam;
		private TeamStatistic _uitTeam;

		public MatchStatistics()
		{
			ThuisTeam = new TeamStatistic();
			UitTeam = new TeamStatistic();
		}

		public TeamStatistic ThuisTeam
		{
			get
			{
				return _thuisTeam;
			}

			set
			{
				_thuisTeam = value;
			}
		}

		public TeamStatistic UitTeam
		{
			get
			{
				return _uitTeam;
			}

			set
			{
				_uitTeam = value;
			}
		}

		public class TeamStatistic
		{
			public int Ranking;
			private System.Collections.Generic.List<MatchResult> _results;

			public TeamStatistic()
			{
				Results = new System.Collections.Generic.List<MatchResult>();
			}

			public System.Collections.Generic.List<MatchResult> Results
			{
				get
				{
					return _results;
				}

				set
				{
					_results = value;
				}
			}
		}
	}
}
