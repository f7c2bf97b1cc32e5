/*
 * Holds a club tweet's user, text and time. Html wraps the user, prefixed with "@", and the text
 * in a minimal page, and NewsItem uses Datum as the feed date.
 */
using System;
using Newtonsoft.Json;

namespace SybeDex.BL
{
	/// <summary>
	/// A tweet of the club.
	/// </summary>
	public class Tweet
	{
		private string _gebruiker;
		private string _tekst;
		private DateTime _datum;

		public string Gebruiker
		{
			get
			{
				return _gebruiker;
			}

			set
			{
				_gebruiker = value;
			}
		}

		public string Tekst
		{
			get
			{
				return _tekst;
			}

			set
			{
				_tekst = value;
			}
		}

		public DateTime Datum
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

		[JsonIgnore]
		public string Html
		{
			get
			{
				return "<html><body><p><b>@" + Gebruiker + "</b></p><p>" + Tekst + "</p></body></html>";
			}
		}
	}
}
