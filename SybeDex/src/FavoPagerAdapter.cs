/*
 * Builds one BaseFavoPage for each FavoTabItem, passing the tab's Type, in the same way the club
 * pager builds its pages. Each page view is its own key object, so IsViewFromObject compares
 * references and DestroyItem removes that view. PositionNone makes every page count as changed, so
 * pages are rebuilt when the data set changes.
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
	public class FavoPagerAdapter : PagerAdapter
	{
		private readonly List<FavoTabItem> items;
		private readonly Activity context;

		private FavoTabItem item;

		public FavoPagerAdapter(Activity context, List<FavoTabItem> items)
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
			return PositionNone;
		}

		public override bool IsViewFromObject(View view, Object objectValue)
		{
			return view == objectValue;
		}

		public override ICharSequence GetPageTitleFormatted(int position)
		{
			// The title index wraps around the item count; with two tabs, position 2 gets the
			// title of tab 0.
			return new String(items[position % items.Count].Title.ToUpper());
		}

		public override Object InstantiateItem(ViewGroup container, int position)
		{
			// The item field just holds the most recently built tab; only its Type is used to
			// create the page.
			item = items[position];

			var page = new BaseFavoPage(context, item.Type);
			container.AddView(page);

			return page;
		}
	}
}
