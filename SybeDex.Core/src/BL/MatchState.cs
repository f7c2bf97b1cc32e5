namespace SybeDex.BL
{
	/// <summary>
	/// The order is live, played, to come; the home list sorts on it.
	/// </summary>
	public enum MatchState
	{
		Live,
		Result,
		Schedule
	}
}
