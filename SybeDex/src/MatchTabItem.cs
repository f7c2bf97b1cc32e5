/*
 * Describes one match detail tab: its title, the Index that MatchPagerAdapter maps to an info, map
 * or media page, and the match that page shows.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Graphics;
using Android.Support.V4.View;
using Android.OS;
using SybeDex.BL;


namespace SybeDex
{
	public class MatchTabItem
    {
		public string Title { get; set; }
		public int Index { get; set; }

		public BL.Match Match;

		public MatchTabItem()
        {
            
        }
    }
}
