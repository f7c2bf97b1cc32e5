/*
 * Renders ScoreItems as favo_row rows, each with a home half and an away half showing the team
 * name, logo, coloured column, ranking badge and up to four form badges, plus the match date and
 * state text. GetView reuses a recycled row when its Tag holds a MyViewHolder, and otherwise
 * inflates the row once and caches every lookup in a new holder. Each bound field is then reset
 * before it is filled, because a recycled row still carries the previous item's values. setStats
 * fills in the ranking and form of one side from the item's MatchStatistics when they are present.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using Square.Picasso;


namespace SybeDex
{


	public class FavoAdapter : BaseAdapter<ScoreItem>
	{
		/// <summary>
		/// The caller's list is kept by reference; the indexer and Count read it directly.
		/// </summary>
		List<ScoreItem> items;
		Activity context;

		public FavoAdapter(Activity context, List<ScoreItem> items)
				: base()
		{
			this.context = context;
			this.items = items;
		}

		public override ScoreItem this[int index]
		{
			get { return items [index]; }
		}

		public override long GetItemId(int position)
		{
			// The id is just the position, so ids change when items move.
			return position;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			// Returns the index itself, wrapped as a Java object, not the ScoreItem; use the
			// indexer to get the item.
			return position;
		}

		public override int Count
		{
			get { return items.Count; }
		}

		#region GETVIEW


		/// <summary>
		/// Heavy lifting for converting a view. It will create a MyViewHolder (as a view tag) so that it will instead load the cached information instead of loading from all elements from the view.
		/// If a tag exists, we will simply assign the values to the elements. When no tag exists, we will initiate the elements and assign the values.
		/// </summary>
		/// <param name="position"></param>
		/// <param name="convertView"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			MyViewHolder holder = null;

			var view = convertView;
			// A tag of some other type gives null here, which sends the row down the inflate path
			// like a fresh one.
			if (view != null)
				holder = view.Tag as MyViewHolder;

			if (holder == null)
			{
				holder = new MyViewHolder();
				// Passing the parent with attach set to false gives the row the parent's layout
				// params without adding it to the parent; the list adds it itself.
				view = LayoutInflater.From(context).Inflate(Resource.Layout.favo_row, parent, false);

				holder.State = view.FindViewById<TextView>(Resource.Id.state);
				holder.Date = view.FindViewById<TextView>(Resource.Id.date);

				holder.HomeView = view.FindViewById<LinearLayout>(Resource.Id.home) ;
				holder.AwayView = view.FindViewById<LinearLayout>(Resource.Id.away);

				// Both halves use the same child ids, so every lookup is scoped to HomeView or
				// AwayView to tell home from away.
				holder.HomeTitle = holder.HomeView.FindViewById<TextView>(Resource.Id.title);
				holder.AwayTitle = holder.AwayView.FindViewById<TextView>(Resource.Id.title);

				holder.HomeLogo = holder.HomeView.FindViewById<ImageView>(Resource.Id.img);
				holder.AwayLogo = holder.AwayView.FindViewById<ImageView>(Resource.Id.img);

				holder.HomeBackground = holder.HomeView.FindViewById<ImageView>(Resource.Id.column);
				holder.AwayBackground = holder.AwayView.FindViewById<ImageView>(Resource.Id.column);

				holder.HomeInner = holder.HomeView.FindViewById<ImageView>(Resource.Id.column2);
				holder.AwayInner = holder.AwayView.FindViewById<ImageView>(Resource.Id.column2);

				holder.HomeRating = holder.HomeView.FindViewById<TextView>(Resource.Id.rating);
				holder.AwayRating = holder.AwayView.FindViewById<TextView>(Resource.Id.rating);

				holder.HomeGameOne = holder.HomeView.FindViewById<TextView>(Resource.Id.result_1);
				holder.HomeGameTwo = holder.HomeView.FindViewById<TextView>(Resource.Id.result_2);
				holder.HomeGameThree = holder.HomeView.FindViewById<TextView>(Resource.Id.result_3);
				holder.HomeGameFour = holder.HomeView.FindViewById<TextView>(Resource.Id.result_4);

				holder.AwayGameOne = holder.AwayView.FindViewById<TextView>(Resource.Id.result_1);
				holder.AwayGameTwo = holder.AwayView.FindViewById<TextView>(Resource.Id.result_2);
				holder.AwayGameThree = holder.AwayView.FindViewById<TextView>(Resource.Id.result_3);
				holder.AwayGameFour = holder.AwayView.FindViewById<TextView>(Resource.Id.result_4);

				holder.HomeGames = new List<TextView>();
				holder.AwayGames = new List<TextView>();

				// The order one to four matters: setStats writes Results[i] into games[i], so the
				// first result lands in result_1.
				holder.HomeGames.Add(holder.HomeGameOne);
				holder.HomeGames.Add(holder.HomeGameTwo);
				holder.HomeGames.Add(holder.HomeGameThree);
				holder.HomeGames.Add(holder.HomeGameFour);

				holder.AwayGames.Add(holder.AwayGameOne);
				holder.AwayGames.Add(holder.AwayGameTwo);
				holder.AwayGames.Add(holder.AwayGameThree);
				holder.AwayGames.Add(holder.AwayGameFour);


				view.Tag = holder;
			}

			// Fill in the values
			var ele = items [position];


			// Set basic information
			holder.HomeTitle.Text = ele.Match.ThuisClub.ToUpper();
			holder.HomeTitle.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

			holder.AwayTitle.Text =ele.Match.UitClub.ToUpper();
			holder.AwayTitle.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

			// Shows day and short month in upper case; under an English culture, 5 March becomes
			// 05 MAR.
			holder.Date.Text = ele.Match.Date.ToString("dd MMM").ToUpper();
			holder.Date.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

			// Set basic colors
			holder.HomeInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.white), PorterDuff.Mode.SrcAtop);
			holder.AwayInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.white), PorterDuff.Mode.SrcAtop);
		
			System.Console.WriteLine("thuis " + ele.Match.ThuisTeamIsOfClub + " / uit " + ele.Match.UitTeamIsOfClub);

			// A team that belongs to the club gets a column in the app colour, and any other team
			// gets light grey, on both sides independently.
			if(ele.Match.ThuisTeamIsOfClub){
				holder.HomeBackground.Background.SetColorFilter(Android.Graphics.Color.ParseColor (SybeDex.Color), PorterDuff.Mode.SrcAtop);
			}else{
				holder.HomeBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.grey_light), PorterDuff.Mode.SrcAtop);
			}

			if(ele.Match.UitTeamIsOfClub){
				holder.AwayBackground.Background.SetColorFilter(Android.Graphics.Color.ParseColor (SybeDex.Color), PorterDuff.Mode.SrcAtop);
			}else{
				holder.AwayBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.grey_light), PorterDuff.Mode.SrcAtop);
			}

			// Match state
			holder.State.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
			holder.HomeRating.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
			// An alpha of 125 out of 255 draws the ranking badge background at about half opacity.
			holder.HomeRating.Background.SetAlpha(125);


			holder.AwayRating.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
			holder.AwayRating.Background.SetAlpha(125);

			// Set games
			foreach (var x in holder.HomeGames)
			{
				x.Text = "-";
				x.Background.ClearColorFilter();
				x.Background.SetAlpha(110);

				x.Visibility = ViewStates.Gone;
				x.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
			}

			foreach (var x in holder.AwayGames)
			{
				x.Text = "-";
				x.Background.ClearColorFilter();
				x.Background.SetAlpha(110);

				x.Visibility = ViewStates.Gone;
				x.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
			}
				
			// Shown again here because setStats hides the rating when a previous item in this row
			// had ranking 0.
			holder.HomeRating.Visibility = ViewStates.Visible;
			holder.AwayRating.Visibility = ViewStates.Visible;

		

			// Logos
			if (!string.IsNullOrEmpty(ele.Match.ThuisLogo))
			{
				Picasso.With(context).Load(ele.Match.ThuisLogo).Fit().CenterInside().Into(holder.HomeLogo);
			}
			else
			{
				// Loading a null path into the logo view starts no download and replaces any
				// request still pending for this recycled view, so an old logo cannot arrive late.
				Picasso.With(context).Load((string)null).Into(holder.HomeLogo);
			}

			if (!string.IsNullOrEmpty(ele.Match.UitLogo))
			{
				Picasso.With(context).Load(ele.Match.UitLogo).Fit().CenterInside().Into(holder.AwayLogo);
			}
			else
			{
				Picasso.With(context).Load((string)null).Into(holder.AwayLogo);
			}



			holder.State.Text = ele.Match.StateText;

		

			// Without statistics the form badges stay hidden from the reset above.
			if (ele.MatchStats != null)
			{
				setStats(holder.HomeGames, holder.HomeRating, ele.MatchStats.ThuisTeam);
				setStats(holder.AwayGames, holder.AwayRating, ele.MatchStats.UitTeam);

			}

			return view;
		}

		/// <summary>
		/// Fills one side's ranking badge and form badges. Null stats leave the row as GetView
		/// reset it. A ranking of 0 is shown as no ranking, with the badge hidden; any other value
		/// is shown as its number, for example 3 as "3".
		/// </summary>
		static void setStats(IList<TextView> games, TextView rating, DAL.Data.MatchStatistics.TeamStatistic stats)
		{
			if (stats != null)
			{
				if (stats.Ranking == 0)
				{
					rating.Text = "-";
					rating.Visibility = ViewStates.Gone;
				}
				else
				{
					rating.Text = stats.Ranking.ToString();
				}

				// Form
				if (stats.Results.Count > 0)
				{
					// Each result is written to the badge at the same index, made visible and set
					// fully opaque (255) in place of the dimmed 110 from the reset.
					for (int i = 0; i < stats.Results.Count; i++)
					{
						var result = stats.Results [i];

						if (result == MatchResult.Winst)
						{
							games [i].Text = "W";
							games [i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.green), PorterDuff.Mode.SrcAtop);
							games [i].Visibility = ViewStates.Visible;
						}
						else if (result == MatchResult.Gelijk)
						{
							games [i].Text = "G";
							games [i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.grey), PorterDuff.Mode.SrcAtop);
							games [i].Visibility = ViewStates.Visible;
						}
						else
						{
							// Any result that is neither Winst nor Gelijk is shown as a red V.
							games [i].Text = "V";
							games [i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.red), PorterDuff.Mode.SrcAtop);
							games [i].Visibility = ViewStates.Visible;
						}
						games[i].Background.SetAlpha(255);

					}
				}
				else
				{
					System.Console.WriteLine("NO RESULTS");
				}

			}
		}

		#endregion

		#region HolderClass
		/// <summary>
		/// Derives from Java.Lang.Object because View.Tag only holds Java objects; this lets the
		/// holder ride on the recycled row.
		/// </summary>
		class MyViewHolder : Java.Lang.Object {
	
			public TextView State { get; set; }
			public TextView Date { get; set; }

			public LinearLayout HomeView { get; set; }
			public LinearLayout AwayView { get; set; }

			public TextView HomeTitle { get; set; }
			public TextView AwayTitle { get; set; }

			public ImageView HomeLogo { get; set; }
			public ImageView AwayLogo { get; set; }

			public ImageView HomeBackground { get; set; }
			public ImageView AwayBackground { get; set; }

			public ImageView HomeInner { get; set; }
			public ImageView AwayInner { get; set; }

			public TextView HomeRating { get; set; }
			public TextView AwayRating { get; set; }


			public TextView HomeGameOne { get; set; }
			public TextView AwayGameOne { get; set; }

			public TextView HomeGameTwo { get; set; }
			public TextView AwayGameTwo { get; set; }

			public TextView HomeGameThree { get; set; }
			public TextView AwayGameThree { get; set; }

			public TextView HomeGameFour { get; set; }
			public TextView AwayGameFour { get; set; }

			public TextView HomeGameFive { get; set; }
			public TextView AwayGameFive { get; set; }

			/// <summary>
			/// The four badges of each side, in result order, so setStats can fill them by index.
			/// </summary>
			public IList<TextView> HomeGames { get; set; }
			public IList<TextView> AwayGames { get; set; }



		}
		#endregion
	}
}
