/*
 * ViewPager adapter for the match detail tabs. It builds an info, map or media page from each
 * MatchTabItem's Index, not from its position. InstantiateItem records each page in views at its
 * position, so the owning screen can forward activity lifecycle calls by position. Only the map
 * page, Index 1, acts on those calls. The Bundle given at construction goes to the map page only.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Android.App;

namespace SybeDex
{
	public class MatchPagerAdapter : PagerAdapter
	{
		private readonly List<MatchTabItem> items;
		private Activity context;
		/// <summary>
		/// Holds the last created page of each tab at its position, as the lifecycle forwarding
		/// indexes it.
		/// </summary>
		private readonly List<View> views;
		/// <summary>
		/// Saved state handed to MatchMapPage; it is null when the adapter is built without one.
		/// </summary>
		private Bundle bundle;


		/// <summary>
		/// Optional constructor parameter: callers without saved state pass nothing and the field
		/// stays null.
		/// </summary>
		public MatchPagerAdapter(Activity context, List<MatchTabItem> items, Bundle bundle = null)
		{
			views = new List<View> ();
			this.items = items;
			this.context = context;
			this.bundle = bundle;

			System.Console.WriteLine ("### PAGER BUNDLE : " + bundle);
		}

		public override int Count { get { return items.Count; } }

		public override void DestroyItem (ViewGroup container, int position, Java.Lang.Object objectValue)
		{
			container.RemoveView((View)objectValue);
		}
			
		/// <summary>
		/// Returning PositionNone makes the pager rebuild pages after a data change.
		/// </summary>
		public override int GetItemPosition (Java.Lang.Object objectValue)
		{ return PositionNone; }
		
		public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
		{ return view == objectValue; }

		public override ICharSequence GetPageTitleFormatted(int position)
		{ return new Java.Lang.String(items[position % items.Count].Title .ToUpper()); }

		public override Java.Lang.Object InstantiateItem (ViewGroup container, int position)
		{
			MatchTabItem item = items [position];

			View itemView = null;
			switch (item.Index) {
			case 0:
				itemView = new MatchInfoPage (context, item.Match);
				break;
			case 1:
				System.Console.WriteLine ("### PAGER BUNDLE MAP : " + bundle);
				itemView = new MatchMapPage (context, bundle, item.Match);
				break;
			case 2:
				itemView = new MatchMediaPage (context, item.Match);
				break;
			}

			// Pads with nulls so that a page created out of order can be stored at its own index,
			// for example position 2 before 0 and 1. A recreated page replaces the earlier entry.
			while (views.Count <= position)
				views.Add(null);
			views[position] = itemView;
			container.AddView (itemView);

			return itemView;

		}

		/// <summary>
		/// For a map tab, each forwarder casts the stored page and calls the matching MatchMapPage
		/// method; for other tabs it does nothing. OnResume, OnDestroy and OnLowMemory need the map
		/// page to be instantiated already. OnPause checks for null first.
		/// </summary>
		public void OnResume(int position) {
			System.Console.WriteLine("### MATCHPAGER ADAPTER ONRESUME : " + position);
			MatchTabItem item = items [position];
			if (item.Index == 1) {
				MatchMapPage page = views [position]  as MatchMapPage;
				page.OnResume ();

			}
		}

		public void OnDestroy(int position) {
			System.Console.WriteLine("### MATCHPAGER ADAPTER ONDESTROY : " + position);
			MatchTabItem item = items [position];
			if (item.Index == 1) {
				MatchMapPage page = views [position]  as MatchMapPage;
				page.OnDestroy ();
			}
		}

		public void OnPause(int position) {
			System.Console.WriteLine ("### MATCHPAGER ADAPTER ONPAUSE : " + position);
			MatchTabItem item = items [position];
			if (item.Index == 1 && views [position] != null) {
				MatchMapPage page = views [position] as MatchMapPage;
				page.OnPause ();
			}
		}

		public void OnLowMemory(int position) {
			System.Console.WriteLine("### MATCHPAGER ADAPTER ONLOWMEMORY : " + position);
			MatchTabItem item = items [position];
			if (item.Index == 1) {
				MatchMapPage page = views [position]  as MatchMapPage;
				page.OnLowMemory ();

			}

		}
	}
}
