namespace SybeDex.BL
{
	/// <summary>
	/// Kind of a menu item or page; ShareMenu shares the app, Share is a page that does.
	/// </summary>
	public enum ScreenType
	{
		Home = 1,
		News,
		Teams,
		Photos,
		ShareMenu,
		Sponsors,
		More,
		Feedback,
		Share
	}
}
