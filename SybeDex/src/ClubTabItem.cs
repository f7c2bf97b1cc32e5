/*
 * Title and match kind for one tab of the club pager.
 */
using SybeDex.BL;

namespace SybeDex
{
	public class ClubTabItem
	{
		public ClubTabItem()
		{
		}

		public string Title { get; set; }

		public MatchState Type { get; set; }
	}

}
