/*
 * Shows a scrollable news feed with a type filter in a spinner, pull-to-refresh and a placeholder
 * when there is nothing to show. OnCreateView wires the views and then calls createFeed, which
 * turns on the refresh indicator and starts the same path a swipe uses: HandleRefresh, then
 * getFeed, then loadFeed on a pool thread. loadFeed requests the feed from AppData and posts every
 * view change back to the UI thread. A successful non-empty result builds the FeedAdapter and the
 * spinner entries together. Spinner picks filter or reset that adapter, and item clicks open a
 * detail screen chosen by item type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Square.Picasso;

using SybeDex.BL;
using SybeDex.DAL;

namespace SybeDex
{
    /// <summary>
    /// Nieuws: List of the last news an userblocks
    /// </summary>
    public class FeedFragment : Fragment
    {
        ListView list;
        /// <summary>
        /// Null until the first non-empty load succeeds; spinnerItemSelected checks for this, and
        /// onFeedItemClick relies on the list only being visible once it is set.
        /// </summary>
        FeedAdapter adapter;
        private List<NewsItem> items;
        /// <summary>
        /// Indexes match spinner positions, because loadFilterData builds the spinner adapter from
        /// this same sorted list.
        /// </summary>
        private List<MediaFilterItem> dropDownItems;
        private DropDownFilterAdapter dropDownAdapter;
        View view;

        // SWIPE TO REFRESH
        private ScrollChildSwipeRefreshLayout feedRefresher;

        private LinearLayout dropDown;
        private Spinner spinner;
        /// <summary>
        /// Read from the "media" argument; it decides which items are requested and which filter
        /// entries are built.
        /// </summary>
        private bool isMedia;

        private LinearLayout noData;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.Feed, container, false);

            // Arguments must be set; a missing "media" key reads as false.
            this.isMedia = Arguments.GetBoolean("media");
            Console.WriteLine("### FEED IS MEDIA" + isMedia);
            this.list = view.FindViewById<ListView>(Resource.Id.FeedFragment_list);
            // Removing before adding keeps a single subscription if this runs again; removing a
            // handler that was never added does nothing.
            this.list.ItemClick -= this.onFeedItemClick;
            this.list.ItemClick += this.onFeedItemClick;

            // Set up swipe to refresh feed view
            this.feedRefresher = view.FindViewById<ScrollChildSwipeRefreshLayout>(Resource.Id.FeedFragment_swipeRefresh);
            feedRefresher.SetColorSchemeColors(Android.Graphics.Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.red), AppUtils.GetColor(Resource.Color.green), AppUtils.GetColor(Resource.Color.yellow), AppUtils.GetColor(Resource.Color.blue));
            // A swipe runs the same load path as the first load.
            feedRefresher.Refresh += HandleRefresh;

            //-- Set logo image
            var logo = view.FindViewById<ImageView>(Resource.Id.FeedFragment_logo);

            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
            {
                Picasso.With(Activity).Load(AppData.Config.Logo).Into(logo);
            }

            dropDown = view.FindViewById<LinearLayout>(Resource.Id.FeedFragment_select);

            //-- Set background color
            var backView = view.FindViewById<RelativeLayout>(Resource.Id.FeedFragment_cHeader);
            backView.SetBackgroundColor(Android.Graphics.Color.ParseColor(SybeDex.Color));

            spinner = view.FindViewById<Spinner>(Resource.Id.FeedFragment_spinner);
            spinner.ItemSelected += this.spinnerItemSelected;

            // Hidden until ToggleData(true) shows it after data arrives.
            spinner.Visibility = ViewStates.Invisible;

            // Empty placeholder; loadFilterData replaces it with the real entries.
            dropDownItems = new List<MediaFilterItem>();
            noData = view.FindViewById<LinearLayout>(Resource.Id.FeedFragment_noData);
            TextView noDataText = noData.FindViewById<TextView>(Resource.Id.NoDataView_text);
            ImageView noDataBack = noData.FindViewById<ImageView>(Resource.Id.NoDataView_back);
            noDataBack.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.blue), PorterDuff.Mode.SrcAtop);
            ImageView noDataTriangle = noData.FindViewById<ImageView>(Resource.Id.NoDataView_triangle);
            noDataTriangle.Background.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
            noDataText.Text = "no_data".Translate().ToUpper();
            noDataText.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            ImageView noDataImg = noData.FindViewById<ImageView>(Resource.Id.NoDataView_logo);
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
            {
                Picasso.With(Activity).Load(AppData.Config.Logo).Into(noDataImg);
            }

            // Lade das Feed
            this.createFeed();

            return view;
        }

        /// <summary>
        /// An UNKNOWN entry shows all items again, and any other entry narrows the adapter to that
        /// type.
        /// </summary>
        private void spinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e){

            Console.WriteLine("TYPE :" + dropDownItems[e.Position].Type);
            // The "class " prefix is stripped from the class name, and the selected type is
            // appended after an underscore to form the tracking key.
            AppUtils.Track(this.Class.ToString().Replace("class ", string.Empty) + "_" + dropDownItems[e.Position].Type.ToString());
            if (this.adapter != null)
            {
                if(dropDownItems[e.Position].Type == NewsItemType.UNKNOWN)
                {
                    this.adapter.Reset();
                }
                else
                {
                    this.adapter.Filter(this.dropDownItems[e.Position].Type);
                }
            }
        }

        /// <summary>
        /// Creates the feed, if no feed item is selected
        /// </summary>
        private void createFeed()
        {
            Console.WriteLine("## GETTING FEED ... ##");
            // Measuring first is done before Refreshing is set, so the indicator can show during
            // the first load before a normal layout pass.
            this.feedRefresher.Measure(View.MeasureSpec.Unspecified, View.MeasureSpec.Unspecified);
            feedRefresher.Refreshing = true;
            // The null EventArgs is fine because HandleRefresh does not read it.
            HandleRefresh(feedRefresher, null);
        }

        async void HandleRefresh(object sender, EventArgs e)
        {
            // Loads the feed in another thread
            await getFeed();
        }

        /// <summary>
        /// Loads the feed in another thread
        /// </summary>
        /// <returns>The feed.</returns>
        async Task getFeed()
        {
            // loadFeed runs on a pool thread, so it must touch the views only through
            // RunOnUiThread.
            await Task.Run(() => this.loadFeed());
        }

        private void loadFilterData(List<NewsItem> data)
        {

            // Rebuilt on every load, so the counts in the titles match the latest data.
            this.dropDownItems = new List<MediaFilterItem>();

            //#################### Filters ####################

            foreach (NewsItemType newsItemType in Enum.GetValues(typeof(NewsItemType)))
            {
                // The count of this subset goes into the title; for example, three RSS items give
                // a title ending in " (3)".
                var dataSubset = data.Where(item => item.Type == newsItemType ).ToList();
                // NONE never gets an entry. In media mode only YOUTUBE and INSTAGRAM are listed,
                // otherwise every other type except those two. UNKNOWN is added without a count
                // and acts as the reset entry.
                if (newsItemType != NewsItemType.NONE && newsItemType != NewsItemType.UNKNOWN)
                {
                    if (isMedia)
                    {
                        if (newsItemType == NewsItemType.YOUTUBE || newsItemType == NewsItemType.INSTAGRAM)
                        {
                            dropDownItems.Add(new MediaFilterItem()
                            {
                                Title = ("nieuws_filter_" + newsItemType).ToLower().Translate() + " (" + dataSubset.Count + ")",
                                Id = (int)newsItemType,
                                Type = newsItemType
                            });
                        }
                    }
                    else
                    {
                        if (newsItemType != NewsItemType.YOUTUBE && newsItemType != NewsItemType.INSTAGRAM)
                        {
                            dropDownItems.Add(new MediaFilterItem()
                            {
                                Title = ("nieuws_filter_" + newsItemType).ToLower().Translate() + " (" + dataSubset.Count + ")",
                                Id = (int)newsItemType,
                                Type = newsItemType
                            });
                        }
                    }
                }
                else if (newsItemType == NewsItemType.UNKNOWN)
                {
                    Console.WriteLine("UNKNOWN?");
                    dropDownItems.Add(new MediaFilterItem()
                    {
                        Title = ("nieuws_filter_" + newsItemType).ToLower().Translate(),
                        Id = (int)newsItemType,
                        Type = newsItemType
                    });
                }
            }

            // Sorting by translated title means the position of each entry, the reset entry
            // included, depends on the translations.
            dropDownItems = dropDownItems.OrderBy(x => x.Title).ToList();

            // The spinner gets the sorted list, which keeps e.Position in spinnerItemSelected
            // aligned with dropDownItems.
            this.dropDownAdapter = new DropDownFilterAdapter(this.Activity, dropDownItems);
            spinner.Adapter = dropDownAdapter;
        }

        private void onFeedItemClick(object sender, AdapterView.ItemClickEventArgs e){

            // The position is that of the adapter's filtered list, so the item is taken from the
            // adapter.
            var item = adapter[e.Position];
            // For 5 March in an English culture this gives "05 MAR"; the month text follows the
            // current culture.
            var date = item.Date.ToString("dd MMM").ToUpper();
            var type = item.Type.ToString();

            // Types not listed here, such as YOUTUBE and INSTAGRAM, open nothing when clicked.
            switch (item.Type)
            {
                case NewsItemType.RSS:
                    this.showFeedDetail(date, type, item.RSSEntry.Html);
                    break;
                case NewsItemType.TWITTER:
                    this.showFeedDetail(date, type, item.Tweet.Html);
                    break;
                case NewsItemType.Match:
                    this.showMatchDetail(item.Match);
                    break;
            }

        }

        private void showFeedDetail(string date, string type, string html)
        {

            // The detail screen receives the date, type and HTML body as string extras.
            var intent = new Intent(this.Activity, typeof(FeedDetailScreen));
            intent.PutExtra("date", date);
            intent.PutExtra("type", type);
            intent.PutExtra("html", html);
            this.StartActivity(intent);

        }
        
        private void showMatchDetail(MatchBase item)
        {
            // The match is passed by its three ids rather than as an object.
            var intent = new Intent(this.Activity, typeof(MatchDetailScreen));
            intent.PutExtra("matchId", item.MatchId);
            intent.PutExtra("clubTeamId", item.ClubTeamId);
            intent.PutExtra("compId", item.CompId);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Toggles the available data in the view.
        /// </summary>
        /// <param name="available">If set to <c>true</c>   availale.</param>
        private void ToggleData(bool available){
			if (available)
			{
				list.Visibility = ViewStates.Visible;
				noData.Visibility = ViewStates.Gone;
                dropDown.Visibility = ViewStates.Visible;
                spinner.Visibility = ViewStates.Visible;
			}
			else
			{
				// The no-data case hides the list and the filter row and shows the placeholder in
				// their place.
				list.Visibility = ViewStates.Gone;
				noData.Visibility = ViewStates.Visible;
                dropDown.Visibility = ViewStates.Gone;
                spinner.Visibility = ViewStates.Invisible;
			}
        }

        /// <summary>
        /// Loads the feed data and updates the view.
        /// </summary>
        private void loadFeed(){

            // Media mode asks only for INSTAGRAM and YOUTUBE items through the typed overload;
            // otherwise the untyped overload is used.
            var result = isMedia ? AppData.GetNewsFeed(new NewsItemType[] { NewsItemType.INSTAGRAM, NewsItemType.YOUTUBE }, false) : AppData.GetNewsFeed(true);

            // A null result means no request was made, so the indicator is stopped directly in the
            // else branch.
            if (result != null)
            {
                result.OnSuccess((data) =>
                {
                    Console.WriteLine("## GOT FEED ##");
                    // loadFeed runs off the UI thread, so adapter and visibility changes are
                    // posted back to it.
                    this.Activity.RunOnUiThread(() =>
                    {
                        if (data != null && data.Count > 0)
                        {
                            // A fresh adapter replaces the old one, which drops any spinner
                            // filter; loadFilterData then rebuilds the spinner entries to match.
                            this.items = data;
                            this.adapter = new FeedAdapter(this.Activity, this.items);
                            this.list.Adapter = this.adapter;
                            this.adapter.NotifyDataSetChanged();

                            loadFilterData(data);

                            this.ToggleData(true);
                        }
                        else
                        {
                            // An empty or null list is treated like an error and shows the
                            // placeholder.
                            this.ToggleData(false);
                        }
                    });

                });
                // On error the placeholder replaces the list, even if earlier data had been
                // loaded.
                result.OnError((err) => base.Activity.RunOnUiThread(() =>
                {
                    this.ToggleData(false);
                }));
                // The refreshing state is cleared here for both the success and error paths.
                result.OnAlways( () => base.Activity.RunOnUiThread(() =>
                    {
                        feedRefresher.Refreshing = false;
                    })
                );
            }
            else
            {
                base.Activity.RunOnUiThread(() =>
                {
                    feedRefresher.Refreshing = false;
                });
            }
        }
    }
}
