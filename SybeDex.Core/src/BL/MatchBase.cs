using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using SybeDex.DAL;

namespace SybeDex.BL
{
	/// <summary>
	/// A match of a poule as the club data server sends it; Date, State and the club flags are derived from it.
	/// </summary>
	public class MatchBase
	{
		private string _matchId;
		private string _clubTeamId;
		private string _compId;
		private string _district;
		private string _classId;
		private string _pouleId;
		private string _datum;
		private string _tijd;
		private string _thuisTeamId;
		private string _uitTeamId;
		private string _thuisClub;
		private string _uitClub;
		private string _thuisLogo;
		private string _uitLogo;
		private string _puntenTeam1;
		private string _puntenTeam2;
		private string _exception;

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

		public string ClubTeamId
		{
			get
			{
				return _clubTeamId;
			}

			set
			{
				_clubTeamId = value;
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

		public string Datum
		{
			get
			{
				return _datum;
			}

			set
			{
				_datum = value;
			}
		}

		public string Tijd
		{
			get
			{
				return _tijd;
			}

			set
			{
				_tijd = value;
			}
		}

		public string ThuisTeamId
		{
			get
			{
				return _thuisTeamId;
			}

			set
			{
				_thuisTeamId = value;
			}
		}

		public string UitTeamId
		{
			get
			{
				return _uitTeamId;
			}

			set
			{
				_uitTeamId = value;
			}
		}

		public string ThuisClub
		{
			get
			{
				return _thuisClub;
			}

			set
			{
				_thuisClub = value;
			}
		}

		public string UitClub
		{
			get
			{
				return _uitClub;
			}

			set
			{
				_uitClub = value;
			}
		}

		public string ThuisLogo
		{
			get
			{
				return _thuisLogo;
			}

			set
			{
				_thuisLogo = value;
			}
		}

		public string UitLogo
		{
			get
			{
				return _uitLogo;
			}

			set
			{
				_uitLogo = value;
			}
		}

		public string PuntenTeam1
		{
			get
			{
				return _puntenTeam1;
			}

			set
			{
				_puntenTeam1 = value;
			}
		}

		public string PuntenTeam2
		{
			get
			{
				return _puntenTeam2;
			}

			set
			{
				_puntenTeam2 = value;
			}
		}

		public string Exception
		{
			get
			{
				return _exception;
			}

			set
			{
				_exception = value;
			}
		}

		/// <summary>
		/// Datum ("yyyy-MM-dd") with Tijd ("HH:mm") as the time of day; a missing time gives midnight.
		/// </summary>
		[JsonIgnore]
		public DateTime Date
		{
			get
			{
				DateTime date;
				DateTime.TryParseExact((Datum + " " + (string.IsNullOrEmpty(Tijd) ? "00:00" : Tijd)).Trim(), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
				return date;
			}
		}

		/// <summary>
		/// To come before its start, live for the two hours after it, played from then on.
		/// </summary>
		[JsonIgnore]
		public MatchState State
		{
			get
			{
				if (Date > DateTime.Now)
					return MatchState.Schedule;
				return Date.AddHours(2) > DateTime.Now ? MatchState.Live : MatchState.Result;
			}
		}

		/// <summary>
		/// The exception (such as "AFG") when there is one, else the score, else the time.
		/// </summary>
		[JsonIgnore]
		public string StateText
		{
			get
			{
				if (!string.IsNullOrEmpty(Exception))
					return Exception;
				if (State != MatchState.Schedule && !string.IsNullOrEmpty(PuntenTeam1) && !string.IsNullOrEmpty(PuntenTeam2))
					return PuntenTeam1 + "-" + PuntenTeam2;
				return Tijd.ToStringSave();
			}
		}

		/// <summary>
		/// The competition of the club's team that this match belongs to, from the loaded teams.
		/// </summary>
		[JsonIgnore]
		public Competitie Competitie
		{
			get
			{
				var team = AppData.Teams.FirstOrDefault(t => t.TeamId == ClubTeamId);
				return team == null || team.Competities == null ? null : team.Competities.FirstOrDefault(c => c.CompId == CompId);
			}
		}

		[JsonIgnore]
		public bool ThuisTeamIsOfClub
		{
			get
			{
				return AppData.IsTeamOfClub(ThuisTeamId);
			}
		}

		[JsonIgnore]
		public bool UitTeamIsOfClub
		{
			get
			{
				return AppData.IsTeamOfClub(UitTeamId);
			}
		}
	}
}
