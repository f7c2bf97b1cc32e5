/*
 * Results tab for a team in a competition. As its BaseMatchPage loader, it fetches results from
 * AppData and binds them to a TeamMatchesAdapter. Row taps open MatchDetailScreen with the match
 * ids.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;

namespace SybeDex
{
	public class ScorePage : BaseMatchPage
	{
		private TeamMatchesAdapter adapter;

		public ScorePage (Activity context, string teamId, Competitie competitie) : base(context)
		{
			// getData is passed to Init as this page's loader.
			Init (context, teamId, competitie, getData);
		}

		private void getData() {
			// Without both a team id and a competition, the method returns without touching any
			// view.
			if (!string.IsNullOrEmpty (TeamId) && Competitie != null) {
				AppResult<List<MatchBase>> appResult = AppData.GetResults(TeamId, Competitie, false);
				if (appResult != null) {
					
					appResult.OnSuccess(data =>
					{
						if (data != null && data.Count > 0)
						{
									// Binding is skipped once the activity is finishing, because
									// the callback can arrive after the screen has closed.
									if(ParentActivity != null && ParentActivity.IsFinishing == false) {
										ParentActivity.RunOnUiThread(new Action(delegate {
											
											FeedRefresher.Refreshing = false;
											adapter = new TeamMatchesAdapter (ParentActivity, data);
											List.Adapter = adapter;
											
											// Detaching then attaching keeps one showMatch
											// subscription across repeated loads.
											List.ItemClick -= showMatch;
											List.ItemClick += showMatch;
											
											ToggleData(true);
										}));	
									}

						} else {
							ParentActivity.RunOnUiThread(new Action(delegate {
								ToggleData(false);
							}));
						}

					});

					appResult.OnError(ex =>
					{
						ParentActivity.RunOnUiThread(new Action(delegate
						{
							ToggleData(false);
						}));
					});
				} else {
					ParentActivity.RunOnUiThread(new Action(delegate {
						ToggleData(false);
					}));
				}

				
			}
		}

		/// <summary>
		/// Sends the tapped result's match, club team and competition ids to MatchDetailScreen, and
		/// only starts it while the activity is not finishing.
		/// </summary>
		private void showMatch(object sender, AdapterView.ItemClickEventArgs e)
		{
			if (adapter != null) {
				MatchBase match = adapter[e.Position];
				Intent intent = new Intent(ParentActivity, typeof(MatchDetailScreen));
				intent.PutExtra("matchId", match.MatchId);
				intent.PutExtra("clubTeamId", match.ClubTeamId);
				intent.PutExtra("compId", match.CompId);
				if(ParentActivity != null && ParentActivity.IsFinishing == false){
				  ParentActivity.StartActivity(intent);
				}
			}
		}
	}	
}
