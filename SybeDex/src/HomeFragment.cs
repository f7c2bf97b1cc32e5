/*
 * Builds a home screen with a news list under a swipe-to-refresh layout and a paged strip of match
 * scores above it. Creating the view starts a feed refresh at once. The feed call and its
 * callbacks run inside Task.Run, and the OnAlways callback stops the spinner and starts the match
 * load. Non-empty match data goes to a ScoreBuilder, whose Completed event fills the score pager;
 * empty, null or failed results hide the loader and, in most cases, the score strip. Background
 * callbacks change views only through Activity.RunOnUiThread, and tapping a row opens an HTML or
 * match detail screen depending on the item's type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Support.V4.View;
using Square.Picasso;
using Lsjwzh.Widget.MaterialLoadingProgressBar;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.OS;

using SybeDex.DAL;
using SybeDex.BL;

namespace SybeDex
{
	public class HomeFragment : Fragment
	{
		ListView list;
		/// <summary>
		/// Replaced by a new adapter on every successful feed load, and row clicks read their item
		/// from it.
		/// </summary>
		FeedAdapter adapter;
		List<NewsItem> items;

		View view;

		ViewPager pager;
		LinePageIndicator indicator;
		/// <summary>
		/// Stays null until the score builder reports items, so page selections before then are
		/// ignored.
		/// </summary>
		ScorePagerAdapter pagerAdapter;

		CircleProgressBar loader;

		LinearLayout scoreView;

		ScrollChildSwipeRefreshLayout feedRefresher;

		public HomeFragment() {

		}

		public override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			Console.WriteLine("### HOME FRAGMENT ###");
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			view = inflater.Inflate(Resource.Layout.screen_feed, container, false);
			view.RequestFocus();

			scoreView = view.FindViewById<LinearLayout>(Resource.Id.feed_score);

			var header = view.FindViewById<RelativeLayout>(Resource.Id.screen_header);
			header.SetBackgroundColor(Color.ParseColor(SybeDex.Color));

			var logo = view.FindViewById<ImageView>(Resource.Id.header_logo);
			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo)) {
				Picasso.With(Activity).Load(AppData.Config.Logo).Into(logo);
			}

			list = view.FindViewById<ListView>(Resource.Id.listview);
			pager = view.FindViewById<ViewPager>(Resource.Id.score_pager);

			// Keeps up to three pages on each side of the current one alive, so swiping between
			// nearby scores doesn't rebuild them.
			pager.OffscreenPageLimit = 3;
			pager.PageSelected += Pager_PageSelected;

			list.ItemClick += onFeedItemClick;

			indicator = view.FindViewById<LinePageIndicator>(Resource.Id.score_indicator);

			loader = view.FindViewById<CircleProgressBar>(Resource.Id.loader);
			loader.SetColorSchemeColors(new int[] { Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.blue), AppUtils.GetColor(Resource.Color.green), AppUtils.GetColor(Resource.Color.orange), AppUtils.GetColor(Resource.Color.red) });
			loader.Visibility = ViewStates.Visible;

			feedRefresher = view.FindViewById<ScrollChildSwipeRefreshLayout>(Resource.Id.feed_refresher);
			feedRefresher.SetColorSchemeColors(new int[] { Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.blue), AppUtils.GetColor(Resource.Color.green), AppUtils.GetColor(Resource.Color.orange), AppUtils.GetColor(Resource.Color.red) });

			feedRefresher.Refresh += HandleFeedRefresh;

			feedRefresher.Measure(View.MeasureSpec.Unspecified, View.MeasureSpec.Unspecified);
			// Starts the first load by calling the refresh handler directly, so the spinner and
			// feed fetch run on open just as a pull would.
			this.HandleFeedRefresh(feedRefresher, null);

			return view;
		}

		/// <summary>
		/// Declared async void because it is a Refresh event handler. It turns the spinner on, and
		/// the OnAlways callback in getFeed turns it off again.
		/// </summary>
		private async void HandleFeedRefresh(object sender, EventArgs e) {
			Console.WriteLine("### HANDLE FEED ###");

			feedRefresher.Refreshing = true;

			await getFeed();
		}

		/// <summary>
		/// Tells the score adapter which page is now shown so it can update that page.
		/// </summary>
		void Pager_PageSelected(object sender, ViewPager.PageSelectedEventArgs e) {
			if (pagerAdapter != null) {
				Console.WriteLine("PAGE SELECTED : " + e.Position);
				pagerAdapter.Update(e.Position);
			}
		}

		/// <summary>
		/// Lets the UI-thread OnAlways callback start the match load without awaiting it.
		/// </summary>
		private async void HandlePager() {
			Console.WriteLine("### HANDLE MATCHES ###");
			await getMatches();
		}

		private async Task getFeed() {
			// The feed call and the registration of its callbacks run on a worker thread, so any
			// view work inside must be posted back to the UI thread.
			await Task.Run(() => {
				
				Console.WriteLine("### GETTING NEWS FEED ###");

				AppResult<List<NewsItem>> res = AppData.GetNewsFeed(true);
				if (res != null) {
					res.OnSuccess((List<NewsItem> data) => {
						Console.WriteLine("### NEWS FEED SUCCESS ###");

						if (data != null) {

							// Copies the result into a new list for the new adapter.
							items = new List<NewsItem>();
							foreach (NewsItem item in data) {
								items.Add(item);
							}

							// If a refresh finishes after the fragment has left its activity, or
							// while the activity is closing, the old list stays in place.
							if (this.Activity != null && !this.Activity.IsFinishing) {
								Activity.RunOnUiThread(() => {
									// Each load gets a new adapter instead of updating the old
									// one, which keeps the adapter paired with the rows that
									// onFeedItemClick reads.
									adapter = new FeedAdapter(Activity, items);

									if (list != null) {
										list.Adapter = adapter;
										adapter.NotifyDataSetChanged();
									}
								});
							}
						}
					});

					res.OnError((AggregateException ex) => {
						Console.WriteLine("### NEWS FEED ERROR ###");
					});

					// The spinner is reset and the match load is chained here, so scores load only
					// after the feed result has been handled.
					res.OnAlways(() => {
						if (this.Activity != null && !this.Activity.IsFinishing) {
							Activity.RunOnUiThread(() => {
								feedRefresher.Refreshing = false;
								this.HandlePager();
							});
						}
					});
				}
			});
		}

		private void onFeedItemClick(object sender, AdapterView.ItemClickEventArgs e) {
			// The item is taken from the adapter whose rows were tapped, not from items, which a
			// refresh may already have replaced.
			NewsItem newsItem = adapter[e.Position];

			// Formats the day as two digits plus the abbreviated month name in the current
			// culture, upper-cased for the detail screen's label.
			string date = newsItem.Date.ToString("dd MMM").ToUpper();
			string type = newsItem.Type.ToString();

			// Any other item type matches no case, so tapping it does nothing.
			switch (newsItem.Type) {
				case NewsItemType.RSS:
					this.showFeedDetail(date, type, newsItem.RSSEntry.Html);
					break;
				case NewsItemType.TWITTER:
					this.showFeedDetail(date, type, newsItem.Tweet.Html);
					break;
				case NewsItemType.Match:
					this.showMatchDetail(newsItem.Match);
					break;
			}
		}

		private void showFeedDetail(string date, string type, string html) {
			Intent nextScreen = new Intent(Activity, typeof(FeedDetailScreen));

			// Passes the date, type and HTML under fixed extra keys, which the detail screen has
			// to read by the same names.
			nextScreen.PutExtra("date", date);
			nextScreen.PutExtra("type", type);
			nextScreen.PutExtra("html", html);

			StartActivity(nextScreen);
		}

		/// <summary>
		/// Hides the score strip and loader whenever the builder reports failure, gives no args or
		/// returns no items; once the fragment has left its activity nothing is shown.
		/// </summary>
		private void scoreBuilderCompleted(object sender, EventArgs e) {

			if (e != null) {
				// The cast gives null for any other EventArgs type, and that null is then handled
				// like a failure.
				var args = e as ScoreBuilder.CompletedEventArgs;

				if (args != null && args.Success) {
					Activity?.RunOnUiThread(() => {
						if (scoreView != null) {
							scoreView.Visibility = ViewStates.Visible;
						}

						if (args.Items != null && args.Items.Count > 0) {

							pagerAdapter = new ScorePagerAdapter(this.Activity, args.Items, true);

							if (pager != null) {
								pager.Adapter = pagerAdapter;
							}
							if (indicator != null) {
								indicator.SetViewPager(pager);
							}

							// Setting an adapter doesn't raise PageSelected for the first page, so
							// page 0 is updated explicitly here.
							pagerAdapter.Update(0);

							if (loader != null) {
								loader.Visibility = ViewStates.Gone;
							}

						} else {
							loader.Visibility = ViewStates.Gone;
							scoreView.Visibility = ViewStates.Gone;
						}
					});
				} else {
					Activity?.RunOnUiThread(() => {
						loader.Visibility = ViewStates.Gone;
						scoreView.Visibility = ViewStates.Gone;
					});
				}
			} else {
				Activity?.RunOnUiThread(() => {
					loader.Visibility = ViewStates.Gone;
					scoreView.Visibility = ViewStates.Gone;
				});
			}
		}

		/// <summary>
		/// Shows the loader, then fetches home matches on a worker thread. An error hides only the
		/// loader, while a null result or an empty list hides both the loader and the score strip.
		/// </summary>
		private async Task getMatches() {

			Activity.RunOnUiThread(() => {
				if (loader != null) {
					loader.Visibility = ViewStates.Visible;
				}
			});

			await Task.Run(() => {
				AppResult<List<Match>> matchRes = AppData.GetMatchesHome(false);
				if (matchRes != null) {
					matchRes.OnSuccess((List<Match> data) => {
						if (data != null && data.Count > 0) {
							ScoreBuilder sb = new ScoreBuilder(data);
							// Removing before adding leaves exactly one subscription; on a freshly
							// created builder the removal has no effect.
							sb.Completed -= scoreBuilderCompleted;
							sb.Completed += scoreBuilderCompleted;
							sb.Start();
						} else {
							Activity?.RunOnUiThread(() => {
								loader.Visibility = ViewStates.Gone;
								scoreView.Visibility = ViewStates.Gone;
							});
						}
					});

					// Only the loader is hidden here, so the score strip keeps whatever visibility
					// it already had.
					matchRes.OnError((AggregateException ex) => {
						Console.WriteLine("### MATCH DATA ERROR ###");

						Activity?.RunOnUiThread(() => {
							if (loader != null) {
								loader.Visibility = ViewStates.Gone;
							}
						});
					});
				} else {
					Activity?.RunOnUiThread(() => {
						if (loader != null) {
							scoreView.Visibility = ViewStates.Gone;
							loader.Visibility = ViewStates.Gone;
						}
					});

				}

			});
		}

		private void showMatchDetail(MatchBase item) {
			// Passes the match, club-team and competition ids as extras under fixed keys, which
			// the receiving screen has to read by the same names.
			Intent nextScreen = new Intent(Activity, typeof(MatchDetailScreen));

			nextScreen.PutExtra("matchId", item.MatchId);
			nextScreen.PutExtra("clubTeamId", item.ClubTeamId);
			nextScreen.PutExtra("compId", item.CompId);

			StartActivity(nextScreen);
		}

	}
}
