/*
 * Shows one match's media feed as a page with pull-to-refresh, and a panel for when there is
 * nothing to list. The constructor wires up the views and starts a first load at once. Each load
 * runs AppData.GetMediaMatch on a worker thread and posts every view change back to the UI thread
 * through the parent activity. A non-empty result replaces the list's adapter and shows the list;
 * an empty one shows the no-data panel instead. The add-media button hands off to the hosting
 * MatchDetailScreen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;

using SybeDex.BL;
using SybeDex.DAL;
using Square.Picasso;

namespace SybeDex
{
	public class MatchMediaPage : LinearLayout
	{
		public ListView List;
		readonly LinearLayout noData;
		public Android.App.Activity ParentActivity;
		private List<NewsItem> items;
		private FeedAdapter adapter;
		private LayoutInflater inflater;
		private LinearLayout button;
		private ScrollChildSwipeRefreshLayout feedRefresher;
		Match match;

		public MatchMediaPage (Android.App.Activity context, Match match)
			: base(context)
		{
			ParentActivity = context;
			inflater = LayoutInflater.From (context);
			this.match = match;

			inflater.Inflate (Resource.Layout.MatchMediaPage, this);

			List = FindViewById<ListView> (Resource.Id.listView);
			button = FindViewById<LinearLayout> (Resource.Id.button);
			button.SetBackgroundColor (Color.ParseColor (SybeDex.Color));
			button.Click += showMediaOptions;
			button.Visibility = ViewStates.Gone;
			// The add-media button stays hidden for A1 competitions and is shown for every other
			// type.
			if (match.CompetitieType != CompetitieType.A1) {
				button.Visibility = ViewStates.Visible;
			}

			feedRefresher = FindViewById<ScrollChildSwipeRefreshLayout> (Resource.Id.feedRefresher);
			feedRefresher.SetColorSchemeColors(Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.material_blue_grey_50), AppUtils.GetColor(Resource.Color.material_blue_grey_60), AppUtils.GetColor(Resource.Color.material_blue_grey_70), AppUtils.GetColor(Resource.Color.twentyfive_gray));
			feedRefresher.Refresh += HandleRefresh;

			// No data
			noData = FindViewById<LinearLayout>(Resource.Id.nodata);
			var ndText = noData.FindViewById<TextView> (Resource.Id.textView1);
			var ndBackground = noData.FindViewById<ImageView> (Resource.Id.calrezoIconBackround);
			ndBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.body_text_1), PorterDuff.Mode.SrcAtop);
			var ndInner = noData.FindViewById<ImageView> (Resource.Id.calrezoIconInner);
			ndInner.Background.SetColorFilter (Color.White, PorterDuff.Mode.SrcAtop);
			ndText.Text = "no_data".Translate ().ToUpper ();
			ndText.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);
			var ndLogo = noData.FindViewById<ImageView> (Resource.Id.ivLogo);
			// Without a configured logo, the no-data panel keeps whatever image its layout sets.
			if (AppData.Config != null && !string.IsNullOrEmpty (AppData.Config.Logo)) {
				Picasso.With (ParentActivity).Load (AppData.Config.Logo).Into (ndLogo);
			}

			createFeed ();
		}

		void showMediaOptions (object sender, EventArgs e)
		{
			// show dialog to select photo, video or url option.
			var screen = ParentActivity as MatchDetailScreen;
			screen.ShowOptions ();
		}
			
		void createFeed ()
		{
			System.Console.WriteLine ("## GETTING FEED ... ##");
			feedRefresher.Measure (0, 0);
			// The indicator is switched on by hand, so the first load shows the same spinner a
			// pull gesture does.
			feedRefresher.Refreshing = true;
			// Calls the same handler a pull gesture triggers, passing null event args, which
			// HandleRefresh ignores.
			HandleRefresh (feedRefresher, null);
		}

		/// <summary>
		/// This is async void because it serves as an event handler; nothing awaits it, and
		/// createFeed returns before the feed arrives.
		/// </summary>
		private async void HandleRefresh (object sender, EventArgs e)
		{
			await getFeed ();
		}

		private void ToggleData (bool available)
		{
			// Afterwards exactly one of the list and the no-data panel is visible.
			if (available == true) {
				List.Visibility = ViewStates.Visible;
				noData.Visibility = ViewStates.Gone;
			} else {
				List.Visibility = ViewStates.Gone;
				noData.Visibility = ViewStates.Visible;
			}
		}

		async Task getFeed ()
		{
			await Task.Run (() => {
				var mediaResult = AppData.GetMediaMatch(match.MatchId);

				// A null result means no request was made; only the spinner is stopped, and the
				// current list or panel stays as it is.
				if (mediaResult == null) {
					ParentActivity.RunOnUiThread (() => {
						feedRefresher.Refreshing = false;
					});
				} else {
					mediaResult.OnSuccess ((List<NewsItem> data) => {
						System.Console.WriteLine ("## GOT FEED ##");
						ParentActivity.RunOnUiThread (() => {
							// An empty result hides the list but keeps its old adapter; a new
							// FeedAdapter is built only for a non-empty result.
							if (data.Count > 0) {
								items = data;
								adapter = new FeedAdapter (ParentActivity, items);
								List.Adapter = adapter;
								adapter.NotifyDataSetChanged ();
								ToggleData (true);	
							}
							else {
								ToggleData (false);	
							}
						});
					});
					mediaResult.OnError ((AggregateException exception) => {
					});
					// The spinner is switched off in this callback rather than in the success
					// handler.
					mediaResult.OnAlways (() => {
						ParentActivity.RunOnUiThread (() => {
							feedRefresher.Refreshing = false;
						});
					});
				}
			});
		}
	}
}
