/*
 * Holds a competition number and a class as two plain strings, both starting null, with no
 * validation.
 */
namespace SybeDex.BL
{
	using SybeDex.BL.Contracts;

	public class DWSProfCompetitie
	{
		private string _compNummer;
		private string _klasse;

		public string CompNummer
		{
			get
			{
				return _compNummer;
			}

			set
			{
				_compNummer = value;
			}
		}

		public string Klasse
		{
			get
			{
				return _klasse;
			}

			set
			{
				_klasse = value;
			}
		}
	}
}
