namespace SybeDex
{
	/// <summary>
	/// A match's outcome from one team's side.
	/// </summary>
	public enum MatchResult
	{
		Winst,
		Gelijk,
		Verloren
	}
}
