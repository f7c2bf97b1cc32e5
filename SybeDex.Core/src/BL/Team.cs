/*
 * Holds one team of the club and its competitions. Competities can be null, which
 * MatchBase.Competitie checks before searching it. IsFavorite queries the favourites table on each
 * read.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SybeDex.DAL;

namespace SybeDex.BL
{
	/// <summary>
	/// A team of the club; its competitions are attached when the teams are loaded.
	/// </summary>
	public class Team
	{
		private string _teamId;
		private string _name;
		private string _categorie;
		private string _wedstrijddag;
		private List<Competitie> _competities;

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

		public string Categorie
		{
			get
			{
				return _categorie;
			}

			set
			{
				_categorie = value;
			}
		}

		public string Wedstrijddag
		{
			get
			{
				return _wedstrijddag;
			}

			set
			{
				_wedstrijddag = value;
			}
		}

		public List<Competitie> Competities
		{
			get
			{
				return _competities;
			}

			set
			{
				_competities = value;
			}
		}

		[JsonIgnore]
		public bool IsFavorite
		{
			get
			{
				// The empty second id cannot make this true, since DataManager.IsFavorite drops
				// matched rows whose TeamId is empty; only this team's own id counts.
				return DataManager.IsFavorite(TeamId, string.Empty);
			}
		}
	}
}
