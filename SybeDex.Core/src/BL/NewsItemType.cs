namespace SybeDex.BL
{
	/// <summary>
	/// Iterated by the feed filter and parsed back by name, so every name stands for one value.
	/// </summary>
	public enum NewsItemType
	{
		UNKNOWN,
		NONE,
		Match,
		RSS,
		TWITTER,
		INSTAGRAM,
		YOUTUBE,
		Education,
		Personal,
		Assist,
		Goal,
		Important,
		Pass,
		Red,
		Yellow
	}
}
