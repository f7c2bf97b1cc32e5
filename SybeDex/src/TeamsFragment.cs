/*
 * Shows a list of team categories and opens a detail screen for the row tapped. OnCreateView
 * inflates the layout, binds the list and loader and wires the click handler, so it must run
 * before OnResume uses those fields. Each resume rebuilds the rows: a club overview entry, the
 * categories from AppData, a favorites entry when favorites exist, and finally a cancelled-matches
 * entry added by checkCancelled when any exist. The click handler matches translated titles to
 * pick the screen to start.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using SybeDex.BL;
using SybeDex.DAL;
using Android.Graphics;

using Lsjwzh.Widget.MaterialLoadingProgressBar;

namespace SybeDex
{
    public class TeamsFragment : Fragment
    {
        ListView list;
        DefaultAdapter adapter;
        /// <summary>
        /// Rows backing the adapter, replaced on every resume and read by position in the click
        /// handler.
        /// </summary>
        List<DefaultItem> items;

        View view;

        CircleProgressBar loader;

        public TeamsFragment()
        {
        }

        public override void OnResume()
        {
            System.Console.WriteLine("ON RESUME");
            // The loader stays visible until the categories arrive or fail, and every branch below
            // hides it again on the UI thread.
            loader.Visibility = ViewStates.Visible;
            // The list is rebuilt from scratch, so repeated resumes never duplicate rows.
            items = new List<DefaultItem>();
            // The first row is always the club overview and carries the accent color, while
            // category rows get none.
            items.Add(new DefaultItem { Title = "teams_cluboverzicht".Translate(), Color = SybeDex.Color });

            AppResult<List<string>> result = AppData.GetTeamsCategories();
            if (result != null)
            {
                result.OnSuccess((List<string> data) =>
                {
                    // Categories are upper-cased for display; clicks compare lower-cased text, so
                    // the case makes no difference there.
                    foreach (var item in data)
                    {
                        System.Console.WriteLine(item);
                        items.Add(new DefaultItem { Title = item.ToUpper() });
                    }

                    if (DataManager.GetFavorites().Count > 0)
                    {
                        // add favorites
                        items.Add(new DefaultItem { Title = "teams_favorieten".Translate(), Color = SybeDex.Color });
                    }

                    // The result callbacks may run off the UI thread, and Activity is null-checked
                    // because the fragment may already be detached.
                    Activity?.RunOnUiThread(() =>
                    {
                        adapter = new DefaultAdapter(Activity, items);

                        list.Adapter = adapter;

                        loader.Visibility = ViewStates.Gone;
                    });

                    // This is called after the rows are built, so the cancelled entry comes after
                    // the categories and the favorites entry.
                    checkCancelled();
                });

                result.OnError((AggregateException a) =>
                {
                    Activity?.RunOnUiThread(() =>
                    {
                        loader.Visibility = ViewStates.Gone;
                    });
                });

                result.OnError((AggregateException a) =>
                {
                    Activity?.RunOnUiThread(() =>
                    {
                        loader.Visibility = ViewStates.Gone;
                    });
                });
            }
            else
            {
                Activity.RunOnUiThread(() =>
                {
                    loader.Visibility = ViewStates.Gone;
                });
            }

            base.OnResume();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_list, container, false);

            ImageView logoView = view.FindViewById<ImageView>(Resource.Id.logo);
            // The logo is loaded only when a config with a non-empty logo URL is present.
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
            {
                Square.Picasso.Picasso.With(view.Context).Load(AppData.Config.Logo).Into(logoView);
            }

            list = view.FindViewById<ListView>(Resource.Id.list_key);
            loader = view.FindViewById<CircleProgressBar>(Resource.Id.progressBar1);
            // The first spinner color comes from the app's own color string, and the rest come
            // from resources.
            loader.SetColorSchemeColors(new int[] {
                Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.material_blue_grey_800), AppUtils.GetColor(Resource.Color.material_blue_grey_500),
                AppUtils.GetColor(Resource.Color.material_red_900), AppUtils.GetColor(Resource.Color.material_red_500)
            });

            list.ItemClick += onItemClick;

            return view;
        }

        /// <summary>
        /// Asks for cancelled matches and, when there are any, appends a row that opens the
        /// cancelled-matches screen.
        /// </summary>
        void checkCancelled()
        {
            AppResult<List<Match>> result = AppData.GetMatchesCanceled(false);
            if (result != null)
            {
                result.OnSuccess((List<Match> data) =>
                {
                    if (data.Count > 0 && items != null)
                    {
                        // The position is taken when the data arrives, so the row is appended at
                        // the end: with four rows it is inserted at index 4.
                        int pos = items.Count;
                        Activity?.RunOnUiThread(() =>
                        {
                            items.Insert(pos, new DefaultItem { Title = "teams_afgelastingen".Translate(), Color = SybeDex.Color });
                            // The adapter is told to redraw once the row has been added.
                            adapter.NotifyDataSetChanged();
                        });
                    }
                });
            }
        }

        void onItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (items != null && items[e.Position] != null)
            {
                Intent intent;

                // Each title is compared in lower case with the translated keys, so an upper-cased
                // row still matches.
                switch (items[e.Position].Title.ToLower())
                {
                    case var title when title == "teams_cluboverzicht".Translate().ToLower():

                        intent = new Intent(this.Activity, typeof(ClubDetailScreen));
                        StartActivity(intent);

                        break;

                    case var title when title == "teams_afgelastingen".Translate().ToLower():

                        intent = new Intent(this.Activity, typeof(CanceledDetailScreen));
                        StartActivity(intent);

                        break;

                    // Any other row, including the favorites entry, opens the teams screen with
                    // its lower-cased title as the category extra.
                    default:
                        intent = new Intent(this.Activity, typeof(TeamsScreen));

                        intent.PutExtra("category", items[e.Position].Title.ToLower());
                        StartActivity(intent);
                        break;
                }
            }
        }
    }
}
