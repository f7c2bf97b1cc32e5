/*
 * Shows the canceled matches in a pull-to-refresh list, with the sliding favorites menu of
 * ToggleFavoritesActivity set up through Init. OnCreate styles the header and the no-data panel,
 * subscribes HandleRefresh to the refresher and calls it once right away. HandleRefresh runs
 * GetData on a worker thread. GetData asks AppData.GetMatchesCanceled(false) for a result and
 * registers success and error callbacks. Those callbacks switch back to the UI thread to stop the
 * spinner and then either bind a ClubMatchesAdapter or show the no-data panel through ToggleData.
 * Tapping a row opens MatchDetailScreen for that match.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;

using Android.OS;
using Android.Widget;
using System.Collections.Generic;
using Android.Views;
using System.Threading.Tasks;
using Square.Picasso;
using Android.Content;
using Android.Support.V4.Widget;
using Java.Lang;
using Android.Gms.Analytics;
using SybeDex.DAL;

namespace SybeDex
{
	[Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class CanceledDetailScreen : ToggleFavoritesActivity
	{


		TextView titleText;

		public ScrollChildSwipeRefreshLayout FeedRefresher;
		public com.refractored.components.stickylistheaders.StickyListHeadersListView List;

		LinearLayout noData;

		public Activity ParentActivity;
		ClubMatchesAdapter adapter;

		/// <summary>
		/// Init has to run after SetContentView, because it looks up the menu views inside the
		/// MainContent layout.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.DetailContent);
			ParentActivity = this;


			RelativeLayout layout = FindViewById<RelativeLayout>(Resource.Id.MainContent);

			Init(layout);


			titleText = FindViewById<TextView>(Resource.Id.ContentTitle);
			titleText.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
			titleText.SetTextColor(Color.ParseColor(SybeDex.Color));
			titleText.Text = "teams_afgelastingen".Translate();

			ImageView headerLogo = FindViewById<ImageView>(Resource.Id.headerLogo);

			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
			{
				Picasso.With(this).Load(AppData.Config.Logo).Into(headerLogo);
			}
			FeedRefresher = FindViewById<ScrollChildSwipeRefreshLayout>(Resource.Id.MyRefresher);

			FeedRefresher.SetColorSchemeColors(
			Color.ParseColor(SybeDex.Color),
			AppUtils.GetColor(Resource.Color.xam_dark_blue),
			AppUtils.GetColor(Resource.Color.xam_purple),
			AppUtils.GetColor(Resource.Color.xam_orange),
			AppUtils.GetColor(Resource.Color.xam_green)
			);


			RunOnUiThread(() =>
			{
				// The refresher is measured before Refreshing is set, so it has a size when the
				// spinner is shown during OnCreate.
				FeedRefresher.Measure(View.MeasureSpec.Unspecified, View.MeasureSpec.Unspecified);
				FeedRefresher.Refreshing = true;
			});
			FeedRefresher.Refresh += HandleRefresh;

			// Called directly once so the first load starts without a pull gesture; the null event
			// args are never read by HandleRefresh.
			HandleRefresh(FeedRefresher, null);

			List = FindViewById<com.refractored.components.stickylistheaders.StickyListHeadersListView>(Resource.Id.List);
			noData = FindViewById<LinearLayout>(Resource.Id.noDataGroup);
			TextView noDataText = noData.FindViewById<TextView>(Resource.Id.noDataText);
			noDataText.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
			ImageView noDataCircleRed = noData.FindViewById<ImageView>(Resource.Id.noDataCircleRed);
			noDataCircleRed.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.xam_red), PorterDuff.Mode.SrcAtop);
			ImageView noDataCircleWhite = noData.FindViewById<ImageView>(Resource.Id.noDataCircleWhite);
			noDataCircleWhite.Background.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
			noDataText.Text = "no_data".Translate().ToUpper();

			ImageView noDataLogo = noData.FindViewById<ImageView>(Resource.Id.NoDataLogo);

			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
			{
				Picasso.With(this).Load(AppData.Config.Logo).Into(noDataLogo);
			}


			LoadBanner(true);

		}

		/// <summary>
		/// This is async void because it is an event handler. It turns the spinner on again so that
		/// a pull and the direct call behave the same, then runs GetData on a thread-pool thread,
		/// whose callbacks turn the spinner off.
		/// </summary>
		async void HandleRefresh(object sender, EventArgs e)
		{
			RunOnUiThread(() => FeedRefresher.Refreshing = true);
			await System.Threading.Tasks.Task.Run(() => GetData());
		}

		/// <summary>
		/// Reads the match at the tapped position from the current adapter and passes its MatchId,
		/// ClubTeamId and CompId as the extras matchId, clubTeamId and compId.
		/// </summary>
		void showMatch(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
		{
			if (adapter != null)
			{

				BL.Match match = adapter[e.Position];
				Intent intent = new Intent(this, typeof(MatchDetailScreen));
				intent.PutExtra("matchId", match.MatchId);
				intent.PutExtra("clubTeamId", match.ClubTeamId);
				intent.PutExtra("compId", match.CompId);
				// The detail screen is started from ParentActivity, this screen (set in OnCreate).
				// When it is finishing, a tap does nothing.
				if (ParentActivity != null && !ParentActivity.IsFinishing)
				{
					ParentActivity.StartActivity(intent);
				}


			}
		}

		/// <summary>
		/// Shows either the list or the no-data panel, never both: true shows the list and false
		/// shows the panel.
		/// </summary>
		public void ToggleData(bool available)
		{
			if (available)
			{
				List.Visibility = ViewStates.Visible;
				noData.Visibility = ViewStates.Gone;

			}
			else
			{
				List.Visibility = ViewStates.Gone;
				noData.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Runs off the UI thread when called from HandleRefresh, so every view change inside is
		/// posted with RunOnUiThread. A null result from AppData is handled like a failed fetch.
		/// </summary>
		void GetData()
		{
			var result = AppData.GetMatchesCanceled(false);

			

			if (result != null)
			{
				result.OnSuccess(data =>
				{
					Console.WriteLine("CANCELED DATA :" + data.Count);

					// A late result is not applied once the activity is finishing, so the views of
					// a closing screen are left alone.
					if (!IsFinishing)
					RunOnUiThread(() =>
					{
						FeedRefresher.Refreshing = false;
						if (data.Count > 0)
						{
							// A new adapter is built on every successful refresh. The click
							// handler is removed before it is added, so repeated refreshes keep
							// exactly one subscription.
							adapter = new ClubMatchesAdapter(this, data);
							List.ItemClick -= showMatch;
							List.ItemClick += showMatch;
							List.Adapter = adapter;
							ToggleData(true);


						}
						else
						{
							// An empty result shows the no-data panel, the same as a failure.
							Console.WriteLine("NO PROGRAM DATA");
							ToggleData(false);
						}
					});

				});

				// A failed fetch stops the spinner and shows the no-data panel.
				result.OnError(e => RunOnUiThread(() =>
				{
					FeedRefresher.Refreshing = false;
					ToggleData(false);
				}));

			}
			else RunOnUiThread(() =>
			{
				Console.WriteLine("ERROR PROGRAM DATA");
				FeedRefresher.Refreshing = false;
				ToggleData(false);

			});
		}
	}
}
