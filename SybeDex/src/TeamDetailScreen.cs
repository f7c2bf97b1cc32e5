/*
 * Android screens and list adapters for team and news details. TeamDetailScreen reads a team id
 * from its Intent, loads the team through AppData and shows its name. It fills a spinner with the
 * team's competitions. Picking a competition rebuilds a four-tab ViewPager for that competition
 * and the current team. FeedDetailScreen shows a news item's HTML in a WebView and colours a badge
 * by the item's type. TeamBuilder loads a team's matches for one competition, requests statistics
 * for them one at a time, and raises Completed once with the collected items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Content;
using Android.Graphics;

using DK.Ostebaronen.Droid.ViewPagerIndicator;

using Square.Picasso;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.DAL.Data;


namespace SybeDex
{

    /// <summary>
    /// Detail screen for one team, locked to portrait. Shows the competitions in a spinner and the
    /// tabs for the selected competition, or an empty panel when nothing can be loaded.
    /// </summary>
    [Activity(Theme ="@style/MyTheme", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait)]
    public class TeamDetailScreen : ToggleFavoritesActivity
    {
        /// <summary>
        /// Hidden until showCompetitions gives it an adapter. Its ItemSelected handler drives all
        /// tab building.
        /// </summary>
        private Spinner spinner;
        /// <summary>
        /// Wraps the spinner. ToggleData shows or hides it, while the spinner itself is shown by
        /// showCompetitions.
        /// </summary>
        private LinearLayout spinnerHolder;
        /// <summary>
        /// Rebuilt on every competition selection. It always holds four entries.
        /// </summary>
        private List<TabItem> tabItems;
        private TeamPagerAdapter pagerAdapter;
        private TextView titleText;
        private ViewPager pager;
        private PagerSlidingTabStrip indicator;
        /// <summary>
        /// Set in the GetTeam success callback before the UI update is posted. showCompetitionData
        /// reads it later to give each tab the team.
        /// </summary>
        private Team currentTeam;
        /// <summary>
        /// Empty-state panel. ToggleData shows it in place of the tab strip, spinner and pager.
        /// </summary>
        private LinearLayout noData;

        public TeamDetailScreen() { }

        /// <summary>
        /// Builds the views first and then calls getData last, so that every field ToggleData and
        /// showCompetitions use is assigned before any load result arrives.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
          
            SetContentView(Resource.Layout.TeamDetailScreen);

            RelativeLayout con = (RelativeLayout)FindViewById(Resource.Id.container);

            Init(con, true);
           
            // May be null or empty. getData then shows the empty panel instead of loading.
            string teamId = Intent.GetStringExtra("teamId");
	
			this.titleText = (TextView)FindViewById(Resource.Id.headerTitle);
			this.titleText.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);
			this.titleText.SetTextColor (Color.ParseColor (SybeDex.Color));
            // Stays blank until the team loads, and stays blank if loading fails.
            this.titleText.Text = string.Empty;
            
            spinnerHolder = (LinearLayout)FindViewById(Resource.Id.spinnerHolder);
            RelativeLayout spinnerContainer = (RelativeLayout)FindViewById(Resource.Id.drop_down);
            spinnerContainer.SetBackgroundColor(Color.ParseColor(SybeDex.Color));
          
            spinner = (Spinner)FindViewById(Resource.Id.spinner);
            spinner.ItemSelected += spinnerItemSelected;
            // Kept hidden so an empty spinner is not shown before competitions are known.
            spinner.Visibility = ViewStates.Gone;
           
            //Logo image
            ImageView logo = (ImageView)FindViewById(Resource.Id.left_btn);
            // The logo is loaded only when a config with a non-empty Logo URL exists. Otherwise
            // the view keeps its layout default.
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
            {
                Picasso.With(this)
                        .Load(AppData.Config.Logo)
                        .Into(logo);

            }         

			pager = FindViewById<ViewPager> (Resource.Id.pager);
           
            indicator = FindViewById<PagerSlidingTabStrip>(Resource.Id.indicator);
            indicator.SetBackgroundColor(Android.Graphics.Color.ParseColor("#444444"));
            // DpToPx converts 10 dp to pixels for the current screen density before it is used as
            // the tab text size.
            indicator.TabTextSize = 10.DpToPx();
			indicator.IndicatorColor = Color.ParseColor(SybeDex.Color);
            indicator.ShouldExpand = true;
            indicator.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal); 
            this.noData = (LinearLayout)FindViewById(Resource.Id.thereIsNoData);

            TextView emptyText = (TextView)this.noData.FindViewById(Resource.Id.empty_list_title);
			ImageView ball = (ImageView)this.noData.FindViewById(Resource.Id.loader_background);
			ball.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.ball), Android.Graphics.PorterDuff.Mode.SrcAtop);

			ImageView logoEmpty = (ImageView)this.noData.FindViewById(Resource.Id.loader_ball);
            logoEmpty.Background.SetColorFilter(Color.White, Android.Graphics.PorterDuff.Mode.SrcAtop);

            emptyText.Text = "no_data".Translate().ToUpper();
            emptyText.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            ImageView image = (ImageView)this.noData.FindViewById(Resource.Id.empty_list_image);
            // The same logo is reused as the image of the empty-state panel.
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
            {
                Picasso.With(this)
                        .Load(AppData.Config.Logo)
                        .Into(image);
            }
            
            getData(teamId);
        }

        /// <summary>
        /// Every failure path ends in ToggleData(false): an empty id, a null AppResult, a null
        /// team, an error callback, or a team with no competitions. UI changes go through
        /// RunOnUiThread so they run on the UI thread whatever thread the callback comes on.
        /// </summary>
        private void getData(string teamId)
        {
			if (!string.IsNullOrEmpty (teamId)) {
				AppResult<Team> result = AppData.GetTeam (teamId);
				if (result != null) {
					result.OnSuccess (delegate(Team team) {
						if (team != null)
						{
                            currentTeam = team;
							RunOnUiThread (() => {															
                                titleText.Text = currentTeam.Name;
                                // A null or empty competition list counts as no data, even though
                                // the team name has already been shown.
                                if(currentTeam.Competities != null && currentTeam.Competities.Count > 0)
                                {
                                    ToggleData(true);
                                    showCompetitions(currentTeam);
                                } else
                                {
                                    ToggleData(false);
                                }                
							});
						}
						else
						{
							RunOnUiThread (() => {																
                                ToggleData(false);
							});
						}
					});

					result.OnError (delegate(AggregateException ex) {
						RunOnUiThread (() => {															
                            ToggleData(false);
						});
					});
				} else {
					RunOnUiThread (() => {																
                        ToggleData(false);
					});
				}
			} else {
				RunOnUiThread (() => {																
                    ToggleData(false);
				});
			}
        }

        /// <summary>
        /// Switches between content and the empty panel. Exactly one of the two groups is visible
        /// after each call.
        /// </summary>
        private void ToggleData(bool available)
        {
            if (available)
            {
                indicator.Visibility = ViewStates.Visible;
                spinnerHolder.Visibility = ViewStates.Visible;
                pager.Visibility = ViewStates.Visible;
                noData.Visibility = ViewStates.Gone;
            } else
            {
                indicator.Visibility = ViewStates.Gone;
                spinnerHolder.Visibility = ViewStates.Gone;
                pager.Visibility = ViewStates.Gone;
                noData.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Binds the competition list to the spinner. SetSelection(0) makes the first competition
        /// the selected one, so its tabs are what the user sees first.
        /// </summary>
        private void showCompetitions(Team team)
        {
            spinner.Visibility = ViewStates.Visible;

            CompetitieDropDownAdapter adapter = new CompetitieDropDownAdapter(this, team.Competities);
            spinner.Adapter = adapter;

            spinner.SetSelection(0);
        }

        /// <summary>
        /// Resolves the picked position through the spinner's own adapter, so it always indexes the
        /// list that adapter was built from.
        /// </summary>
        private void spinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Console.WriteLine("SELECTED : " + e.Position);

            Spinner spinner = sender as Spinner;
            CompetitieDropDownAdapter adapter = spinner.Adapter as CompetitieDropDownAdapter;

            showCompetitionData(adapter[e.Position]);
        }

        /// <summary>
        /// Creates fresh tabs and a fresh adapter for each selected competition. The tabs appear in
        /// this order: team, uitslagen, stand, programma.
        /// </summary>
        private void showCompetitionData(Competitie competitie)
        {
            tabItems = new List<TabItem>();            
			tabItems.Add(new TabItem { Type = AppEnums.CompetitionViewType.Team, Competitie = competitie, Team = currentTeam, Title= "team_tab_team".Translate ()});
            tabItems.Add(new TabItem { Type = AppEnums.CompetitionViewType.Uitslagen, Competitie = competitie, Team = currentTeam, Title = "team_tab_uitslagen".Translate() });
            tabItems.Add(new TabItem { Type = AppEnums.CompetitionViewType.Stand, Competitie = competitie, Team = currentTeam, Title = "team_tab_stand".Translate() });
            tabItems.Add(new TabItem { Type = AppEnums.CompetitionViewType.Programma, Competitie = competitie, Team = currentTeam, Title = "team_tab_programma".Translate() });

            pagerAdapter = new TeamPagerAdapter(this, tabItems);
			pager.Adapter = pagerAdapter;
			// The handler is removed before it is added so that repeated competition selections
			// leave a single subscription, not one per selection.
			pager.PageSelected -= onPageSelected;
			pager.PageSelected += onPageSelected;

            // With four tabs the limit is 4, so every page stays alive when the user swipes
            // between tabs.
            pager.OffscreenPageLimit = tabItems.Count;
            // Called after the adapter is set so that the strip builds its tabs from the new
            // pages.
            indicator.SetViewPager(pager);
        }

		/// <summary>
		/// LoadBanner(true) runs on every page change.
		/// </summary>
		private void onPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            LoadBanner(true);
        }
    }

	/// <summary>
	/// Spinner adapter for DefaultItem titles. GetItemId returns the position as the id.
	/// </summary>
	public class DropDownAdapter : BaseAdapter<DefaultItem>
    {
        List<DefaultItem> items;
        Activity context;

		public DropDownAdapter(Activity context, List<DefaultItem> items) : base()
        {
            this.context = context;
            this.items = items;
        }

		public override DefaultItem this[int index]
		{
			get { return items[index]; }
		}

		public override long GetItemId(int position)
        {
            return position;
        }

		public override Java.Lang.Object GetItem (int position)
		{
            return position;
		}

		public override int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Reuses convertView only when its Tag holds a MyViewHolder. Otherwise it inflates
		/// DropDownItem without attaching it to the parent, as adapters must. Text, typeface and
		/// background are reapplied on every bind, because a reused view may have held another row.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder = null;

            var view = convertView;
            if (view != null)
                holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
                holder = new MyViewHolder();

                var inflater = LayoutInflater.From(context);
                view = inflater.Inflate(Resource.Layout.DropDownItem, parent, false);

                holder.Title = view.FindViewById<TextView>(Resource.Id.title);
             
                view.Tag = holder;
            }

            holder.Title.Text = items[position].Title;
            holder.Title.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

			view.SetBackgroundColor(Color.ParseColor(SybeDex.Color));

            return view;
        }

        /// <summary>
        /// Holds the looked-up title view so FindViewById runs once per inflated row. It derives
        /// from Java.Lang.Object so it can be stored in View.Tag.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
        }

	}

    /// <summary>
    /// Describes one pager tab: which view type to show, for which team and competition, and the
    /// tab title.
    /// </summary>
    public class TabItem
    {

        public TabItem()
        {
        }

        public AppEnums.CompetitionViewType Type { get; set; }

		public Team Team { get; set; }

        public Competitie Competitie { get; set; }

        public string Title { get; set; }

    }

    /// <summary>
    /// SwipeRefreshLayout that looks through its whole first-child subtree when it decides whether
    /// pull-to-refresh may start.
    /// </summary>
    public class ScrollChildSwipeRefreshLayout : SwipeRefreshLayout
    {
        public ScrollChildSwipeRefreshLayout(Context context) :
                base(context) { }

        public ScrollChildSwipeRefreshLayout(Context context, IAttributeSet attrs) :
                base(context, attrs) { }

        /// <summary>
        /// Returns true if any view under the first child, the child itself included, can still
        /// scroll up (direction -1). The refresh gesture is then left to that view. With no child,
        /// the sequence is empty and the result is false.
        /// </summary>
        public override bool CanChildScrollUp()
        {
            return GetChildrenRecursively(GetChildAt(0))
                    .Any(v => ViewCompat.CanScrollVertically(v, -1));
        }

        /// <summary>
        /// Depth-first, parent before children, and built lazily. Any() can therefore stop at the
        /// first view that can scroll. A null view yields nothing.
        /// </summary>
        public IEnumerable<View> GetChildrenRecursively(View v)
        {
            if (v == null)
                yield break;

            yield return v;
            var grp = v as ViewGroup;
            if(grp != null)
                for (int i = 0; i < grp.ChildCount; i++)
                    foreach (var c in GetChildrenRecursively(grp.GetChildAt(i)))
                        yield return c;
        }

    }

	/// <summary>
	/// One entry of a media filter, with a display title, a news type and a numeric id.
	/// </summary>
	public class MediaFilterItem
    {

        public MediaFilterItem()
        {
        }

        public string Title { get; set; }

        public NewsItemType Type { set; get; }

        public int Id { set; get; }
    }

	/// <summary>
	/// Spinner adapter for MediaFilterItem titles. It uses the same view-holder reuse and styling
	/// as DropDownAdapter.
	/// </summary>
	public class DropDownFilterAdapter : BaseAdapter<MediaFilterItem>
	{
		List<MediaFilterItem> items;
		Activity context;

		public DropDownFilterAdapter(Activity context, List<MediaFilterItem> items) : base()
		{
			this.context = context;
			this.items = items;
		}

		public override MediaFilterItem this[int index]
		{
			get { return items[index]; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override Java.Lang.Object GetItem (int position)
		{
			return position;
		}

		public override int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// The view is inflated only when there is no reusable row with a holder. Title, typeface
		/// and background are set on every call.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			MyViewHolder holder = null;

			var view = convertView;
			if (view != null)
				holder = view.Tag as MyViewHolder;

			if (holder == null)
			{
				holder = new MyViewHolder();

				var inflater = LayoutInflater.From(context);
				view = inflater.Inflate(Resource.Layout.DropDownItem, parent, false);

				holder.Title = view.FindViewById<TextView>(Resource.Id.title);               

				view.Tag = holder;
			}

			holder.Title.Text = items[position].Title;
			holder.Title.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

			view.SetBackgroundColor(Color.ParseColor(SybeDex.Color));

			return view;
		}

		private class MyViewHolder : Java.Lang.Object
		{
			public TextView Title { get; set; }
		}

	}

    /// <summary>
    /// Portrait screen for one news item, built from the "type", "html" and "date" Intent extras.
    /// </summary>
    [Activity(Theme ="@style/MyTheme", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait)]
    public class FeedDetailScreen : ToggleFavoritesActivity
	{
		public FeedDetailScreen() {}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.FeedDetailScreen);

			RelativeLayout con = (RelativeLayout)FindViewById(Resource.Id.container);

            Init(con, false);

			// The "type" extra must hold a NewsItemType name. Enum.Parse throws on null or unknown
			// text.
			NewsItemType type = (NewsItemType)Enum.Parse (typeof(NewsItemType), Intent.GetStringExtra ("type"));
            Console.WriteLine(type);

			string htmlCode = Intent.GetStringExtra("html");
			string date = Intent.GetStringExtra("date");

			//Logo image
			ImageView logo = (ImageView)FindViewById(Resource.Id.left_btn);
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
			{
                Picasso.With(this)
					.Load(AppData.Config.Logo)
					.Into(logo);               
			}

			TextView header = (TextView)FindViewById(Resource.Id.headerTitle);
			header.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
			header.Text = "nieuws_titel".Translate();
			header.SetTextColor(Color.ParseColor(SybeDex.Color));

			ImageView category = (ImageView)FindViewById(Resource.Id.category_type);
			ImageView container = (ImageView)FindViewById(Resource.Id.container_type);

			TextView dateTime = (TextView)FindViewById(Resource.Id.headerDate);
			dateTime.Text = date;
			dateTime.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

			WebView webview = FindViewById(Resource.Id.fullscreenNewsitem) as WebView;
			// A WebViewClient is set so the WebView handles link loads itself and does not hand
			// them to an external browser.
			webview.SetWebViewClient(new BrowserWebViewClient());
			webview.Settings.JavaScriptEnabled = true;
			webview.SetBackgroundColor(Android.Graphics.Color.Transparent);
			// The HTML is loaded from a string with no base URL, so relative links inside it have
			// nothing to resolve against.
			webview.LoadDataWithBaseURL(null, htmlCode, "text/html", "utf-8", null);
            Console.WriteLine(htmlCode);

			// Each listed type tints the badge background and picks the matching icon. Any type
			// without a case keeps the layout's default badge.
			switch (type) {
			case NewsItemType.Assist:
				container.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.assist), Android.Graphics.PorterDuff.Mode.SrcAtop);
				category.SetImageDrawable (Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable (base.Resources, Resource.Drawable.assistteam, null));
				break;
			case NewsItemType.Goal:
				container.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.goal), Android.Graphics.PorterDuff.Mode.SrcAtop);
				category.SetImageDrawable (Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable (base.Resources, Resource.Drawable.goalteam, null));
				break;
			case NewsItemType.Important:
				container.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.important), Android.Graphics.PorterDuff.Mode.SrcAtop);
				category.SetImageDrawable (Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable (base.Resources, Resource.Drawable.importantclub, null));
				break;
			case NewsItemType.Pass:
				container.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.pass), Android.Graphics.PorterDuff.Mode.SrcAtop);
				category.SetImageDrawable (Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable (base.Resources, Resource.Drawable.passteam, null));
				break;
			case NewsItemType.Red:
				container.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.red), Android.Graphics.PorterDuff.Mode.SrcAtop);
				category.SetImageDrawable (Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable (base.Resources, Resource.Drawable.redcardteam, null));
				break;
			case NewsItemType.Yellow:
				container.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.yellow), Android.Graphics.PorterDuff.Mode.SrcAtop);
				category.SetImageDrawable (Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable (base.Resources, Resource.Drawable.yellowcardteam, null));
				break;
			}
		}

	}

    /// <summary>
    /// Pairs a competition with a display title and a string id.
    /// </summary>
    public class CompetitieItem
    {

        public CompetitieItem()
        {
        }

        public string Title { get; set; }

        public Competitie Competitie { get; set; }

        public string Id { set; get; }
    }

    /// <summary>
    /// Spinner adapter for the team's competitions. Rows show DisplayName, and the indexer returns
    /// the Competitie itself for showCompetitionData.
    /// </summary>
    public class CompetitieDropDownAdapter : BaseAdapter<Competitie>
    {
        List<Competitie> items;
        Activity context;

        public CompetitieDropDownAdapter(Activity context, List<Competitie> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public override Competitie this[int index]
        {
            get { return items[index]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Uses the same reuse rule as the other adapters: a fresh row is inflated only when
        /// convertView carries no MyViewHolder.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder = null;

            var view = convertView;
            if (view != null)
                holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
                holder = new MyViewHolder();

                var inflater = LayoutInflater.From(context);
                view = inflater.Inflate(Resource.Layout.DropDownItem, parent, false);

                holder.Title = view.FindViewById<TextView>(Resource.Id.title);

                view.Tag = holder;
            }

            holder.Title.Text = items[position].DisplayName;
            holder.Title.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            view.SetBackgroundColor(Color.ParseColor(SybeDex.Color));

            return view;
        }

        private class MyViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
        }

    }

    /* Handle match statistics */
    public class TeamBuilder
    {
        /// <summary>
        /// Starts with an empty delegate so it can be raised without a null check when no one has
        /// subscribed.
        /// </summary>
        public event EventHandler Completed = delegate { };

        /// <summary>
        /// Index of the last match (Count - 1), not the count itself.
        /// </summary>
        private int total;
        /// <summary>
        /// Index of the match whose statistics are being requested. It runs from 0 to total.
        /// </summary>
        private int current;
        private string teamId;
        private Competitie competition;
        /// <summary>
        /// One instance is created per Start call and is passed to every Completed raise of that
        /// run.
        /// </summary>
        private CompletedEventArgs completedArgs;
        private List<MatchBase> loadedData;
        private List<MatchItem> items; 

        public TeamBuilder(string teamId, Competitie competition)
        {
            this.teamId = teamId;
            this.competition = competition;
        }

        /// <summary>
        /// Requests statistics for one match and always ends in exactly one SetStats call. Success
        /// with a real ranking passes the opponent's statistics. A zero ranking, an error or a null
        /// AppResult passes null.
        /// </summary>
        private void LoadStats(MatchBase match)
        {            

			MatchStatistics.TeamStatistic stats = null;

            AppResult<MatchStatistics> result = AppData.GetTeamStatistics(match);

			if (result != null) {				
				result.OnSuccess(delegate (MatchStatistics statsData) {
					Console.WriteLine("STATISTICS : SUCCESS" + statsData.ThuisTeam.Ranking);
					// A home ranking of 0 is read as "no statistics for this match", and
					// SetStats(match, null) then ends the whole run.
					if (statsData.ThuisTeam.Ranking != 0) {
						// When the home team belongs to the club, the away side's statistics are
						// kept, and otherwise the home side's. This stores the figures of the team
						// facing the club.
						stats = match.ThuisTeamIsOfClub ? statsData.UitTeam : statsData.ThuisTeam;
						SetStats(match, stats);
					} else {
						SetStats(match, null);
					}
				});

				result.OnError(delegate (AggregateException ex) {
					Console.WriteLine("STATISTICS : ERROR");
					SetStats(match, null);
				});
            } else
            {
                SetStats(match, null);
            }
        }

        /// <summary>
        /// Requests statistics for loadedData[current]. It must run only after Start has set
        /// loadedData, total and current.
        /// </summary>
        public void LoadNextStats()
        {
            Console.WriteLine(current + "/"+total);
            LoadStats(loadedData[current]);
        }

        /// <summary>
        /// Adds the match with its statistics and moves on until the last index. For example, with
        /// 3 matches total is 2: current runs 0, 1, 2, and Completed fires after the item for index
        /// 2 is added. A null match or null stats ends the run at once, still with Success true, so
        /// Items may hold fewer matches than were loaded.
        /// </summary>
        public void SetStats(MatchBase match, MatchStatistics.TeamStatistic stats)
        {            
            if (!Object.Equals(match, null) && !Object.Equals(stats, null))
            {
                items.Add(new MatchItem { MatchBase = match, Stats = stats });

                if(current == total) {
                    completedArgs.Message = "done";
                    completedArgs.Success = true;
                    completedArgs.Items = items;
                    Completed(null, completedArgs);

                } else {
                    current++;
                    LoadNextStats();
                }
            }
            else
            {
                completedArgs.Message = "done";
                completedArgs.Success = true;
                completedArgs.Items = items;
                Completed(null, completedArgs);
            }
        }

        /// <summary>
        /// Entry point. Completed is raised once per run: with Success false and an empty list when
        /// there is no result, an error, null data or zero matches, or through SetStats when
        /// statistics loading ends. Subscribers should attach before calling Start.
        /// </summary>
        public void Start()
        {
            completedArgs = new CompletedEventArgs(false, string.Empty);
            items = new List<MatchItem>();

            AppResult<List<MatchBase>> result = AppData.GetTeamInfo(teamId, competition, false);
			if (result != null) {
				result.OnSuccess(delegate (List<MatchBase> data) {
					if (data != null) {
						Console.WriteLine("TEAM INFO DATA : " + data.Count);

						if (data.Count > 0) {
							loadedData = data;
							// Stored as the last index so that SetStats can compare current ==
							// total after adding each item.
							total = data.Count - 1;
							current = 0;
							LoadNextStats();
						} else {
							completedArgs.Message = "no data";
							completedArgs.Success = false;
							completedArgs.Items = new List<MatchItem>();
							Completed(null, completedArgs);
						}
					} else {
						completedArgs.Message = "no data";
						completedArgs.Success = false;
						completedArgs.Items = new List<MatchItem>();
						Completed(null, completedArgs);
					}
				});

				result.OnError(delegate (AggregateException ex) {
					completedArgs.Message = "no result";
					completedArgs.Success = false;
					completedArgs.Items = new List<MatchItem>();
					Completed(null, completedArgs);
				});
			} else {
				completedArgs.Message = "no result";
				completedArgs.Success = false;
				completedArgs.Items = new List<MatchItem>();
				Completed(null, completedArgs);
			}
        }

        /// <summary>
        /// Result of a run. Success tells whether any matches were loaded. Message is "done", "no
        /// data" or "no result". Items holds the matches that got statistics, in load order.
        /// </summary>
        public class CompletedEventArgs : EventArgs
        {
            public CompletedEventArgs(bool success, string message)
            {
                Success = success;
                Message = message;
            }

            public bool Success { get; set; }
            public string Message { get; set; }

            public List<MatchItem> Items { get; set; }
        }
    }

}
