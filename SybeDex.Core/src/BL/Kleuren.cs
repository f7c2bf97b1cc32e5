namespace SybeDex.BL
{
	/// <summary>
	/// The club's colours, hex without a leading "#".
	/// </summary>
	public class Kleuren
	{
		private string _background1;

		public string Background1
		{
			get
			{
				return _background1;
			}

			set
			{
				_background1 = value;
			}
		}
	}
}
