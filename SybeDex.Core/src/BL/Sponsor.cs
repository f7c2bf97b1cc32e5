using SQLite;
using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
	/// <summary>
	/// A sponsor banner; Image keeps the downloaded banner as PNG bytes.
	/// </summary>
	public class Sponsor : IBusinessEntity
	{
		private string _banner;
		private byte[] _image;

		[PrimaryKey]
		public string Banner
		{
			get
			{
				return _banner;
			}

			set
			{
				_banner = value;
			}
		}

		public byte[] Image
		{
			get
			{
				return _image;
			}

			set
			{
				_image = value;
			}
		}
	}
}
