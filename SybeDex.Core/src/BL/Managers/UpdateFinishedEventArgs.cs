using System;

namespace SybeDex.BL.Managers
{
	/// <summary>
	/// Tells whether an update of the local tables went through.
	/// </summary>
	public class UpdateFinishedEventArgs : EventArgs
	{
		private bool _success;

		public UpdateFinishedEventArgs(bool success)
		{
			Success = success;
		}

		public bool Success
		{
			get
			{
				return _success;
			}

			set
			{
				_success = value;
			}
		}
	}
}
