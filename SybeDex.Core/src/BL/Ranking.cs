/*
 * Holds one line of a poule ranking as plain names and counts; each int field stays 0 until set.
 * IsOfClub is the only computed value. It asks AppData on every read whether TeamId belongs to the
 * club, and it is kept out of JSON.
 */
using Newtonsoft.Json;
using SybeDex.DAL;

namespace SybeDex.BL
{
	/// <summary>
	/// A team's line in a poule's ranking for one period ("S" is the standing).
	/// </summary>
	public class Ranking
	{
		private string _teamId;
		private string _periode;
		private string _naam;
		private string _logo;
		/// <summary>
		/// Position as sent; nothing in this class computes or checks it against the other lines.
		/// </summary>
		private int _positie;
		private int _gespeeld;
		private int _gewonnen;
		private int _gelijk;
		private int _verloren;
		/// <summary>
		/// Points as given, stored apart from PuntenMindering; nothing here subtracts the
		/// deduction.
		/// </summary>
		private int _punten;
		/// <summary>
		/// Goals for and against are kept separately; no goal difference is derived in this class.
		/// </summary>
		private int _doelpuntenVoor;
		private int _doelpuntenTegen;
		private int _puntenMindering;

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

		public string Periode
		{
			get
			{
				return _periode;
			}

			set
			{
				_periode = value;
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

		public int Positie
		{
			get
			{
				return _positie;
			}

			set
			{
				_positie = value;
			}
		}

		public int Gespeeld
		{
			get
			{
				return _gespeeld;
			}

			set
			{
				_gespeeld = value;
			}
		}

		public int Gewonnen
		{
			get
			{
				return _gewonnen;
			}

			set
			{
				_gewonnen = value;
			}
		}

		public int Gelijk
		{
			get
			{
				return _gelijk;
			}

			set
			{
				_gelijk = value;
			}
		}

		public int Verloren
		{
			get
			{
				return _verloren;
			}

			set
			{
				_verloren = value;
			}
		}

		public int Punten
		{
			get
			{
				return _punten;
			}

			set
			{
				_punten = value;
			}
		}

		public int DoelpuntenVoor
		{
			get
			{
				return _doelpuntenVoor;
			}

			set
			{
				_doelpuntenVoor = value;
			}
		}

		public int DoelpuntenTegen
		{
			get
			{
				return _doelpuntenTegen;
			}

			set
			{
				_doelpuntenTegen = value;
			}
		}

		public int PuntenMindering
		{
			get
			{
				return _puntenMindering;
			}

			set
			{
				_puntenMindering = value;
			}
		}

		[JsonIgnore]
		public bool IsOfClub
		{
			get
			{
				// Evaluated on each read, so it follows whatever teams AppData holds at that
				// moment.
				return AppData.IsTeamOfClub(TeamId);
			}
		}
	}
}
