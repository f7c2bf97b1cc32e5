/*
 * Extends a poule match with its venue, referee, field and competition type, and adds three values
 * computed on each read. IsFavorite asks DataManager, which queries the local favourites table
 * every time. Details and ShareMatchText build text from the inherited Date, Tijd, StateText and
 * Competitie. All three are marked JsonIgnore, so serialising a match writes only the stored
 * fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SybeDex.DAL;

namespace SybeDex.BL
{
	/// <summary>
	/// A recent match of the club, with its venue and details.
	/// </summary>
	public class Match : MatchBase
	{
		private string _facilityNaam;
		private string _facilityAdres;
		private string _facilityPostcode;
		private string _facilityStad;
		private double _lat;
		private double _lon;
		private string _scheidsrechter;
		private string _veld;
		private CompetitieType _competitieType;

		public string FacilityNaam
		{
			get
			{
				return _facilityNaam;
			}

			set
			{
				_facilityNaam = value;
			}
		}

		public string FacilityAdres
		{
			get
			{
				return _facilityAdres;
			}

			set
			{
				_facilityAdres = value;
			}
		}

		public string FacilityPostcode
		{
			get
			{
				return _facilityPostcode;
			}

			set
			{
				_facilityPostcode = value;
			}
		}

		public string FacilityStad
		{
			get
			{
				return _facilityStad;
			}

			set
			{
				_facilityStad = value;
			}
		}

		public double Lat
		{
			get
			{
				return _lat;
			}

			set
			{
				_lat = value;
			}
		}

		public double Lon
		{
			get
			{
				return _lon;
			}

			set
			{
				_lon = value;
			}
		}

		public string Scheidsrechter
		{
			get
			{
				return _scheidsrechter;
			}

			set
			{
				_scheidsrechter = value;
			}
		}

		public string Veld
		{
			get
			{
				return _veld;
			}

			set
			{
				_veld = value;
			}
		}

		public CompetitieType CompetitieType
		{
			get
			{
				return _competitieType;
			}

			set
			{
				_competitieType = value;
			}
		}

		/// <summary>
		/// A favourite when either team is one of the favourite teams.
		/// </summary>
		[JsonIgnore]
		public bool IsFavorite
		{
			get
			{
				// Passes both team ids, so a match counts when either side is followed.
				return DataManager.IsFavorite(ThuisTeamId, UitTeamId);
			}
		}

		/// <summary>
		/// The facts that are known, each a title with its value.
		/// </summary>
		[JsonIgnore]
		public Dictionary<string, string> Details
		{
			get
			{
				// A new dictionary is built on every read, in this order of titles; the titles are
				// distinct, so no key is added twice.
				var details = new Dictionary<string, string>();
				details.AddIfNotEmpty("Datum", Date.ToStringNL("D"));
				details.AddIfNotEmpty("Aanvang", Tijd);
				// Passes null when no loaded team has this match's ClubTeamId, or that team has no
				// competition with its CompId.
				details.AddIfNotEmpty("Competitie", Competitie != null ? Competitie.ClassName : null);
				details.AddIfNotEmpty("Accommodatie", FacilityNaam);
				details.AddIfNotEmpty("Veld", Veld);
				details.AddIfNotEmpty("Scheidsrechter", Scheidsrechter);
				return details;
			}
		}

		[JsonIgnore]
		public string ShareMatchText
		{
			get
			{
				// For example, home A and away B with a 2-1 score after the start give "A - B 2-1
				// (" plus the date as "dd MMM yyyy" and ")". Before the start, StateText gives the
				// kickoff time instead of the score.
				return ThuisClub + " - " + UitClub + " " + StateText + " (" + Date.ToStringNL("dd MMM yyyy") + ")";
			}
		}
	}
}
