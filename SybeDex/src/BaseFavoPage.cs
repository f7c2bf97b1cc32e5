/*
 * Shows the favourite matches for one MatchState in a pull-to-refresh list, with a no-data panel
 * as the fallback. Init inflates and styles the layout, then calls HandleRefresh directly.
 * HandleRefresh checks for favourites on a background task and asks AppData for recent favourite
 * matches. It passes a non-empty list to a ScoreBuilder, whose Completed event reaches
 * scoreBuilderCompleted, which binds a FavoAdapter. Every branch that ends a load posts its view
 * changes through ParentActivity.RunOnUiThread, clears the spinner and calls ToggleData, so only
 * one of the list and the panel is visible.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using Android.Graphics;
using Android.Text;
using Android.Support.V4.Widget;
using Square.Picasso;
using System.Threading.Tasks;

namespace SybeDex
{
	public class BaseFavoPage : LinearLayout
    {
		public Activity ParentActivity;
		private LayoutInflater inflater;

		public ListView List;
		public ScrollChildSwipeRefreshLayout FeedRefresher;
		public MatchState Type; 

		private LinearLayout noData;
		private TextView noDataText;
		private FavoAdapter adapter;
	
		public BaseFavoPage(Activity context, MatchState type) : base(context) {
			Init (context, type);
		}

		public void Init(Activity context, MatchState type) {
			ParentActivity = context;
			inflater = LayoutInflater.From (context);
			Type = type;

			inflater.Inflate (Resource.Layout.BaseMatchLayout, this);
			FeedRefresher = FindViewById <ScrollChildSwipeRefreshLayout>(Resource.Id.base_match_feedrefresher);
			FeedRefresher.SetColorSchemeColors (Android.Graphics.Color.ParseColor(SybeDex.Color), AppUtils.GetColor (Resource.Color.swipe), AppUtils.GetColor (Resource.Color.swipe2), AppUtils.GetColor (Resource.Color.swipe3), AppUtils.GetColor (Resource.Color.swipe4));

			// Measuring the refresher first gives it dimensions, so the spinner can show before
			// the first layout pass.
			context.RunOnUiThread(new Action(delegate {
				FeedRefresher.Measure(View.MeasureSpec.Unspecified,View.MeasureSpec.Unspecified);
				FeedRefresher.Refreshing = true;
			}));

			// Pull-down gestures rerun the same load that the direct call at the end of Init
			// starts.
			FeedRefresher.Refresh += HandleRefresh;
			List = FindViewById <ListView>(Resource.Id.base_match_list);	


			noData = FindViewById <LinearLayout>(Resource.Id.no_data_layout);
			ImageView noDataTop = noData.FindViewById<ImageView> (Resource.Id.no_data_icon_top);
			noDataTop.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.no_data_icon), PorterDuff.Mode.SrcAtop);
			ImageView noDataBottom = noData.FindViewById<ImageView> (Resource.Id.no_data_icon_bottom);
			noDataBottom.Background.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);

			noDataText = noData.FindViewById <TextView> (Resource.Id.no_data_text);
			noDataText.SetTextColor(Color.ParseColor("#ffffff"));
			noDataText.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

			ImageView logo = noData.FindViewById<ImageView> (Resource.Id.no_data_logo);
			if (AppData.Config != null && !string.IsNullOrEmpty (AppData.Config.Logo)) {
				Picasso.With(ParentActivity).Load(AppData.Config.Logo).Into(logo);
			}

			// Starts the first load at once; HandleRefresh reads neither the sender nor the null
			// args.
			HandleRefresh (FeedRefresher, null);
		}

		/// <summary>
		/// Success with items binds a new FavoAdapter. Success with no items, a failed build or
		/// null args all show the no_data text instead.
		/// </summary>
		private void scoreBuilderCompleted(object sender, EventArgs e) {
			if (e != null) {
				var args = e as ScoreBuilder.CompletedEventArgs;
				System.Console.WriteLine (args.Success + " | " + args.Message);
				if (args.Success) {
					
						ParentActivity.RunOnUiThread (new Action (delegate {
							if (args.Items.Count > 0) {
								adapter = new FavoAdapter (ParentActivity, args.Items);
								List.Adapter = adapter;

								// Detaching before attaching keeps exactly one showMatch
								// subscription when repeated refreshes rebind the list.
								List.ItemClick -= showMatch;
								List.ItemClick += showMatch;

								adapter.NotifyDataSetChanged ();
								FeedRefresher.Refreshing = false;
					  			ToggleData (true);
							} else {
								noDataText.Text = "no_data".Translate ().ToUpper ();
								FeedRefresher.Refreshing = false;
								ToggleData (false);
							}

						}));
				} else {
					ParentActivity.RunOnUiThread(new Action(delegate {

						noDataText.Text = "no_data".Translate().ToUpper();
						FeedRefresher.Refreshing = false;
						ToggleData (false);

					}));
				}
			} else {
				ParentActivity.RunOnUiThread(new Action(delegate {
					
					noDataText.Text = "no_data".Translate().ToUpper();
					FeedRefresher.Refreshing = false;
					ToggleData (false);
					
				}));
			}
		}


		/// <summary>
		/// Serves both as the Refresh handler and as the initial loader. It is async void so that
		/// it fits the event handler signature.
		/// </summary>
		private async void HandleRefresh(object sender, EventArgs e)
		{
			System.Console.WriteLine("### UPDATE FAVO : " + Type + " ###");

			ParentActivity.RunOnUiThread(new Action(delegate {
				FeedRefresher.Refreshing = true;
			}));

			// The favourites check and fetch run on a thread-pool thread, so each view change
			// below is marshalled back with RunOnUiThread.
			await Task.Run(delegate {

					// With no stored favourites the fetch is skipped, and the panel reads
					// no_favorites rather than no_data.
					if (DataManager.HasFavorites ()) {
						AppResult<List<Match>> matchResult = AppData.GetMatchesRecentFavorites (false, Type);
						if (matchResult != null) {
							
							matchResult.OnSuccess(data => {
							       if(data.Count > 0) {
									   System.Console.WriteLine ("FAVO MATCHES : " + data.Count + "Type : " + Type);

									   // Scores are built in a separate step that reports through
									   // Completed. The spinner stays on until
									   // scoreBuilderCompleted handles that result.
									   ScoreBuilder builder = new ScoreBuilder (data);
									   builder.Completed -= scoreBuilderCompleted;
									   builder.Completed += scoreBuilderCompleted;
									   builder.Start ();
							       } else {

									ParentActivity.RunOnUiThread(new Action(delegate {
										noDataText.Text = "no_data".Translate().ToUpper();
										FeedRefresher.Refreshing = false;
										ToggleData (false);
									}));
								}
							});

							matchResult.OnError(result => { 
								System.Console.WriteLine ("FAVO ERROR");
								ParentActivity.RunOnUiThread(new Action(delegate {
									noDataText.Text = "no_data".Translate().ToUpper();
									FeedRefresher.Refreshing = false;
									ToggleData (false);
								}));
							});

						} else {
							
							ParentActivity.RunOnUiThread(new Action(delegate {
								noDataText.Text = "no_data".Translate().ToUpper();
								FeedRefresher.Refreshing = false;
								ToggleData (false);
							}));
							 
						}

					} else {
						
						System.Console.WriteLine("NO FAVOS");

						ParentActivity.RunOnUiThread(new Action(delegate {
							noDataText.Text = "no_favorites".Translate().ToUpper();
							FeedRefresher.Refreshing = false;
							ToggleData (false);
						}));

					}
				});
			
		}
    
		/// <summary>
		/// Opens MatchDetailScreen for the tapped row, passing its match, club team and competition
		/// ids as extras. Taps before an adapter is bound do nothing.
		/// </summary>
		private void showMatch(object sender, AdapterView.ItemClickEventArgs e)
		{
			if (adapter != null) {
				ScoreItem match = adapter[e.Position];
				Intent intent = new Intent(ParentActivity, typeof(MatchDetailScreen));
				intent.PutExtra("matchId", match.Match.MatchId);
				intent.PutExtra("clubTeamId", match.Match.ClubTeamId);
				intent.PutExtra("compId", match.Match.CompId);
				ParentActivity.StartActivity(intent);
			}
		}


		/// <summary>
		/// Shows the list or the no-data panel, never both. Gone rather than Invisible lets the
		/// shown view take the full space.
		/// </summary>
		public void ToggleData(bool available)
		{			
			if (available == true) {
				List.Visibility = ViewStates.Visible;
				noData.Visibility = ViewStates.Gone;
			} else {
				List.Visibility = ViewStates.Gone;
				noData.Visibility = ViewStates.Visible;
			}
		}
		
	}
}
