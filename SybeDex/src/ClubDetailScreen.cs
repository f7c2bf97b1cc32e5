/*
 * Activity that shows a club's matches in two swipeable tabs under a styled title and logo.
 * OnCreate sets the layout, passes the separator to the base Init, styles the title and the tab
 * strip with the app colour, then calls getData. getData builds a results tab and a schedule tab,
 * hands them to a ClubPagerAdapter and links the pager with the strip. Each page change calls
 * LoadBanner(true).
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using Square.Picasso;
using Android.Support.V4.View;
using Android.Graphics;
using Color = Android.Graphics.Color;

namespace SybeDex
{
	[Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ClubDetailScreen : ToggleFavoritesActivity
	{
		private List<ClubTabItem> tabItems;
		private ClubPagerAdapter pagerAdapter;
		private TextView titleText;
		private ViewPager pager;
		private PagerSlidingTabStrip indicator;


		protected override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView (Resource.Layout.club_detail);

			RelativeLayout seperator = FindViewById<RelativeLayout> (Resource.Id.seperator);
			// Init and LoadBanner come from ToggleFavoritesActivity and both work with this
			// screen's separator layout.
			Init (seperator, true);

			titleText = FindViewById<TextView>(Resource.Id.title_text);
			titleText.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
			titleText.SetTextColor (Color.ParseColor (SybeDex.Color));
			titleText.Text = "cluboverzicht_titel".Translate ();

			ImageView logo = FindViewById<ImageView> (Resource.Id.logo);
			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
			{
				Picasso.With(this).Load(AppData.Config.Logo).Into(logo);
			}
				

			pager = FindViewById<ViewPager> (Resource.Id.pager);
			indicator = FindViewById<PagerSlidingTabStrip> (Resource.Id.indicator);

			// The tab text size is given as 10 dp and converted to pixels for the current screen
			// density.
			indicator.TabTextSize = AppUtils.DpToPx (10);
			indicator.IndicatorColor = Color.ParseColor (SybeDex.Color);
			indicator.ShouldExpand = true;
			indicator.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);



			getData();
		}

	

		void getData(){
			

			tabItems = new List<ClubTabItem>();
				
			// The order of adding sets the page order: index 0 shows results and index 1 shows the
			// schedule.
			tabItems.Add(new ClubTabItem { Title = "cluboverzicht_tab_uitslagen".Translate(), Type = MatchState.Result });
			tabItems.Add(new ClubTabItem { Title = "cluboverzicht_tab_programma".Translate(), Type = MatchState.Schedule });

			pagerAdapter = new ClubPagerAdapter(this, tabItems);

			pager.Adapter = pagerAdapter;
			// The strip reads its tab titles from the pager's adapter, so it is linked only after
			// pager.Adapter has been set.
			indicator.SetViewPager(pager);
			pager.PageSelected += onPageSelected;
		}



		void onPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
		{
            LoadBanner(true);
		}
	}
}
