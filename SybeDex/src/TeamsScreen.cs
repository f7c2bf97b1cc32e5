/*
 * Shows the teams of one category, given as the "category" extra, with a star on each row to
 * toggle favorites. The screen asks AppData for either the favorite teams or the teams of that
 * category and copies the result into its own list. It then hands that same list to a TeamsAdapter
 * on the UI thread, so the click handler and the adapter index the same rows. Tapping a row with a
 * team id opens TeamDetailScreen. The adapter draws each team's name and match day and colors its
 * star from DataManager's favorite state, redrawing all rows after a toggle.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Runtime;
using Android.App;
using Android.OS;
using Android.Locations;
using Android.Graphics;
using Square.Picasso;
using SybeDex.BL;
using SybeDex.DAL;
using Lsjwzh.Widget.MaterialLoadingProgressBar;

namespace SybeDex
{
    [Android.App.Activity(Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TeamsScreen : ToggleFavoritesActivity
    {
        List<Team> items;
        CircleProgressBar loader;
        string category;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.teamsscreen);

            var rootView = FindViewById<RelativeLayout>(Resource.Id.fullLayout);
            Init(rootView, true);

            // When the extra is null or empty no query runs, and the loader stays visible over an
            // empty list.
            category = Intent.GetStringExtra("category");

            ImageView logo = FindViewById<ImageView>(Resource.Id.logo);
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
            {
                Picasso.With(this).Load(AppData.Config.Logo).Into(logo);
            }

            TextView titel = FindViewById<TextView>(Resource.Id.titel);
            titel.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
            titel.Text = Extensions.Translate("teams_titel");
            // SybeDex.Color must be a string Color.ParseColor accepts; the splash sets it from the
            // club config.
            titel.SetTextColor(Color.ParseColor(SybeDex.Color));

            var list = FindViewById<ListView>(Resource.Id.list);
            list.ItemClick += onItemClick;

            loader = FindViewById<CircleProgressBar>(Resource.Id.circleprogressbar);
            loader.SetColorSchemeColors(Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.loading_blue), AppUtils.GetColor(Resource.Color.loading_red), AppUtils.GetColor(Resource.Color.loading_yellow), AppUtils.GetColor(Resource.Color.loading_green));
            loader.Visibility = ViewStates.Visible;

            items = new List<Team>();

            if (!string.IsNullOrEmpty(category))
            {
                AppResult<List<Team>> result;
                // Favorites are recognised by comparing with the lower-cased translated label, so
                // this branch needs the category in lower case.
                if (category == Extensions.Translate("teams_favorieten").ToLower())
                    result = AppData.GetTeamsFavorites();
                else
                    result = AppData.GetTeamsCategorie(category);


                if (result != null)
                {

                    // All teams are appended before the adapter is made, so the list is complete
                    // when it is first drawn.
                    result.OnSuccess((data) =>
                    {

                        foreach (Team item in data)
                        {
                            items.Add(item);
                        }

                        RunOnUiThread(() =>
                        {
                            // dark false leaves the layout's title color, and starClickable true
                            // lets rows toggle favorites.
                            TeamsAdapter adapter = new TeamsAdapter(this, items, false, true);
                            list.Adapter = adapter;
                            loader.Visibility = ViewStates.Gone;
                        });
                    });

                    // On an error only the loader is hidden, and the list stays empty.
                    result.OnError((a) => {
                        RunOnUiThread(() =>
                        {
                            loader.Visibility = ViewStates.Gone;
                        });
                    });
                }
                else
                {
                    // A null result is treated like an error: the loader goes away over an empty
                    // list.
                    RunOnUiThread(() =>
                    {
                        loader.Visibility = ViewStates.Gone;
                    });
                }
            }

        }

        void onItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // A missing entry or an empty team id makes the tap do nothing.
            if (items[e.Position] != null && !string.IsNullOrEmpty(items[e.Position].TeamId))
            {
                Intent intent = new Intent(this, typeof(TeamDetailScreen));
                intent.PutExtra("teamId", items[e.Position].TeamId);
                StartActivity(intent);
            }

        }

    }

    /// <summary>
    /// Binds teams to cm_teamsitem rows with name, match day and a favorite star.
    /// </summary>
    public class TeamsAdapter : BaseAdapter<Team>
    {
        List<Team> items;
        Activity context;
        /// <summary>
        /// When set, titles are drawn in white.
        /// </summary>
        bool dark;
        /// <summary>
        /// When set, tapping a row's star area toggles that team's favorite state.
        /// </summary>
        bool starClickable;

        public TeamsAdapter(Activity context, List<Team> items, bool dark = false, bool starClickable = true)
            : base()
        {
            this.context = context;
            this.items = items;
            this.dark = dark;
            this.starClickable = starClickable;
        }
        public override Team this[int index]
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

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder = null;
            var view = convertView;
            if (view != null)
                holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
                holder = new MyViewHolder();
                view = LayoutInflater.From(context).Inflate(Resource.Layout.cm_teamsitem, parent, false);
                //Find our controls
                holder.Title = view.FindViewById<TextView>(Resource.Id.title);
                holder.Day = view.FindViewById<TextView>(Resource.Id.day);
                holder.Icon = view.FindViewById<ImageView>(Resource.Id.icon);
                holder.IconHolder = view.FindViewById<LinearLayout>(Resource.Id.iconholder);
                view.Tag = holder;

                // The handler is attached once, when a row's holder is created. It reads
                // clickHolder.Position at click time, and that value is reset on every bind below,
                // so a recycled row toggles the team it currently shows.
                if (starClickable)
                {
                    var clickHolder = holder;
                    holder.IconHolder.Click += (object a, EventArgs b) =>
                    {
                        DataManager.FavoriteToggle(items[clickHolder.Position].TeamId);
                        // Redraws every row so that the star colors reflect the new favorite
                        // state.
                        this.NotifyDataSetChanged();
                    };
                }
            }

            // Must be set on every bind, recycled or new, for the star handler to find the right
            // team.
            holder.Position = position;

            //Fill in  the values.
            holder.Title.Text = items[position].Name;
            holder.Title.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            holder.Day.Text = items[position].Wedstrijddag;
            holder.Day.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);

            // Only dark adapters set a title color, and the value is fixed per adapter, so
            // recycled rows never mix the two colors.
            if (dark)
                holder.Title.SetTextColor(Color.ParseColor("#ffffff"));

            // A team that is not a favorite gets a grey star, and a favorite gets the club color.
            if (!DataManager.IsFavorite(items[position].TeamId, string.Empty))
            {
                holder.Icon.SetColorFilter(AppUtils.GetColor(Resource.Color.grey3), PorterDuff.Mode.SrcAtop);
            }else
            {
                holder.Icon.SetColorFilter(Color.ParseColor(SybeDex.Color), PorterDuff.Mode.SrcAtop);
            }

            // Even rows get the faint tint and odd rows stay transparent, as in the other
            // adapters.
            if (position % 2 == 1)
            {
                //odd row  
                view.SetBackgroundColor(Color.ParseColor("#00000000"));
            }
            else
            {
                //even row
                view.SetBackgroundColor(Color.ParseColor("#05000000"));
            }
            //Finally return the view
            return view;
        }

        private class MyViewHolder : Java.Lang.Object
        {
            public MyViewHolder()
            {
            }

            public TextView Title { get; set; }
            public TextView Day { get; set; }
            public ImageView Icon { get; set; }
            public LinearLayout IconHolder { get; set; }
            public int Position { get; set; }
        }
    }
}
