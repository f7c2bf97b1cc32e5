/*
 * List adapter that shows MatchInfoItem rows as an upper-cased title and subtitle in the app's
 * medium typeface. Row views are reused through a MyViewHolder kept in each view's Tag, and even
 * and odd rows get different backgrounds.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Android.App;
using SybeDex.BL;

namespace SybeDex
{
	public class MatchInfoAdapter : BaseAdapter<MatchInfoItem>
	{
		private readonly List<MatchInfoItem> items;
		private readonly Activity context;

		public MatchInfoAdapter (Activity context, List<MatchInfoItem> items)
		{
			this.context = context;
			this.items = items;
		}

		public override MatchInfoItem this[int index] { get { return items [index]; } }
		public override long GetItemId (int position) { return position; }

		/// <summary>
		/// Returns the position itself, boxed as a Java object, not the item; the typed indexer
		/// gives the item.
		/// </summary>
		public override Java.Lang.Object GetItem (int position) { return position; }

		public override int Count { get { return items.Count; } }
	
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			MyViewHolder itemHolder = null;
			View view = convertView;
			if (view != null) 
				itemHolder = view.Tag as MyViewHolder;
			
			// A recycled view without a MyViewHolder tag is handled like no view, so a fresh row
			// is inflated. Passing false for attachToRoot leaves adding the row to the ListView.
			if (itemHolder == null) {

				itemHolder = new MyViewHolder ();
				view = LayoutInflater.From(context).Inflate(Resource.Layout.MatchInfoLayout, parent, false);

				itemHolder.Title = view.FindViewById<TextView> (Resource.Id.title);
				itemHolder.SubTitle = view.FindViewById<TextView> (Resource.Id.subtitle);

				view.Tag = itemHolder;
			}

			// ToUpper is called on Title and Subtitle, so neither may be null.
			itemHolder.Title.Text = items [position].Title.ToUpper ();
			itemHolder.Title.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);
			itemHolder.SubTitle.Text = items [position].Subtitle.ToUpper ();
			itemHolder.SubTitle.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);

			// Odd positions are fully transparent, while even positions get a faint black tint
			// with alpha 0x05. For example, rows 0, 2 and 4 are tinted and rows 1 and 3 are not.
			if (position % 2 == 1) {
				view.SetBackgroundColor (Android.Graphics.Color.ParseColor ("#00000000"));
			} else {
				view.SetBackgroundColor (Android.Graphics.Color.ParseColor ("#05000000"));
			}


			return view;
		}


		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in the Java-side View.Tag.
		/// </summary>
		private class MyViewHolder : Java.Lang.Object 
		{
			public TextView Title {get; set;}
			public TextView SubTitle    {get; set;}
		}
	}
}
