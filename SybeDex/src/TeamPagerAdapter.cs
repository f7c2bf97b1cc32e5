/*
 * ViewPager adapter for a team's competition tabs. For each TabItem it creates a TeamPage,
 * ScorePage, PositionPage or ProgramPage, chosen by the item's Type and given the tab's team id
 * and competition. GetItemPosition returns PositionNone, so NotifyDataSetChanged makes the pager
 * drop all its pages and create them again.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V4.View;
using Android.OS;
using SybeDex.BL;
using Java.Lang;

namespace SybeDex
{
	public class TeamPagerAdapter : PagerAdapter
	{
		private readonly List<TabItem> items;
		private readonly Activity context;
		/// <summary>
		/// Holds only the tab last passed to InstantiateItem and is overwritten on every call.
		/// </summary>
		private TabItem item;

		public TeamPagerAdapter(Activity context, List <TabItem> items)
		{
			this.items = items;
			this.context = context;
		}

		public override int Count { get { return items.Count; } }

		public override void DestroyItem (ViewGroup container, int position, Java.Lang.Object @object)
		{
			container.RemoveView((View)@object);
		}
		
		/// <summary>
		/// PositionNone makes the pager recreate pages on NotifyDataSetChanged.
		/// </summary>
		public override int GetItemPosition (Java.Lang.Object @object)
		{ return PositionNone; }
		
		public override bool IsViewFromObject(View view, Java.Lang.Object @object)
		{ return view == @object; }
		
		/// <summary>
		/// The modulo keeps the index in range; with 4 tabs, position 5 shows the title of tab 1.
		/// </summary>
		public override ICharSequence GetPageTitleFormatted(int position)
		{ return new Java.Lang.String(items[position % items.Count].Title .ToUpper()); }

		public override Java.Lang.Object InstantiateItem (ViewGroup container, int position)
		{
			item = items [position];

			View itemView = null;
			switch (item.Type) {
			 		case AppEnums.CompetitionViewType.Team : // Selectie
						// item.Team must be non-null, because every branch reads its TeamId.
						itemView = new TeamPage (context, item.Team.TeamId, item.Competitie);
						break;
					case AppEnums.CompetitionViewType.Uitslagen : // Uitslagen
						itemView = new ScorePage(context, item.Team.TeamId, item.Competitie);
						break;
					case AppEnums.CompetitionViewType.Stand : // Stand
						itemView = new PositionPage(context, item.Team.TeamId, item.Competitie);
						break;
					// Any other Type falls through to ProgramPage, so every tab gets a page.
					default : // Programma
						itemView = new ProgramPage(context, item.Team.TeamId, item.Competitie);
						break;
			}

			container.AddView (itemView);

			return itemView;
		}

	}
}
