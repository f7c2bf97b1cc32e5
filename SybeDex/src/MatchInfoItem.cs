/*
 * Data for one match-info row: a title and a subtitle, which MatchInfoAdapter upper-cases when it
 * shows them.
 */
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


namespace SybeDex
{
	public class MatchInfoItem
    {
		public string Title { get; set; }
		public string Subtitle { get; set; }

		public MatchInfoItem()
        {
            
        }

	}
}
