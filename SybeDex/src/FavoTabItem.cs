/*
 * Plain data holder for one favourites tab: its title and the MatchState its page is built for.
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
	public class FavoTabItem
    {
		public string Title { get; set; }
		public MatchState Type { get; set; }


		public FavoTabItem()
        {
            
        }

	}
}
