/*
 * Holds a screen's analytics names as two plain strings. DataManager indexes these rows by Screen,
 * skips a null Screen and keeps the first row when a screen repeats.
 */
using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
	/// <summary>
	/// The analytics name of a screen.
	/// </summary>
	public class Analytics : IBusinessEntity
	{
		private string _screen;
		private string _screenGA;

		public string Screen
		{
			get
			{
				return _screen;
			}

			set
			{
				_screen = value;
			}
		}

		public string ScreenGA
		{
			get
			{
				return _screenGA;
			}

			set
			{
				_screenGA = value;
			}
		}
	}
}
