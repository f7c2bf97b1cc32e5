/*
 * Carries one media item as five independent strings: title, description, file name, file type and
 * the file value itself. Each starts null, and nothing ties Filename, Filetype and File together.
 */
namespace SybeDex.BL
{
	public class MediaFile
	{
		private string _title;
		private string _description;
		private string _filename;
		private string _filetype;
		private string _file;

		public string Title
		{
			get
			{
				return _title;
			}

			set
			{
				_title = value;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}

			set
			{
				_description = value;
			}
		}

		public string Filename
		{
			get
			{
				return _filename;
			}

			set
			{
				_filename = value;
			}
		}

		public string Filetype
		{
			get
			{
				return _filetype;
			}

			set
			{
				_filetype = value;
			}
		}

		public string File
		{
			get
			{
				return _file;
			}

			set
			{
				_file = value;
			}
		}
	}
}
