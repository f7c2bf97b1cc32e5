/*
 * Shows one list of club matches, for the MatchState it is given, inside a swipe-to-refresh
 * container, with a panel to show instead when there is nothing to list. Init inflates the layout,
 * colours the refresher, hooks HandleRefresh to the Refresh event and calls it once at once, then
 * finds the list and the empty panel and styles that panel. HandleRefresh asks AppData for matches
 * on a thread-pool task. It then posts back to the UI thread to stop the spinner and either bind a
 * new ClubMatchesAdapter or show the empty panel through ToggleData. Tapping a row opens
 * MatchDetailScreen for that match.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using Square.Picasso;
using com.refractored.components.stickylistheaders;

namespace SybeDex
{
	public class BaseClubPage : LinearLayout
	{
		public ScrollChildSwipeRefreshLayout FeedRefresher;
		public StickyListHeadersListView List;
		LinearLayout noData;
		public Activity ParentActivity;
		/// <summary>
		/// Replaced by a new adapter on each refresh that returns matches; showMatch reads it to
		/// map a tapped position to its Match.
		/// </summary>
		ClubMatchesAdapter adapter;
		public string TeamId;
		public Competitie Competitie;

		LayoutInflater inflater;

		/// <summary>
		/// Passed to AppData.GetMatchesRecent on every refresh, so a page only ever shows the one
		/// kind of match it was built with.
		/// </summary>
		MatchState type;

		public BaseClubPage(Activity context, MatchState type)
			: base(context)
		{
			Init(context, type);
		}

		public void Init(Activity context, MatchState type)
		{

			ParentActivity = context;

			inflater = LayoutInflater.From(context);
			this.type = type;

			inflater.Inflate(Resource.Layout.club_detail_programma, this);

			FeedRefresher = FindViewById<ScrollChildSwipeRefreshLayout>(Resource.Id.feedRefresher);
			FeedRefresher.SetColorSchemeColors(new int[] {
				Color.ParseColor (SybeDex.Color),
				AppUtils.GetColor(Resource.Color.blue), 
				AppUtils.GetColor(Resource.Color.green), 
				AppUtils.GetColor(Resource.Color.red), 
				AppUtils.GetColor(Resource.Color.yellow)});

			// Posted through RunOnUiThread, so the spinner is switched on in a later pass of the
			// UI queue, not during this call.
			context.RunOnUiThread(() => {
				FeedRefresher.Measure(View.MeasureSpec.Unspecified, View.MeasureSpec.Unspecified);
				FeedRefresher.Refreshing = true;
			});

			// Subscribing before the direct call below means later pull-to-refresh gestures run
			// the same loader as the first load.
			FeedRefresher.Refresh += HandleRefresh;

			// Execute update on current type
			HandleRefresh(FeedRefresher, null);

			List = FindViewById<StickyListHeadersListView> (Resource.Id.list);
			noData = FindViewById<LinearLayout> (Resource.Id.no_data);


			TextView noText = noData.FindViewById<TextView>(Resource.Id.no_text);
			ImageView noMiddle = noData.FindViewById<ImageView>(Resource.Id.column);
			// Tints the empty panel's two column backgrounds: light grey for the outer one and
			// white for the inner one.
			noMiddle.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.grey_light), PorterDuff.Mode.SrcAtop);
			ImageView noInner = noData.FindViewById<ImageView>(Resource.Id.column2);
			noInner.Background.SetColorFilter(Android.Graphics.Color.White, PorterDuff.Mode.SrcAtop);
			noText.Text = "no_data".Translate ().ToUpper();
			noText.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);

			ImageView noLogo = noData.FindViewById<ImageView>(Resource.Id.no_logo);
			// The logo is loaded only when a config with a non-empty logo URL exists; otherwise
			// the image keeps whatever the layout gives it.
			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
			{
				Picasso.With(ParentActivity).Load(AppData.Config.Logo).Into(noLogo);
			}
		}


		/// <summary>
		/// Nothing follows the await, so all view changes happen inside the RunOnUiThread
		/// delegates, because the fetch runs on a thread-pool thread where views must not be
		/// touched.
		/// </summary>
		async void HandleRefresh(object sender, System.EventArgs e)
		{
			System.Console.WriteLine("### UPDATE FAVO : " + type + " ###");

			ParentActivity.RunOnUiThread (delegate {
				FeedRefresher.Refreshing = true;
			});
		

			await System.Threading.Tasks.Task.Run(delegate {

				var result = AppData.GetMatchesRecent (false, type);

				// A null result means no request was made, so the spinner is stopped and the empty
				// panel is shown straight away.
				if (result != null) {

					result.OnSuccess(delegate(List<Match> data) {
					
						System.Console.WriteLine ("PROGRAM DATA :" + data.Count);

						ParentActivity.RunOnUiThread (delegate {
		

							FeedRefresher.Refreshing = false;

							if (data.Count > 0) {
								adapter = new ClubMatchesAdapter (ParentActivity, data);

								// Removing the handler before adding it keeps one subscription
								// across repeated refreshes, so a tap opens one detail screen, not
								// one per refresh.
								List.ItemClick -= showMatch;
								List.ItemClick += showMatch;
								List.Adapter = adapter;
								ToggleData(true);
							}
							else
							{
								System.Console.WriteLine("NO PROGRAM DATA");
								ToggleData(false);
							}
							

						});

					});

				} else {


					ParentActivity.RunOnUiThread (delegate {
						System.Console.WriteLine("NO PROGRAM DATA");
						FeedRefresher.Refreshing = false;
						ToggleData(false);
					});
				}


			});
		}

		void showMatch(object sender, AdapterView.ItemClickEventArgs e)
		{
			// Until a refresh has bound an adapter, taps are ignored.
			if (adapter != null)
			{
				var match = adapter[e.Position];
				var intent = new Intent(ParentActivity, typeof(MatchDetailScreen));
				// The detail screen gets the match, club team and competition ids under the keys
				// matchId, clubTeamId and compId.
				intent.PutExtra("matchId", match.MatchId);
				intent.PutExtra("clubTeamId", match.ClubTeamId);
				intent.PutExtra("compId", match.CompId);
				ParentActivity.StartActivity(intent);
			}
		}

		/// <summary>
		/// Keeps exactly one of the list and the empty panel visible; the other is set to Gone, so
		/// it takes no space.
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


	}
}
