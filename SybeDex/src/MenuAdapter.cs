/*
 * Supplies the rows of a menu list from a fixed list of menu items, at most one of them marked
 * selected. Select sets each item's Selected flag and can redraw the list; GetView reads that flag
 * to draw the chosen row at full opacity and every other row at half. A row's icon loads from the
 * item's URL, or from the bundled settings icon for the settings entry.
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

namespace SybeDex
{
	public class MenuAdapter : BaseAdapter<MenuItem>
	{
		readonly System.Collections.Generic.List<MenuItem> items;
        readonly Activity context;
		
		/// <summary>
		/// Stays -1, meaning no row is chosen, until Select is called.
		/// </summary>
		private int selectedPos = -1;

		public MenuAdapter(Activity context, System.Collections.Generic.List<MenuItem> items)
		{
            this.context = context;
            this.items = items;
		}

        public override MenuItem this[int index]
        {
			get {
                return this.items[index];
            }
        }

		/// <summary>
		/// An index outside the list clears every flag. With notify false only the flags change,
		/// and the list redraws on its next refresh.
		/// </summary>
		public void Select(int index, bool notify = true) {

			this.selectedPos = index;

			for (int i = 0; i < items.Count; i++) {

				this.items[i].Selected = (i == this.selectedPos);
			}

			if (notify) {
				NotifyDataSetChanged();
			}
		}

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count {
            get
            {
                return this.items.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
			MyViewHolder holder = null;

			View view = convertView;
			if (view != null)
				holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
				holder = new MyViewHolder();
				var inflater = LayoutInflater.From (context);
				view = inflater.Inflate (Resource.Layout.AppMenuItem, parent, false);
				holder.Title = view.FindViewById<TextView> (Resource.Id.titleText);
				holder.Icon = view.FindViewById<ImageView> (Resource.Id.iconImage);
				view.Tag = holder;
            }

			holder.Title.Text = this.items[position].Titel.ToUpper();
			holder.Title.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);

			// An icon URL takes precedence; the settings entry falls back to its bundled drawable.
			if (!System.String.IsNullOrEmpty(this.items[position].IcoonUrl))
			{
				Picasso.With (context).Load (this.items[position].IcoonUrl).Fit ().CenterInside ().Into (holder.Icon);
			}
			else if (this.items[position].Id == AppConstants.SETTINGSID)
			{
				Picasso.With (context).Load (Resource.Drawable.Settingsico).Fit ().CenterInside ().Into (holder.Icon);
			}

			// Every row is dimmed first and then restored only if selected, so a recycled view
			// does not keep the full opacity of an earlier selected row.
			holder.Title.Alpha = 0.5f;
			holder.Icon.Alpha = 0.5f;

			if (this.items [position].Selected) {
				holder.Title.Alpha = 1;
				holder.Icon.Alpha = 1;
			}

			return view;
        }

		private class MyViewHolder : Java.Lang.Object
		{
			public TextView Title { get; set; }
			public ImageView Icon { get; set; }
		}
	}
}
