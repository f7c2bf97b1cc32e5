/*
 * Builds one BaseClubPage for each ClubTabItem, passing the tab's MatchState, so every page loads
 * its own data as it is created. Each page view is itself the key object, so IsViewFromObject
 * compares references and DestroyItem removes that same view from the container.
 */
using System.Collections.Generic;
using Android.App;
using Android.Support.V4.View;
using Android.Views;
using Java.Lang;
using SybeDex.BL;
using Object = Java.Lang.Object;

namespace SybeDex
{
	public class ClubPagerAdapter : PagerAdapter
	{
		private readonly List<ClubTabItem> items;
		private readonly Activity context;

		private ClubTabItem item;

		public ClubPagerAdapter(Activity context, List<ClubTabItem> items)
			: base()
		{
			this.items = items;
			this.context = context;
		}

		public override int Count { get { return items.Count; } }

		public override void DestroyItem(ViewGroup container, int position, Object objectValue)
		{
			container.RemoveView((View)objectValue);
		}

		public override int GetItemPosition(Object objectValue)
		{
			// PositionNone makes the pager treat every page as changed on a data-set change, so
			// pages are destroyed and rebuilt, which fetches their data again.
			return PositionNone;
		}

		public override bool IsViewFromObject(View view, Object objectValue)
		{
			return view == objectValue;
		}

		public override ICharSequence GetPageTitleFormatted(int position)
		{
			return new String(items[position % items.Count].Title.ToUpper());
		}

		public override Object InstantiateItem(ViewGroup container, int position)
		{
			// The item field just holds the most recently built tab; the page's type is taken from
			// it right away.
			item = items[position];

			var page = new BaseClubPage(context, item.Type);
			container.AddView(page);
			return page;
		}
	}
}
