using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
	/// <summary>
	/// A translated text by its key.
	/// </summary>
	public class Vertaling : IBusinessEntity
	{
		private string _sleutel;
		private string _tekst;

		public string Sleutel
		{
			get
			{
				return _sleutel;
			}

			set
			{
				_sleutel = value;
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
	}
}
