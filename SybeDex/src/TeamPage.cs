/*
 * Team tab that builds the team's match summary with TeamBuilder and binds it to a
 * TeamSummaryAdapter. The Completed handler counts the matches not in Schedule state. Then, on the
 * UI thread, it binds the list, attaches showMatch once and moves the selection by that count.
 * Failed or empty results hide the spinner and show the no-data view, unless the activity is
 * already finishing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SybeDex.BL;

namespace SybeDex
{
	public class TeamPage : BaseMatchPage
	{	
		private TeamSummaryAdapter adapter;

		public TeamPage (Activity context, string teamId, Competitie competitie) : base(context)
		{
			Init (context, teamId, competitie, getData);
		}

		private void getData() {
			TeamBuilder teamBuilder = new TeamBuilder (TeamId, Competitie);
			teamBuilder.Completed += delegate(object sender, EventArgs ev) {
				var args = ev as TeamBuilder.CompletedEventArgs;
				if(args != null && args.Success) {
					// jump counts every item whose state is not Schedule. If the items come with
					// two such matches ahead of the scheduled ones, jump is 2 and row 2, the first
					// scheduled match, is selected.
					int jump = 0;
					if(args.Items != null) {
						foreach(MatchItem matchItem in args.Items) {
							if(matchItem.MatchBase.State != MatchState.Schedule) 
								jump++;
						}
					}
					if(ParentActivity != null && ParentActivity.IsFinishing == false) {
						ParentActivity.RunOnUiThread(new Action(delegate {
							if(args.Items != null && args.Items.Count > 0) {
								adapter = new TeamSummaryAdapter(ParentActivity, args.Items);
								List.ItemClick -= showMatch;
								List.ItemClick += showMatch;
								List.Adapter = adapter;
								
								Console.WriteLine("### BEFORE JUMP " + jump);
								// The selection moves only when some but not all items are past
								// Schedule. With jump 0 the list stays at the top, and with jump
								// equal to Count there is no row to move to.
								if(jump > 0 && jump < args.Items.Count) {
									Console.WriteLine("### AFTER JUMP " + jump);
									List.SetSelection(jump);		
								}
								ToggleData(true);
								FeedRefresher.Refreshing = false;

							} else {
								FeedRefresher.Refreshing = false;
								ToggleData(false);
							}
						}));
					}
				} else {
					if(ParentActivity != null && ParentActivity.IsFinishing == false) {
					  ParentActivity.RunOnUiThread(new Action(delegate {
							FeedRefresher.Refreshing = false;
							ToggleData(false);
					  }));
					}
				}
			};
			// The handler is attached before Start, so a result raised during Start is still
			// received.
			teamBuilder.Start ();
		}

		/// <summary>
		/// Opens MatchDetailScreen with the ids from the tapped item's MatchBase, and only while
		/// the activity is not finishing.
		/// </summary>
		private void showMatch(object sender, AdapterView.ItemClickEventArgs e)
		{
			if (adapter != null) {
				MatchItem match = adapter[e.Position];
				Intent intent = new Intent(ParentActivity, typeof(MatchDetailScreen));
				intent.PutExtra("matchId", match.MatchBase.MatchId);
				intent.PutExtra("clubTeamId", match.MatchBase.ClubTeamId);
				intent.PutExtra("compId", match.MatchBase.CompId);
				if(ParentActivity != null && ParentActivity.IsFinishing == false){
				  ParentActivity.StartActivity(intent);
				}
			}
		}

	}
}
