namespace SybeDex.BL
{
	/// <summary>
	/// Sent lower-cased as the banner parameter.
	/// </summary>
	public enum BannerType
	{
		Mobile,
		Header,
		Splash
	}
}
