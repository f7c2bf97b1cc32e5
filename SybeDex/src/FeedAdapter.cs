/*
 * Supplies the rows of a news feed list from a full list of news items and a second list that
 * every index, count and row lookup reads from. Filter fills that second list with the items of
 * one type, and Reset refills it with a copy of all items; both then ask the list to redraw.
 * GetView reuses row views through a holder cached in each view's Tag, clears the row, and then
 * fills in title, subtitle, date, score and a type-specific icon. For INSTAGRAM and YOUTUBE items
 * it also builds a strip of thumbnails, and tapping one opens MediaDetailScreen with that media's
 * URL.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using Java.Lang;
using Square.Picasso;
using Android.Support.V4.Content.Res;

namespace SybeDex
{
    public class FeedAdapter : BaseAdapter<NewsItem>
    {
        List<NewsItem> items;
		/// <summary>
		/// At construction this is the same list object as items, not a copy; after Reset or Filter
		/// it is a separate list.
		/// </summary>
		List<NewsItem> filterItems;
        readonly Activity context;

        public FeedAdapter(Activity context, List<NewsItem> items)
        {
            this.context = context;
            this.items = items;
			filterItems = items;
        }

        /// <summary>
        /// Reads the filtered list, so an index matches the row the list view shows rather than a
        /// slot in the full list.
        /// </summary>
        public override NewsItem this[int index]
        {
            get
            {
				return this.filterItems[index];
            }
        }

        /// <summary>
        /// Builds a fresh copy of every item, so later changes to filterItems no longer reach
        /// items.
        /// </summary>
        public void Reset()
        {
			this.filterItems = new List<NewsItem>(this.items);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Always starts from the full list, so two calls do not stack, and the original order is
        /// kept. If no item matches, the list shows no rows.
        /// </summary>
        public void Filter(NewsItemType type)
        {
			this.filterItems = new List<NewsItem>();

            foreach (var item in this.items)
            {
                if (item.Type == type)
                {
                    this.filterItems.Add(item);
                }
            }

            NotifyDataSetChanged();
        }

        /// <summary>
        /// The id is just the position, so the same item gets a different id after a filter change.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the position boxed as a Java object, not the item; callers wanting the NewsItem
        /// use the typed indexer.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count
        {
            get
            {
				return this.filterItems.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
			MyViewHolder holder = null;

			View view = convertView;
			// A recycled view is reused only if its Tag holds a holder; otherwise a new row is
			// inflated and its child views are looked up once and cached.
			if (view != null)
				holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
				holder = new MyViewHolder();
				var inflater = LayoutInflater.From (context);
				view = inflater.Inflate (Resource.Layout.FeedItem, parent, false);
				holder.TopLine = view.FindViewById<LinearLayout> (Resource.Id.topline);
                holder.Icon = view.FindViewById<ImageView>(Resource.Id.iconImage);
				holder.IconBackground = view.FindViewById<ImageView>(Resource.Id.iconBackground);
                holder.Title = view.FindViewById<TextView>(Resource.Id.titleText);
                holder.Text = view.FindViewById<TextView>(Resource.Id.itemText);
				holder.ScoreView = view.FindViewById<LinearLayout> (Resource.Id.scoreView);
				holder.Score = view.FindViewById<TextView>(Resource.Id.matchscore);
                holder.DateView = view.FindViewById<TextView>(Resource.Id.timeText);
                holder.MediaView = view.FindViewById<LinearLayout>(Resource.Id.mediaView);
                holder.DefaultView = view.FindViewById<LinearLayout>(Resource.Id.defaultView);
				view.Tag = holder;
            }

			// Recycled rows still show the previous item's values, and the steps below set text
			// only when data is present, so every field is cleared first.
			holder.Title.Text = string.Empty;
			holder.Text.Text = string.Empty;
			holder.DateView.Text = string.Empty;
			holder.Score.Text = string.Empty;
			// The top line is hidden on the first row only.
			holder.TopLine.Visibility = position == 0 ? ViewStates.Invisible : ViewStates.Visible;

			// Odd rows get a faint black tint (alpha 05) and even rows stay transparent, which
			// gives the list alternating stripes.
			if (position % 2 == 1)
			{
				view.SetBackgroundColor (Color.ParseColor ("#05000000"));
			}
			else
			{
				view.SetBackgroundColor (Color.ParseColor ("#00000000"));
			}

			if (!string.IsNullOrEmpty (this.filterItems [position].Title))
			{
				holder.Title.Text = this.filterItems [position].Title.ToUpper();
			}

			holder.Title.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);

			if (!System.String.IsNullOrEmpty(this.filterItems[position].SubTitle))
			{
                holder.Text.Text = this.filterItems[position].SubTitle;
			}

			holder.Text.SetTypeface (SybeDex.Regular, TypefaceStyle.Normal);
			holder.DateView.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);

			// Compares the calendar day by formatting both dates as yyyyMMdd. For an item from
			// today, 25 minutes ago shows "25min" and 100 minutes ago rounds 1.67 hours to "2u".
			// Older items show day and short month in upper case, for example "05 MAR".
			if (System.DateTime.Now.ToString("yyyyMMdd") == this.filterItems [position].Date.ToString("yyyyMMdd")) {

				TimeSpan diffDate = System.DateTime.Now - this.filterItems [position].Date;

				if (diffDate.TotalMinutes < 60) {
					holder.DateView.Text = System.Math.Round (diffDate.TotalMinutes, 0) + "min";
				} else {
					holder.DateView.Text = System.Math.Round (diffDate.TotalHours, 0) + "u";
				}
			} else {
				holder.DateView.Text = this.filterItems [position].Date.ToString ("dd MMM").ToUpper ();
			}

			// The score block stays hidden unless the item has Info text.
			holder.ScoreView.Visibility = ViewStates.Gone;
			holder.Score.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);

			if (!string.IsNullOrEmpty (this.filterItems [position].Info)) {
				holder.ScoreView.Visibility = ViewStates.Visible;
				holder.Score.Text = this.filterItems[position].Info;
			}

			// Both content areas are hidden first, so a type the switch does not list leaves
			// neither of them visible.
			holder.DefaultView.Visibility = ViewStates.Gone;
            holder.MediaView.Visibility = ViewStates.Gone;

            // Each type tints the icon background with SrcAtop, which colours only the drawable's
            // painted pixels, and sets its own icon.
            switch (this.filterItems[position].Type)
            {
                case NewsItemType.RSS:
					holder.IconBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.orange), PorterDuff.Mode.SrcAtop);
					holder.Icon.SetImageDrawable( ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.News, null));
                    holder.DefaultView.Visibility = ViewStates.Visible;
                    holder.MediaView.Visibility = ViewStates.Gone;
                    break;
                case NewsItemType.Match:
					holder.IconBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.red), PorterDuff.Mode.SrcAtop);
					holder.Icon.SetImageDrawable( ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.Match, null));
					holder.DefaultView.Visibility = ViewStates.Visible;
                    holder.MediaView.Visibility = ViewStates.Gone;
                    break;
                case NewsItemType.Education:
					holder.IconBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.lime), PorterDuff.Mode.SrcAtop);
					holder.Icon.SetImageDrawable( ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.Education, null));
					holder.DefaultView.Visibility = ViewStates.Visible;
                    holder.MediaView.Visibility = ViewStates.Gone;
                    break;
                case NewsItemType.Personal:
					holder.IconBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.darkgreen), PorterDuff.Mode.SrcAtop);
					holder.Icon.SetImageDrawable( ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.User, null));
					holder.DefaultView.Visibility = ViewStates.Visible;
                    holder.MediaView.Visibility = ViewStates.Gone;
                    break;
                case NewsItemType.INSTAGRAM:
                case NewsItemType.YOUTUBE:
					// INSTAGRAM and YOUTUBE share the media branch; only the tint and the icon
					// differ between them.
					if (this.filterItems [position].Type == NewsItemType.YOUTUBE) {
						holder.IconBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.sand), PorterDuff.Mode.SrcAtop);
						holder.Icon.SetImageDrawable (ResourcesCompat.GetDrawable (view.Resources, Resource.Drawable.Media, null));
					} else {
						holder.IconBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.blue), PorterDuff.Mode.SrcAtop);
						holder.Icon.SetImageDrawable (ResourcesCompat.GetDrawable (view.Resources, Resource.Drawable.Photo, null));
					}
                    
                    // Drops the thumbnails a recycled row kept from its previous item before
                    // adding this item's.
                    holder.MediaView.RemoveAllViews();

                    foreach (var media in this.filterItems [position].Media)
                    {
                        System.Console.WriteLine(media.UrlThumb);

                        // Each thumbnail is 45 by 30 dp, converted to pixels for the current
                        // screen density.
                        var layout_params = new LinearLayout.LayoutParams(AppUtils.DpToPx(45), AppUtils.DpToPx(30));
                        var mediaItem = Android.Views.View.Inflate(context, Resource.Layout.MediaItem, null) as LinearLayout;
                        mediaItem.LayoutParameters = layout_params;
						holder.MediaView.AddView(mediaItem);
						// Removing the handler before adding it keeps it attached once per tile.
						mediaItem.Click -= showMediaDetail;
						mediaItem.Click += showMediaDetail;
						// The tile carries the full media URL, which showMediaDetail reads back on
						// tap.
						mediaItem.Tag = media.Url;

                        var mediaImage = mediaItem.FindViewById<ImageView>(Resource.Id.mediaImage);

						// A media entry without a thumbnail URL leaves its tile as inflated.
						if (!System.String.IsNullOrEmpty(media.UrlThumb))
                        {
                            Picasso.With(context).Load(media.UrlThumb).Fit().CenterInside().Into(mediaImage);
                        }
                    }

					holder.DefaultView.Visibility = ViewStates.Gone;
                    holder.MediaView.Visibility = ViewStates.Visible;
                    break;
            }

            return view;
        }

        /// <summary>
        /// Takes the URL from the tapped tile's Tag and starts MediaDetailScreen with it under the
        /// "url" extra.
        /// </summary>
        void showMediaDetail(object sender, EventArgs e)
        {
			var imageUrl = (sender as LinearLayout).Tag.ToString();
			Intent intent = new Intent(context, typeof(MediaDetailScreen));
            intent.PutExtra("url", imageUrl);
            context.StartActivity(intent);
        } 

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in View.Tag, which takes a Java
		/// object.
		/// </summary>
		private class MyViewHolder : Java.Lang.Object
		{
			public TextView Title { get; set; }
			public TextView Text { get; set; }
			public ImageView Icon { get; set; }
			public ImageView IconBackground { get; set; }
			public LinearLayout TopLine { get; set; }
			public LinearLayout ScoreView { get; set; }
			public TextView Score { get; set; }
			public TextView DateView { get; set; }
			public LinearLayout DefaultView { get; set; }
			public LinearLayout MediaView { get; set; }
		}
    }
}
