/*
 * Fills a ViewPager with one page per score item. Each page shows two teams with logos, names,
 * date, time, competition, state, ranking and up to four recent results. InstantiateItem inflates
 * and fills a page, records it by position in a dictionary and tags it with that position. OnClick
 * then uses the tag to find the item and open the match detail screen. Update later reapplies the
 * marquee settings on a recorded page's two club names, and because GetItemPosition returns
 * PositionNone, every page is rebuilt after the data set is reported changed.
 */
namespace SybeDex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Text;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Widget;

    using global::SybeDex.BL;
    using static global::SybeDex.DAL.Data.MatchStatistics;

    using Square.Picasso;

    using Object = Java.Lang.Object;

    /// <summary>The score pager adapter.</summary>
    public class ScorePagerAdapter : global::Android.Support.V4.View.PagerAdapter, View.IOnClickListener
    {
        /// <summary>The items.</summary>
        private List<ScoreItem> items;

        /// <summary>The context.</summary>
        private Activity context;

        /// <summary>The click enabled.</summary>
        private bool clickEnabled;

        /// <summary>The views.</summary>
        private Dictionary<int, View> views;

        /// <summary>The constructor initializer.</summary>
        /// <param name="context">The context.</param>
        /// <param name="items">The items.</param>
        /// <param name="clickEnabled">The click enabled.</param>
        public ScorePagerAdapter(Activity context, List<ScoreItem> items, bool clickEnabled = true)
        {
            // Maps each position to the page view built for it most recently; rebuilding a
            // position overwrites its entry.
            this.views = new Dictionary<int, View>();
            // The list is held by reference, so Count and OnClick read its current contents rather
            // than a snapshot taken here.
            this.items = items;
            this.context = context;
            this.clickEnabled = clickEnabled;
        }

        /// <summary>The home games.</summary>
        private List<TextView> homeGames = new List<TextView>();

        /// <summary>The away games.</summary>
        private List<TextView> awayGames = new List<TextView>();

        /// <summary>Gets Count.</summary>
        public override int Count
        {
            // The page count follows the list's current size, so the pager must be told of changes
            // through NotifyDataSetChanged before it sees them.
            get { return this.items.Count; }
        }

        /// <summary>The destroy item.</summary>
        /// <param name="container">The container.</param>
        /// <param name="position">The position.</param>
        /// <param name="objectValue">The object value.</param>
        public override void DestroyItem(ViewGroup container, int position, Object objectValue)
        {
            // The object handed out by InstantiateItem is the page view itself, so it can be cast
            // back and removed from the container directly.
            container.RemoveView((View)objectValue);
        }

        /// <summary>The get item position.</summary>
        /// <param name="objectValue">The object value.</param>
        /// <returns>The <see cref="int"/>.</returns>
        public override int GetItemPosition(Object objectValue)
        {
            // Reporting every page as no longer present makes the pager destroy and re-instantiate
            // all pages on NotifyDataSetChanged, so changed items are always redrawn.
            return PositionNone;
        }

        /// <summary>The instantiate item.</summary>
        /// <param name="container">The container.</param>
        /// <param name="position">The position.</param>
        /// <returns>The <see cref="Java.Lang.Object"/>.</returns>
        public override Object InstantiateItem(ViewGroup container, int position)
        {
            // The inflater comes from the container's context, so inflated pages pick up that
            // context's theme.
            LayoutInflater inflater =
                (LayoutInflater)container.Context.GetSystemService(Context.LayoutInflaterService);
            // Fresh lists are made per page, so these fields only ever hold the result slots of
            // the page built last.
            this.homeGames = new List<TextView>();
            this.awayGames = new List<TextView>();
            ScoreItem item = this.items[position];
            // The container is passed so the layout gets its parameters, but attachToRoot is false
            // because the view is added explicitly with AddView near the end.
            View view = inflater.Inflate(Resource.Layout.ScorePageItem, container, false);
            TextView state = view.FindViewById<TextView>(Resource.Id.state);
            state.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView competition = view.FindViewById<TextView>(Resource.Id.competitionName);
            competition.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView date = view.FindViewById<TextView>(Resource.Id.date);
            date.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView time = view.FindViewById<TextView>(Resource.Id.time);
            time.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            LinearLayout homeField = view.FindViewById<LinearLayout>(Resource.Id.homeField);
            LinearLayout visitorField = view.FindViewById<LinearLayout>(Resource.Id.visitorField);
            // Home and visitor fields reuse the same child ids, so each lookup is scoped to its
            // own field layout rather than the whole page.
            ImageView homeImage = homeField.FindViewById<ImageView>(Resource.Id.flag);
            ImageView visitorImage = visitorField.FindViewById<ImageView>(Resource.Id.flag);
            Drawable homeBackground = homeField.FindViewById<RelativeLayout>(Resource.Id.flagLayout).Background;
            homeBackground.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
            Drawable visitorBackground = visitorField.FindViewById<RelativeLayout>(Resource.Id.flagLayout).Background;
            visitorBackground.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
            TextView homeTeam = homeField.FindViewById<TextView>(Resource.Id.clubName);
            homeTeam.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView visitorTeam = visitorField.FindViewById<TextView>(Resource.Id.clubName);
            visitorTeam.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView homeRating = homeField.FindViewById<TextView>(Resource.Id.rating);
            homeRating.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            // An alpha of 125 out of 255 draws the rating background at roughly half opacity.
            homeRating.Background.SetAlpha(125);
            TextView visitorRating = visitorField.FindViewById<TextView>(Resource.Id.rating);
            visitorRating.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            visitorRating.Background.SetAlpha(125);

            TextView homeGame1 = homeField.FindViewById<TextView>(Resource.Id.team1);
            homeGame1.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView homeGame2 = homeField.FindViewById<TextView>(Resource.Id.team2);
            homeGame2.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView homeGame3 = homeField.FindViewById<TextView>(Resource.Id.team3);
            homeGame3.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView homeGame4 = homeField.FindViewById<TextView>(Resource.Id.team4);
            homeGame4.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            this.homeGames.Add(homeGame1);
            this.homeGames.Add(homeGame2);
            this.homeGames.Add(homeGame3);
            this.homeGames.Add(homeGame4);

            TextView visitorGame1 = visitorField.FindViewById<TextView>(Resource.Id.team1);
            visitorGame1.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView visitorGame2 = visitorField.FindViewById<TextView>(Resource.Id.team2);
            visitorGame2.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView visitorGame3 = visitorField.FindViewById<TextView>(Resource.Id.team3);
            visitorGame3.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            TextView visitorGame4 = visitorField.FindViewById<TextView>(Resource.Id.team4);
            visitorGame4.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            this.awayGames.Add(visitorGame1);
            this.awayGames.Add(visitorGame2);
            this.awayGames.Add(visitorGame3);
            this.awayGames.Add(visitorGame4);

            // Every slot starts hidden with a placeholder dash and an uncoloured, partly
            // transparent background; setStats later shows and colours only the slots that get a
            // result.
            foreach (TextView game in this.homeGames)
            {
                game.Text = "-";
                game.Background.ClearColorFilter();
                game.Background.SetAlpha(110);
                game.Visibility = ViewStates.Gone;
            }

            foreach (TextView game in this.awayGames)
            {
                game.Text = "-";
                game.Background.ClearColorFilter();
                game.Background.SetAlpha(110);
                game.Visibility = ViewStates.Gone;
            }

            // Ratings start visible; setStats hides one only when its ranking is 0.
            homeRating.Visibility = ViewStates.Visible;
            visitorRating.Visibility = ViewStates.Visible;

            // A logo is loaded only when its URL is non-empty; otherwise the image view keeps
            // whatever the layout gives it.
            if (item.Match != null)
            {
                if (!String.IsNullOrEmpty(item.Match.ThuisLogo))
                {
                    Picasso.With(this.context).Load(item.Match.ThuisLogo).Fit().CenterInside().Into(homeImage);
                }

                if (!String.IsNullOrEmpty(item.Match.UitLogo))
                {
                    Picasso.With(this.context).Load(item.Match.UitLogo).Fit().CenterInside().Into(visitorImage);
                }
            }

            if (item.Match != null)
            {
                visitorTeam.Text = item.Match.UitClub.ToUpper();
                visitorTeam.Selected = true;

                visitorTeam.Ellipsize = TextUtils.TruncateAt.Marquee;
                // A repeat limit of -1 makes the marquee scroll indefinitely; the marquee only
                // runs on a single-line view that is selected, which is why Selected is set above.
                visitorTeam.SetMarqueeRepeatLimit(-1);
                visitorTeam.SetSingleLine();
                visitorTeam.SetFadingEdgeLength(10);
                visitorTeam.HorizontalFadingEdgeEnabled = true;
            }
            else
            {
                visitorTeam.Text = string.Empty;
            }

            if (item.Match != null)
            {
                homeTeam.Text = item.Match.ThuisClub.ToUpper();
                homeTeam.Selected = true;

                homeTeam.Ellipsize = TextUtils.TruncateAt.Marquee;
                homeTeam.SetMarqueeRepeatLimit(-1);
                homeTeam.SetSingleLine();
                homeTeam.SetFadingEdgeLength(10);
                homeTeam.HorizontalFadingEdgeEnabled = true;
            }
            else
            {
                homeTeam.Text = string.Empty;
            }

            if (item.Match != null)
            {
                // "dd MMMM" gives a two-digit day and the full month name in the current culture,
                // so a match on 5 March at 14:30 shows "05 MARCH" and "14:30".
                date.Text = item.Match.Date.ToString("dd MMMM").ToUpper();
                time.Text = item.Match.Date.ToString("HH:mm").ToUpper();
            }
            else
            {
                date.Text = string.Empty;
                time.Text = string.Empty;
            }

            // The competition line is collapsed, not just emptied, when there is no match, no
            // competition or no class name.
            if (item.Match != null && item.Match.Competitie != null && !String.IsNullOrEmpty(item.Match.Competitie.ClassName))
            {
                competition.Text = item.Match.Competitie.ClassName.ToUpper();
                competition.Visibility = ViewStates.Visible;
            }
            else
            {
                competition.Visibility = ViewStates.Gone;
            }

            if (item.Match != null)
            {
                state.Text = item.Match.StateText;
            }
            else
            {
                state.Text = string.Empty;
            }

            // Only scheduled matches hide the time; for any other state it stays visible.
            if (item.Match != null && item.Match.State == MatchState.Schedule)
            {
                time.Visibility = ViewStates.Gone;
            }

            // The tag holds the boxed position so OnClick can find the item; when clicks are
            // disabled no listener is set and the tag goes unused.
            view.Tag = position;
            if (this.clickEnabled)
            {
                view.SetOnClickListener(this);
            }

            // Without statistics, all result slots stay hidden and both ratings stay visible with
            // their layout text.
            if (item.MatchStats != null)
            {
                setStats(this.homeGames, homeRating, item.MatchStats.ThuisTeam);
                setStats(this.awayGames, visitorRating, item.MatchStats.UitTeam);
            }

            container.AddView(view);
            // Overwrites any view previously stored for this position, so Update always acts on
            // the newest page for that index.
            this.views[position] = view;

            return view;
        }

        /// <summary>The set stats.</summary>
        /// <param name="games">The games list.</param>
        /// <param name="rating">The rating.</param>
        /// <param name="stats">The stats.</param>
        private static void setStats(IList<TextView> games, TextView rating, TeamStatistic stats)
        {
            // Null statistics leave the rating and slots exactly as InstantiateItem reset them.
            if (stats != null)
            {
                // A ranking of 0 counts as no ranking: the rating gets a dash and is removed from
                // the layout.
                if (stats.Ranking == 0)
                {
                    rating.Text = "-";
                    rating.Visibility = ViewStates.Gone;
                }
                else
                {
                    rating.Text = stats.Ranking.ToString();
                }

                // With no results, all four slots stay hidden with their dash placeholders.
                if (stats.Results.Count > 0)
                {
                    // Result i fills slot i, in order. The view offers four slots per team; more
                    // results than slots are left out.
                    for (int i = 0; i < stats.Results.Count && i < games.Count; i++)
                    {
                        MatchResult mr = stats.Results[i];
                        // Each outcome sets its own letter and colour: Verloren gives "V" in red,
                        // Gelijk gives "G" in orange, and any other result gives "W" in green.
                        if (mr == MatchResult.Verloren)
                        {
                            games[i].Text = "V";
                            games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.calrezo_red), PorterDuff.Mode.SrcAtop);
                            games[i].Visibility = ViewStates.Visible;
                        }
                        else if (mr == MatchResult.Gelijk)
                        {
                            games[i].Text = "G";
                            games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.calrezo_orange), PorterDuff.Mode.SrcAtop);
                            games[i].Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            games[i].Text = "W";
                            games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.calrezo_green), PorterDuff.Mode.SrcAtop);
                            games[i].Visibility = ViewStates.Visible;
                        }

                        // Filled slots are drawn fully opaque, overriding the alpha of 110 set
                        // during the reset.
                        games[i].Background.SetAlpha(255);
                    }
                }
                else
                {
                    // Only logs; the slots are left as they were.
                    Console.WriteLine("NO RESULTS");
                }
            }
        }

        /// <summary>The is view from object.</summary>
        /// <param name="view">The view.</param>
        /// <param name="objectValue">The object value.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool IsViewFromObject(View view, Object objectValue)
        {
            // Identity comparison suffices because InstantiateItem returns the page view itself as
            // the key object.
            return view == objectValue;
        }

        /// <summary>The on click.</summary>
        /// <param name="view">The view.</param>
        public void OnClick(View view)
        {
            Console.WriteLine("CLICK ON VIEWPAGER " + view.Tag);
            // Unboxes the position stored in the tag by InstantiateItem; the items list must still
            // hold that position when the click arrives.
            var index = (int)view.Tag;
            ScoreItem item = this.items[index];
            if (item.Match != null)
            {
                // The detail screen is started with the match, club team and competition ids under
                // the keys "matchId", "clubTeamId" and "compId"; clicks on items without a match
                // do nothing.
                Intent i = new Intent(this.context, typeof(MatchDetailScreen));
                i.PutExtra("matchId", item.Match.MatchId);
                i.PutExtra("clubTeamId", item.Match.ClubTeamId);
                i.PutExtra("compId", item.Match.CompId);

                this.context.StartActivity(i);
            }
        }

        /// <summary>Update selected view</summary>
        public void Update(int index)
        {
            // Runs only for a position that has a recorded, non-null view; the Count check adds
            // nothing beyond ContainsKey.
            if (this.views != null && this.views.Count > 0 && this.views.ContainsKey(index) && this.views[index] != null)
            {
                View view = this.views[index];
                LinearLayout homeField = view.FindViewById<LinearLayout>(Resource.Id.homeField);
                LinearLayout visitorField = view.FindViewById<LinearLayout>(Resource.Id.visitorField);
                TextView visitorTeam = visitorField.FindViewById<TextView>(Resource.Id.clubName);
                TextView homeTeam = homeField.FindViewById<TextView>(Resource.Id.clubName);

                // The marquee settings are reapplied and Selected is set to true on both names, so
                // their scrolling runs on this page; for example, Update(2) acts only on the view
                // stored for position 2.
                homeTeam.Ellipsize = TextUtils.TruncateAt.Marquee;
                homeTeam.SetMarqueeRepeatLimit(-1);
                homeTeam.SetSingleLine();
                homeTeam.SetFadingEdgeLength(10);
                homeTeam.HorizontalFadingEdgeEnabled = true;
                homeTeam.Selected = true;

                visitorTeam.Ellipsize = TextUtils.TruncateAt.Marquee;
                visitorTeam.SetMarqueeRepeatLimit(-1);
                visitorTeam.SetSingleLine();
                visitorTeam.SetFadingEdgeLength(10);
                visitorTeam.HorizontalFadingEdgeEnabled = true;
                visitorTeam.Selected = true;

                Console.WriteLine("UPDATE SELECT :" + index);
            }
            else
            {
                // Only logs when the index has no recorded view; nothing on screen changes.
                Console.WriteLine("NO VIEWS");
            }
        }
    }
}
